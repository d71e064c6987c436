// Stand-ins for two Unity plug-ins that can't be had here: not the plug-ins themselves.
// Unity IAP (UnityEngine.Purchasing) is billing: every purchase fails as unpaid unless a test's own call sets PayNextPurchase.
// Universal Deep Linking (ImaginationOverflow.UniversalDeepLinking): the console's `link URL` raises LinkActivated.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Purchasing
{
    public enum ProductType { Consumable, NonConsumable, Subscription }
    public enum PurchaseProcessingResult { Complete, Pending }
    public enum PurchaseFailureReason { PurchasingUnavailable, ExistingPurchasePending, ProductUnavailable, SignatureInvalid, UserCancelled, PaymentDeclined, DuplicateTransaction, Unknown }
    public enum InitializationFailureReason { PurchasingUnavailable, NoProductsAvailable, AppNotKnown }

    public interface IExtensionProvider { }

    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(Product product);
        void ConfirmPendingPurchase(Product product);
    }

    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product product, PurchaseFailureReason reason);
    }

    public class ProductDefinition
    {
        public string id;
        public ProductType type;
    }

    public class Product
    {
        public ProductDefinition definition;
        public bool availableToPurchase = true;
        public string transactionID;
        public string receipt;
    }

    public class ProductCollection
    {
        internal List<Product> all = new List<Product>();
        public Product WithID(string id) => all.FirstOrDefault(p => p.definition.id == id);
    }

    public class PurchaseEventArgs
    {
        public Product purchasedProduct;
    }

    public class StandardPurchasingModule
    {
        public static StandardPurchasingModule Instance() => new StandardPurchasingModule();
    }

    public class ConfigurationBuilder
    {
        internal readonly ProductCollection products = new ProductCollection();
        /// <summary>
        /// The module argument is ignored here and each call gives a new builder with no products,
        /// while Unity IAP uses the module to set up the store it will talk to.
        /// </summary>
        public static ConfigurationBuilder Instance(StandardPurchasingModule module) => new ConfigurationBuilder();
        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            products.all.Add(new Product { definition = new ProductDefinition { id = id, type = type } });
            return this;
        }
    }

    public static class UnityPurchasing
    {
        // Only a test's own call may set this; nothing in a run does.
        public static bool PayNextPurchase;

        /// <summary>
        /// OnInitialized is called inside Initialize itself, before it returns, and
        /// OnInitializeFailed is never called. Unity IAP starts initialization asynchronously and
        /// reports the result to the listener later.
        /// </summary>
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder) =>
            listener.OnInitialized(new StoreController { listener = listener, products = builder.products }, new Extensions());

        class Extensions : IExtensionProvider { }

        class StoreController : IStoreController
        {
            internal IStoreListener listener;
            public ProductCollection products { get; internal set; }

            /// <summary>
            /// The listener gets the outcome inside this call, before InitiatePurchase returns. In
            /// Unity IAP the outcome arrives later, once the store has answered.
            /// </summary>
            public void InitiatePurchase(Product product)
            {
                product.transactionID = Guid.NewGuid().ToString("N");
                if (!PayNextPurchase) { listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined); return; }
                PayNextPurchase = false;
                product.receipt = "receipt-" + product.transactionID;
                listener.ProcessPurchase(new PurchaseEventArgs { purchasedProduct = product });
            }

            // Nothing is kept pending here, so nothing is delivered again: a confirmation has nothing to release.
            public void ConfirmPendingPurchase(Product product) { }
        }
    }
}

namespace ImaginationOverflow.UniversalDeepLinking
{
    public class LinkActivation
    {
        public string Uri;
        public Dictionary<string, string> QueryString = new Dictionary<string, string>();
    }

    public delegate void LinkActivationHandler(LinkActivation s);

    public class DeepLinkManager
    {
        public static DeepLinkManager Instance { get; } = new DeepLinkManager();
        public event LinkActivationHandler LinkActivated;

        public void Activate(string url)
        {
            var link = new LinkActivation { Uri = url };
            var q = url.Contains('?') ? url.Substring(url.IndexOf('?') + 1) : "";
            foreach (var pair in q.Split('&', StringSplitOptions.RemoveEmptyEntries))
            {
                var kv = pair.Split('=', 2);
                link.QueryString[Uri.UnescapeDataString(kv[0])] = kv.Length > 1 ? Uri.UnescapeDataString(kv[1]) : "";
            }
            LinkActivated?.Invoke(link);
        }
    }
}
