/*
 * Drives a paged book reader. It logs in against a form-POST API, lists and buys titles, queues
 * and downloads encrypted page files, decrypts pages and lays them out as single pages or two-page
 * spreads, and handles store purchases. Almost every request follows one pattern: read the saved
 * credentials, verify the stored check hash, POST, split the reply on "[l1]" and verify its MD5
 * before acting on the status field. FixedUpdate acts as the scheduler: it starts page downloads,
 * payment polls and cover loads, counts down the page-change debounce and throttles the frame
 * rate. Shared state is held in dictionaries and queues keyed by "id_nr_quality" folder names.
 */
using System;
using System.Collections;
using System.IO;
using System.Collections.Generic;
using System.Globalization;
using System.Security.Cryptography;
using System.Text;
using System.Linq;
using System.Runtime.InteropServices;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;

using ImaginationOverflow.UniversalDeepLinking;

/// <summary>
/// Implements IStoreListener, so Unity Purchasing calls OnInitialized, ProcessPurchase and
/// OnPurchaseFailed on this instance. The inspector arrays obiekty, przyciski, inputs, togle and
/// drop are addressed by fixed index throughout, so reordering their elements in the scene changes
/// what every method touches.
/// </summary>
public class main_control : MonoBehaviour, IStoreListener {

	/// <summary>
	/// When true, any landscape reading area (width greater than height) shows two-page spreads.
	/// When false, only areas wider than 1.3956044 times their height do. Start forces it to true.
	/// </summary>
	public bool twoflag = true;
	private bool firstimageLoaded = true;
	/// <summary>
	/// Turns on the frame-rate throttling in FixedUpdate. ShowPage and jump to the reader set it;
	/// goBack and opening the personal menu clear it.
	/// </summary>
	public bool reduceFrames = false;
	/// <summary>
	/// Number of fixed steps at 30 fps before the frame rate starts to decay. ShowPage and jump
	/// reset it to 200; FixedUpdate counts it down.
	/// </summary>
	public int lastscreenhit = 0;
	/// <summary>
	/// Sent with every request and mixed into every local integrity hash and cache name (.dwnl2
	/// contents, .d1/.d2 digest names, /chk/ names). Changing it makes all existing caches and
	/// saved download lists fail verification, so they get rebuilt or fetched again.
	/// </summary>
	public static string Version = "Reader App Evratia 1.0";
	/// <summary>
	/// Target frame rate during the decay phase of throttling. FixedUpdate resets it to 30 whenever
	/// it is not decaying.
	/// </summary>
	public float cel = 30;

	/// <summary>
	/// Thumbnail sprites keyed by server file name. parse_PagesListWEBUI fills them from base64
	/// data, and getImage shows them in online mode while the full page is still being fetched.
	/// </summary>
	public Dictionary<string,Sprite> miniatury_stron = new Dictionary<string,Sprite>();

	/// <summary>
	/// Token, hash and title id from InAppPayment. They are held here until PowiadomOPlatnosci
	/// sends them to the server together with the store receipt.
	/// </summary>
	string iapPaymentToken = "";
	string iapPaymentHash = "";
	string inAppa_id = "";

	/// <summary>
	/// Chooses getImage's mode. False reads encrypted files from disk (set by LoadPages); true
	/// fetches pages from the server (set by parse_PagesListWEBUI).
	/// </summary>
	public bool using_html;

	public bool isthisios = false;
	/// <summary>
	/// Latch for FixedUpdate's cover blurring: 0 at start, 1 after an offline pass, -1 after an
	/// online pass. Each pass runs again only after the offline state flips, and only if BookList
	/// has entries, because the assignment is inside the loop.
	/// </summary>
	private int havewedonethis = 0;
	/// <summary>
	/// Cleared by ShowPage each time a page is laid out.
	/// </summary>
	public bool JumpLock;

	/// <summary>
	/// Decodes bytes as text with StreamReader. StreamReader honours a byte-order mark and
	/// otherwise reads UTF-8.
	/// </summary>
	private static string BytesToStringConverted(byte[] bytes) {
		using (MemoryStream stream = new MemoryStream(bytes)) {
			using (StreamReader reader = new StreamReader(stream)) {
				return reader.ReadToEnd();
			}
		}
	}

	/// <summary>
	/// Called on IOException during file writes (for example a full disk); it quits the
	/// application.
	/// </summary>
	public void handleErrors(string tekst, bool krytyczna) {
		Application.Quit();
	}

	public int GetDiskSize()
	{
		return 9999;
	}

	/// <summary>
	/// Shows the blocking update prompt. Every reply parser calls this when the status field is
	/// -99.
	/// </summary>
	public void ShowUpdateRequest() {
		obiekty[28].GetComponent<InfoDynks>().showUpdateBlock();
	}

	/// <summary>
	/// Returns the on-screen keyboard height in canvas units for ScaleGUI. In the editor it returns
	/// 40% of the screen height. On device it uses Android JNI: it subtracts the visible display
	/// frame height from the screen height, adds the decor view height, and divides by the canvas
	/// scale factor.
	/// </summary>
	public int GetKeyboardHeightRatio() {
		if (Application.isEditor) return (int)(0.4f * Screen.height);
		using (AndroidJavaClass UnityClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
		{
			AndroidJavaObject View = UnityClass.GetStatic<AndroidJavaObject>("currentActivity").Get<AndroidJavaObject>("mUnityPlayer").Call<AndroidJavaObject>("getView");
			// heightDiff is the decor view height of the window reached through the player's field
			// named b. It is added to the screen-minus-visible-frame difference before scaling.
			int heightDiff = UnityClass.GetStatic<AndroidJavaObject>("currentActivity").Get<AndroidJavaObject>("mUnityPlayer").Get<AndroidJavaObject>("b").Call<AndroidJavaObject>("getWindow").Call<AndroidJavaObject>("getDecorView").Call<int>("getHeight");
			using (AndroidJavaObject Rct = new AndroidJavaObject("android.graphics.Rect"))
			{
				View.Call("getWindowVisibleDisplayFrame", Rct);
				return (int)((Screen.height - Rct.Call<int>("height") + heightDiff) / (cs.scaleFactor));
			}
		}
	}

	public bool GetKeyboardVisible() {
		return TouchScreenKeyboard.visible;
	}


	/// <summary>
	/// Requests a payment token for an in-store purchase (channel -1) and, on status 1, starts the
	/// store purchase of product v1. The payload "token[l2]hash" is stored with a_id in fields so
	/// that PowiadomOPlatnosci, triggered later by ProcessPurchase, can send them. Status -99 shows
	/// the update prompt, -1 opens the device list, and any other status puts the payload text into
	/// error.
	/// </summary>
	internal IEnumerator InAppPayment(string v1, string a_id, string kwota_doplaty, string imie_nazwisko, string adres, string miasto, string kod_pocztowy, string kraj) {
		login = PlayerPrefs.GetString("Login_" + SystemInfo.deviceUniqueIdentifier + "_log", "");
		short_pass = PlayerPrefs.GetString("Login_" + SystemInfo.deviceUniqueIdentifier + "_pass", "");
		// Guard repeated before every request: login and password must be saved, and the stored
		// check value must equal MD5(login_pass_deviceId), which validLogin writes. The ZONK
		// fallback can never equal a 32-character hex digest, so a missing check value always
		// fails.
		if(login.Length > 0 && short_pass.Length > 0){
				if(Md5Sum(login + "_" + short_pass + "_" + SystemInfo.deviceUniqueIdentifier).Equals(PlayerPrefs.GetString("Login_" + SystemInfo.deviceUniqueIdentifier + "_check", "ZONK"))){
				// obiekty[13] is the busy overlay. It is shown before the request and hidden as
				// soon as the request returns, whatever the outcome.
				obiekty[13].SetActive(true);
				// Every API action goes to the same endpoint and is selected by the action field.
				// Each request also carries Version, the credentials and a device info block of
				// id, model, type and OS.
				WWWForm postData = new WWWForm();
				postData.AddField("action", "GetPaymentToken");
				postData.AddField("id", a_id);
				postData.AddField("version",Version);
				postData.AddField("kanal_platnosci", "-1");
				postData.AddField("kwota_doplaty", kwota_doplaty);
				postData.AddField("imie_nazwisko", imie_nazwisko);
				postData.AddField("adres", adres);
				postData.AddField("miasto", miasto);
				postData.AddField("kod_pocztowy", kod_pocztowy);
				postData.AddField("kraj", kraj);
				postData.AddField("login", login);
				postData.AddField("password", short_pass);
				postData.AddField("devnfo", SystemInfo.deviceUniqueIdentifier + "\r\n" + SystemInfo.deviceModel + "\r\n" + SystemInfo.deviceType + "\r\n" + SystemInfo.operatingSystem);
				using (WWW www = new WWW("https://reader.evratia.example/api.php",postData)) {
					yield return www;
					obiekty[13].SetActive(false);
					if(www.error != null)
						{
						error = "Błąd WWW";
						are_we_offline = true;
						}
						else
							{
							if(www.text.Length > 0)
								{
								// Reply layout shared by all API actions. Splitting on [l1] gives
								// [0] MD5 of "<action> " plus field 1, [1] a number that must be
								// positive, [2] the status (-99 update, -1 device list, 1 success,
								// anything else failure with its message in [3]), [3] the payload,
								// [4] an optional second hash, [5] a value stored in kwota.
								// int.Parse and float.Parse throw on malformed text, which ends
								// the coroutine.
								string[] naknakpak = www.text.Split(new string[] { "[l1]" }, StringSplitOptions.None);
								// The -99 status is acted on before field 0 is compared, so the
								// update prompt appears whatever the signature says.
								if(int.Parse(naknakpak[2]) == -99) {
									amiloged = false;
									error = "";
									ShowUpdateRequest();
								} else
								if(float.Parse(naknakpak[1],CultureInfo.InvariantCulture) > 0)
									{
									// The reply is used only if field 0 equals MD5 of the action
									// name, a space and field 1.
									if(Md5Sum("GetPaymentToken " + naknakpak[1]).Equals(naknakpak[0]))
										{
											kwota = naknakpak[5];
											int tmp_diff = 0;
											int.TryParse(naknakpak[2], out tmp_diff);
											// Status -1 opens the device list dialog with the
											// payload instead of proceeding.
											if(tmp_diff == -1) {
												amiloged = false;
												error = "";
												goToDeviceList(naknakpak[3]);
											} else
											if(tmp_diff == 1){
												
												string[] tpe = naknakpak[3].Split (new string[]{"[l2]"}, StringSplitOptions.None);
												iapPaymentToken = tpe[0];
												iapPaymentHash = tpe[1];
												inAppa_id = a_id;
												BuyBookInformationPanel bbip = gameObject.GetComponentInChildren<BuyBookInformationPanel>();
												// Shows a screen block and hides buy-panel parts and
												// the book panel before the store purchase starts.
												// OnPurchaseFailed and the BuyProductID failure
												// paths close the block with Zamknij_z_bzikiem on
												// the same InfoDynks.
												obiekty[28].GetComponent<InfoDynks>().showScreenBlock();
												bbip.Obiekty[0].SetActive(false);
												bbip.Obiekty[1].SetActive(false);
												bbip.Obiekty[9].SetActive(false);
												obiekty[12].SetActive(false);
												BuyProductID(v1);
											}
											else
											{
												error = naknakpak[3];
												amiloged = false;
											}
										}
									else
										{
										error = "Błąd zapytania.";
										}
									}
									else
									{
									error = "Błędny czas odpowiedzi.";
									}
								}
								else
								{
								error = "Błąd połączenia.";
								}
							}
						www.Dispose();
						}
			}
				else
				{
				error = "Błąd systemu logowania.";
				}
		}
	}

	public int getFileSystemMemory() {
		return 99999;
	}

	/// <summary>
	/// Hides the first-run panel and stores firstload = 0, so Start keeps it hidden on later
	/// launches.
	/// </summary>
	public void closeFirstLoad() {
		obiekty[33].SetActive(false);
		PlayerPrefs.SetInt("firstload", 0);
	}

	public void testDeepLinks(){
	}

	/// <summary>
	/// Removes the handler added in Start, so the DeepLinkManager singleton keeps no reference to a
	/// destroyed component.
	/// </summary>
	private void OnDestroy() {
		DeepLinkManager.Instance.LinkActivated -= Instance_LinkActivated;
	}

	/// <summary>
	/// Handles a deep link with query keys id, a and h. The link is accepted only when h equals the
	/// first 8 hex characters of MD5 over a fixed prefix, id, a space, a and a fixed suffix, and id
	/// is non-empty. It clears an open detail list, stores a in waitforupdate so
	/// parse_LoadSmallerTitleList later opens the matching button, and then loads title id's list
	/// through jump.
	/// </summary>
	private void Instance_LinkActivated(LinkActivation s) {
		string id = s.QueryString["id"];
		string a_id = s.QueryString["a"];
		string hash = s.QueryString["h"];

		if (Md5Sum("@#$%^&*" + id + " " + a_id + " ABCD").Substring(0, 8).Equals(hash) && id.Length > 0) {
			// Closing a detail list resets ap to 0 before jump sets it to 1, so the new list
			// starts empty.
			if (ap == 1) {
				ap = 0;
				foreach (GameObject go in DetailBookList.ToArray()) {
					Destroy(go);
				}

				DetailBookList = new List<GameObject>();
			}

			if (a_id.Length > 0) {
				waitforupdate = a_id;
			}

			jump(1, id, id, id);
		}
	}

	public void OnInitialized (IStoreController controller, IExtensionProvider extensions) {
		// Purchasing has succeeded initializing. Collect our Purchasing references.
		m_StoreController = controller;
		m_StoreExtensionProvider = extensions;
	}

	public void OnInitializeFailed (InitializationFailureReason error) {
	}

	/// <summary>
	/// Keeps each store transaction Pending until the server acknowledges it. Per transaction id,
	/// purchase_sent_to_server stops the receipt being posted more than once, and
	/// purchase_finalized becomes true when PowiadomOPlatnosci gets a reply. When the store
	/// delivers an id already finalized, the id is removed, the title joins payment polling and
	/// Complete is returned. Products other than pdi complete at once.
	/// </summary>
	public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args) {
		if (String.Equals(args.purchasedProduct.definition.id, pdi, StringComparison.Ordinal)) {
			string tid = args.purchasedProduct.transactionID;
			// This id was seen before. It completes if the server already acknowledged it;
			// otherwise the receipt is posted if that has not happened yet, and the purchase stays
			// Pending.
			if (purchase_finalized.ContainsKey(tid)) {
				if (purchase_finalized[tid]) {
					purchase_finalized.Remove(tid);
					sprawdz_platnosc.Add(inAppa_id, true);
					lengthofchecks = 5;
					number_of_checks = 0;
					return PurchaseProcessingResult.Complete;
				}
				if (purchase_sent_to_server.ContainsKey(tid)) {
					if (!purchase_sent_to_server[tid]) {
						purchase_sent_to_server[tid] = true;
						StartCoroutine(PowiadomOPlatnosci(args.purchasedProduct.receipt, tid));
					}
				} else {
					purchase_sent_to_server[tid] = true;
					StartCoroutine(PowiadomOPlatnosci(args.purchasedProduct.receipt, tid));
				}
				return PurchaseProcessingResult.Pending;
			}
			// First delivery of this transaction: it is marked not finalized and the receipt is
			// posted.
			purchase_finalized[tid] = false;
			if (purchase_sent_to_server.ContainsKey(tid)) {
				if (!purchase_sent_to_server[tid]) {
					StartCoroutine(PowiadomOPlatnosci(args.purchasedProduct.receipt, tid));
				}
			} else {
				purchase_sent_to_server[tid] = true;
				StartCoroutine(PowiadomOPlatnosci(args.purchasedProduct.receipt, tid));
			}
			return PurchaseProcessingResult.Pending;
		}
		return PurchaseProcessingResult.Complete;
	}

	/// <summary>
	/// Closes the screen block and writes the failure reason into the obiekty[23] label, the same
	/// label Start fills with persistentDataPath.
	/// </summary>
	public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason) {
		obiekty[28].GetComponent<InfoDynks>().Zamknij_z_bzikiem();
		obiekty[23].GetComponent<Text>().text = "OnPurchaseFailed: PurchaseFailureReason: " + failureReason;
	}

	/// <summary>
	/// Starts a store purchase for productId if the store is initialized and the product can be
	/// bought. Its id is kept in pdi so ProcessPurchase and PowiadomOPlatnosci can match and
	/// confirm it. Otherwise the screen block is closed and a failure text is shown.
	/// </summary>
	private void BuyProductID(string productId) {
		if (IsInitialized()) {
			Product product = m_StoreController.products.WithID(productId);
			if (product != null && product.availableToPurchase) {
				pdi = product.definition.id;
				m_StoreController.InitiatePurchase(product);
				purchase_finalized[product.transactionID] = false;
			} else {
				obiekty[28].GetComponent<InfoDynks>().Zamknij_z_bzikiem();
				obiekty[23].GetComponent<Text>().text = "BuyProductID: FAIL. Not purchasing product";
			}
		} else {
			obiekty[28].GetComponent<InfoDynks>().Zamknij_z_bzikiem();
			obiekty[23].GetComponent<Text>().text = "BuyProductID FAIL. Not initialized.";
		}
	}

	/// <summary>
	/// True only after OnInitialized has stored both references.
	/// </summary>
	private bool IsInitialized() {
		return m_StoreController != null && m_StoreExtensionProvider != null;
	}

	/// <summary>
	/// Registers the ten consumable product ids and starts Unity Purchasing with this object as
	/// listener. It does nothing once initialized. Consumable products can be bought again after
	/// ConfirmPendingPurchase completes the previous transaction.
	/// </summary>
	public void InitializePurchasing() {
		if (IsInitialized()) {
			return;
		}
		ConfigurationBuilder builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
		builder.AddProduct("YR00199", ProductType.Consumable);
		builder.AddProduct("YR00499", ProductType.Consumable);
		builder.AddProduct("YR00899", ProductType.Consumable);
		builder.AddProduct("YR01399", ProductType.Consumable);
		builder.AddProduct("YR01899", ProductType.Consumable);
		builder.AddProduct("YR02399", ProductType.Consumable);
		builder.AddProduct("YR02799", ProductType.Consumable);
		builder.AddProduct("YR03299", ProductType.Consumable);
		builder.AddProduct("YR03799", ProductType.Consumable);
		builder.AddProduct("YR04299", ProductType.Consumable);
		UnityPurchasing.Initialize(this, builder);
	}

	/// <summary>
	/// Static, so the store connection outlives this component instance; Start initializes
	/// purchasing only while it is still null.
	/// </summary>
	private static IStoreController m_StoreController;          // The Unity Purchasing system.
	private static IExtensionProvider m_StoreExtensionProvider; // The store-specific Purchasing subsystems.

	public bool change_things = false;
	public float last_uf = 0;

	/// <summary>
	/// Seconds counted by FixedUpdate since the last payment poll, compared against lengthofchecks.
	/// </summary>
	public float czas_kontrolny = 0;
	/// <summary>
	/// Field 5 of most signed replies is copied here; checkDetail4Buy passes it to the buy panel.
	/// </summary>
	public string kwota;
	/// <summary>
	/// Product id of the purchase in flight, set by BuyProductID and used by ProcessPurchase and
	/// PowiadomOPlatnosci.
	/// </summary>
	string pdi = "";
	/// <summary>
	/// Debounce timer for slider changes. zmienStrone sets it to 0.1 s, FixedUpdate counts it down
	/// and calls zmienStrone2 once it reaches zero, then parks it at -100 so the -20 bound stops a
	/// repeat.
	/// </summary>
	public float superczas = -100;
	/// <summary>
	/// Width of one displayed page, from control_aspect.getWidth. Two-page spreads shift the left
	/// and right pages by half of it.
	/// </summary>
	public float uber_float = 1;
	/// <summary>
	/// Reading-area width/height ratio ×10000, rounded, at the last ScaleGUI call. getImage resets
	/// it to 0 after loading the main page slot, which makes ScaleGUI lay out again on the next
	/// frame.
	/// </summary>
	public float last_proporcja = 0;
	public float oldProporcja = 1;
	/// <summary>
	/// Seconds between payment polls. It starts at 5, grows ×1.1 after each empty poll up to 30,
	/// and returns to 5 when a payment is found or after 45 empty polls.
	/// </summary>
	public float lengthofchecks = 5;
	public int number_of_checks = 0;
	float oldkk;

	/// <summary>
	/// Escape latch: false between key down and key up, so holding the key triggers one back
	/// action.
	/// </summary>
	bool wycisniete = true;
	/// <summary>
	/// Set when a modal dialog (device list, profile, purchase success) covers the screen.
	/// </summary>
	public bool touchobstructed = false;

	/// <summary>
	/// Cached RectTransform of the reading area obiekty[32]. Its size drives the spread decisions
	/// and the keyboard inset.
	/// </summary>
	RectTransform obiekty32rectransform;
	/// <summary>
	/// Folder name of the open book: "id_nr_quality" when read from disk, "id_nr" when read online.
	/// Its second underscore part keys readDirection, and the whole name keys the Last_read_page_
	/// prefs.
	/// </summary>
	public string whatAreWereading = "";
	public String testsrest = "";

	/// <summary>
	/// getImage clears these while it loads a neighbour page in that direction (kierunek 1 clears
	/// right, -1 clears left) and sets them again when it finishes.
	/// </summary>
	public bool swipeleft = true;
	public bool swiperight = true;

	public UnityEngine.UI.Button[] przyciski;

	public GameObject[] obiekty;
	public InputField[] inputs;
	public Toggle[] togle;
	public Dropdown[] drop;


	/// <summary>
	/// Buttons of the main library built by parseBookList. FixedUpdate blurs those whose list reply
	/// is not cached for offline use.
	/// </summary>
	public List<GameObject> BookList;
	/// <summary>
	/// Which list view is open: bib library, bib2 downloads, bib3 purchases. The menu handlers do
	/// not reload a view that is already shown at level 1.
	/// </summary>
	public bool bib = false;
	public bool bib2 = false;
	public bool bib3 = false;
			
	public String currently_downloading;
	/// <summary>
	/// Buttons of the detail list on screen. Every jump to panel 1 destroys them and starts an
	/// empty list, and the list loaders run only while it is empty.
	/// </summary>
	public List<GameObject> DetailBookList;

	/// <summary>
	/// wait_for_finish_buyBook is true while checkDetail4Buy or BuyBook is running. During that
	/// time FixedUpdate starts no page download.
	/// </summary>
	public bool wait_for_finish_addDownload = false;
	public bool wait_for_finish_buyBook = false;
	public int last_page = -10;
	/// <summary>
	/// User interface scale. ScaleGUI copies it into the CanvasScaler every frame; it is stored as
	/// the skala pref.
	/// </summary>
	public float kk = 1;
	/// <summary>
	/// Navigation level: 0 main library, 1 detail list, 2 reader. jump sets it and goBack lowers it
	/// by one.
	/// </summary>
	public int ap = 0;
	public int lp = 0;
	public CanvasScaler cs;
	/// <summary>
	/// Ordered page identifiers of the open book: full file paths when read from disk, server file
	/// names when online. The slider value is an index into it.
	/// </summary>
	List<string> Pages = new List<string>();
	/// <summary>
	/// Single-download flag. FixedUpdate clears it before starting downloadNext, and downloadNext
	/// sets it again on its exit paths, so one page download runs at a time.
	/// </summary>
	bool download_clean;
	bool D1D2isRunning = false;

	/// <summary>
	/// True while a list loader coroutine runs, so a second one started meanwhile returns at once.
	/// </summary>
	public bool book_list_clean = false;

	/// <summary>
	/// Name of the folder whose page downloadNext is fetching.
	/// </summary>
	public string acomytusciagamy = "";



	String login;
	String short_pass;
	String uid;
	String error;
	int login_num;
	int strona;

	float anim;

	/// <summary>
	/// Folder path mapped to the MD5 of its concatenated file fingerprints, filled by
	/// checkForValidFiles.
	/// </summary>
	public Hashtable ksiazki_folders = new Hashtable();
	/// <summary>
	/// Quality folder path ".../id_nr_q" mapped to ownership. BuyBook stores the string "1";
	/// parse_LoadSmallerTitleList stores ints.
	/// </summary>
	public Hashtable ksiazki_ownership = new Hashtable();


	/// <summary>
	/// Controls the login box: FixedUpdate shows obiekty[0] whenever this is false and hides it
	/// otherwise.
	/// </summary>
	public bool amiloged = false;

	/// <summary>
	/// Set by a failed request. While true, the loaders read cached replies from disk instead of
	/// calling the server, and downloads, payment polling and cover loads are not started.
	/// checkForLogin clears it when its request returns.
	/// </summary>
	public bool are_we_offline = false;

	public Dictionary<string, int> rozmiary_pobierania = new Dictionary<string, int>();

	/// <summary>
	/// Folder "id_nr_q" mapped to its queue of pending page records (id, nr, q, file, hash). An
	/// entry exists only while pages remain, and its presence makes checkForValidFiles skip the
	/// folder.
	/// </summary>
	public Dictionary<string, Queue<Dictionary<string, string>>> downloadList = new Dictionary<string, Queue<Dictionary<string, string>>>();
	/// <summary>
	/// Only the keys matter: downloadNext skips any folder listed here.
	/// </summary>
	public Dictionary<string, bool> pause_list = new Dictionary<string, bool>();
	public Dictionary<string, int> total_pages = new Dictionary<string, int>();
	/// <summary>
	/// Order in which folders are downloaded. downloadNext takes the first one that is not paused,
	/// and a finished folder is removed.
	/// </summary>
	public Queue<string> kolejka_sciagniec = new Queue<string>();
	/// <summary>
	/// Buttons waiting for their cover image. FixedUpdate starts one at a time while
	/// NoCurrentDownload is true.
	/// </summary>
	public Queue<przycisk> kolejka_downloadu_miniatur = new Queue<przycisk>();
	public bool NoCurrentDownload = true;
	/// <summary>
	/// Title ids the server is polled about for payment. Only the keys are used; an id is removed
	/// when the server reports it paid.
	/// </summary>
	public Dictionary<string, bool> sprawdz_platnosc = new Dictionary<string, bool>();
	/// <summary>
	/// Width/height ratio per page identifier, filled by getImage.
	/// </summary>
	public Dictionary<string, float> proporcje_stron = new Dictionary<string, float>();
	/// <summary>
	/// Keyed by nr. True uses a right-to-left slider and swaps the left and right slots in
	/// ShowPage. parse_LoadSmallerTitleList fills it from record field 15 ("0" gives true, missing
	/// gives true).
	/// </summary>
	public Dictionary<string, bool> readDirection = new Dictionary<string, bool>();
	public Dictionary<string, bool> doIneedAnUpdate = new Dictionary<string, bool>();
	/// <summary>
	/// Decoded page sprites by page identifier. ShowPage trims it to a window around the current
	/// page.
	/// </summary>
	public Dictionary<string, Sprite> sprite_stron = new Dictionary<string, Sprite>();
	/// <summary>
	/// Per store transaction id: whether the server acknowledged it (finalized) and whether its
	/// receipt was already posted (sent).
	/// </summary>
	public Dictionary<string, bool> purchase_finalized = new Dictionary<string, bool>();
	public Dictionary<string, bool> purchase_sent_to_server = new Dictionary<string, bool>();
	/// <summary>
	/// Title key from a deep link. When the next detail list is built, the button with this link is
	/// opened and the field is cleared.
	/// </summary>
	public string waitforupdate = "";
	/// <summary>
	/// Fills the login field with the saved login, if any, and shows the login box.
	/// </summary>
	private void displayLoginBox() {
		login = PlayerPrefs.GetString("Login_" + SystemInfo.deviceUniqueIdentifier + "_log", "");
		if (login.Length > 0) {
			inputs[0].text = login;
		}
		obiekty[0].SetActive(true);
	}

	/// <summary>
	/// Opens the device list dialog with the server payload and marks the screen as covered.
	/// </summary>
	public void goToDeviceList(string tt) {
		obiekty[28].SetActive(true);
		obiekty[28].GetComponent<InfoDynks>().showOdlacz(tt);
		touchobstructed = true;
	}

	/// <summary>
	/// Called after a login is accepted, online or offline: hides the box and loads the main
	/// library.
	/// </summary>
	private void hideLoginBox() {
		obiekty[0].SetActive(false);
		StartCoroutine(LoadTitleList());
	}

	/// <summary>
	/// Loads the main library, but only while BookList is empty. Online it posts getLibrary and
	/// caches the raw reply in a pref named after the user id and password. When offline, or when
	/// the request fails, it parses that cached reply instead. A non-empty error is shown in the
	/// clear_me banner.
	/// </summary>
	IEnumerator LoadTitleList() {
		if (BookList.Count == 0) {
			login = PlayerPrefs.GetString("Login_" + SystemInfo.deviceUniqueIdentifier + "_log", "");
			short_pass = PlayerPrefs.GetString("Login_" + SystemInfo.deviceUniqueIdentifier + "_pass", "");
			if(login.Length > 0 && short_pass.Length > 0)
				{
				if(Md5Sum(login + "_" + short_pass + "_" + SystemInfo.deviceUniqueIdentifier).Equals(PlayerPrefs.GetString("Login_" + SystemInfo.deviceUniqueIdentifier + "_check", "ZONK")))
					{
					if(are_we_offline)
						{
						if(PlayerPrefs.GetString("getLibrary" + PlayerPrefs.GetString("LID_" + SystemInfo.deviceUniqueIdentifier + "_id", "") + "_" + short_pass).Length > 0)
							{
							error = parse_LoadTitleList(PlayerPrefs.GetString("getLibrary" + PlayerPrefs.GetString("LID_" + SystemInfo.deviceUniqueIdentifier + "_id", "") + "_" + short_pass));
							}
						}
					else
						{
						obiekty[13].SetActive(true);
						WWWForm postData = new WWWForm();
						postData.AddField("action", "getLibrary");
						postData.AddField("login", login);
						postData.AddField("version", Version);
						postData.AddField("password", short_pass);
						postData.AddField("devnfo", SystemInfo.deviceUniqueIdentifier + "\r\n" + SystemInfo.deviceModel + "\r\n" + SystemInfo.deviceType + "\r\n" + SystemInfo.operatingSystem);
						using (WWW www = new WWW("https://reader.evratia.example/api.php",postData)) {
							yield return www;
							obiekty[13].SetActive(false);
							if(www.error != null)
								{
								error = "Błąd WWW";
								are_we_offline = true;
								if(PlayerPrefs.GetString("getLibrary" + PlayerPrefs.GetString("LID_" + SystemInfo.deviceUniqueIdentifier + "_id", "") + "_" + short_pass).Length > 0)
									{
									error = parse_LoadTitleList(PlayerPrefs.GetString("getLibrary" + PlayerPrefs.GetString("LID_" + SystemInfo.deviceUniqueIdentifier + "_id", "") + "_" + short_pass));
									}
								}
								else
									{
									if(www.text.Length > 0)
										{
										PlayerPrefs.SetString("getLibrary" + PlayerPrefs.GetString("LID_" + SystemInfo.deviceUniqueIdentifier + "_id", "") + "_" + short_pass, www.text);
										error = parse_LoadTitleList(www.text);
										}
										else
										{
										error = "Błąd połączenia.";
										}
									}
							www.Dispose();
							}
						}
					}
				else
					{
					error = "Błąd systemu logowania.";
					}
				}
		
			// error starts as "" in Start. Any branch that leaves it non-empty shows the banner.
			if (error.Length > 0) {
				obiekty[1].GetComponent<clear_me>().turnOn(error);
			}
		}
	}

	/// <summary>
	/// Verifies a getLibrary reply. On status 1 it rebuilds the main library from field 3, saves
	/// the payload as lastbookList and refreshes the offline grace stamp. It returns the shared
	/// error field, which success leaves unchanged.
	/// </summary>
	private string parse_LoadTitleList(string w_text) {
		string[] naknakpak = w_text.Split(new string[] { "[l1]" }, StringSplitOptions.None);
		if(int.Parse(naknakpak[2]) == -99) {
			amiloged = false;
			error = "";
			ShowUpdateRequest();
		} else
		if(float.Parse(naknakpak[1],CultureInfo.InvariantCulture) > 0)
			{
			if(Md5Sum("getLibrary " + naknakpak[1]).Equals(naknakpak[0]))
				{
				kwota = naknakpak[5];
				int tmp_diff = 0;
				int.TryParse(naknakpak[2], out tmp_diff);
				if(tmp_diff == -1) {
					amiloged = false;
					error = "";
					goToDeviceList(naknakpak[3]);
				} else
				if(tmp_diff == 1){
					kwota = naknakpak[5];

					parseBookList(naknakpak[3]);
					PlayerPrefs.SetString("lastbookList", naknakpak[3]);
					// Offline grace stamp: lastlogin holds Unix seconds and securityhash holds MD5
					// of "seconds deviceId ". checkForLogin accepts an offline start only if the
					// hash matches and the stamp is less than seven days old. Every successful
					// signed reply refreshes it.
					int tate = timestamp();
					string sxon = Md5Sum("" + tate + " " + SystemInfo.deviceUniqueIdentifier + " ");
					PlayerPrefs.SetInt("lastlogin" + SystemInfo.deviceUniqueIdentifier, tate);
					PlayerPrefs.SetString("securityhash" + SystemInfo.deviceUniqueIdentifier, sxon);
					}
					else
					{
						error = naknakpak[3];
						amiloged = false;
					}
				}
				else
				{
				error = "Błąd zapytania.";
				}
			}
			else
			{
			error = "Błędny czas odpowiedzi.";
			}
		return error;
	}

	/// <summary>
	/// Asks the server about buying issue nr of id. Nothing is sent while downloadList has an entry
	/// named id_nr. On status 1 the first [l2] part of the payload is read as a number; for any
	/// value other than 1 or 2, the buy panel is filled with kwota and the payload and shown.
	/// wait_for_finish_buyBook stays true for the whole call.
	/// </summary>
	public IEnumerator checkDetail4Buy(string id, string nr, GameObject temp_przycisk) {
		wait_for_finish_buyBook = true;
		login = PlayerPrefs.GetString("Login_" + SystemInfo.deviceUniqueIdentifier + "_log", "");
		short_pass = PlayerPrefs.GetString("Login_" + SystemInfo.deviceUniqueIdentifier + "_pass", "");
		if(login.Length > 0 && short_pass.Length > 0){
			if(Md5Sum(login + "_" + short_pass + "_" + SystemInfo.deviceUniqueIdentifier).Equals(PlayerPrefs.GetString("Login_" + SystemInfo.deviceUniqueIdentifier + "_check", "ZONK"))){
				string nazwa_pierwszego = id + "_" + nr;
				if (!downloadList.ContainsKey(nazwa_pierwszego)) {
					obiekty[13].SetActive(true);
					WWWForm postData = new WWWForm();
					postData.AddField("action", "checkDetail4Buy");
					postData.AddField("id", id);
					postData.AddField("nr", nr);
					postData.AddField("version",Version);
					postData.AddField("login", login);
					postData.AddField("password", short_pass);
					postData.AddField("devnfo", SystemInfo.deviceUniqueIdentifier + "\r\n" + SystemInfo.deviceModel + "\r\n" + SystemInfo.deviceType + "\r\n" + SystemInfo.operatingSystem);
					using (WWW www = new WWW("https://reader.evratia.example/api.php",postData)) {
						yield return www;
						obiekty[13].SetActive(false);
						if(www.error != null)
							{
							error = "Błąd WWW";
							are_we_offline = true;
							}
							else
								{
								if(www.text.Length > 0)
									{
									string[] naknakpak = www.text.Split(new string[] { "[l1]" }, StringSplitOptions.None);
									if(int.Parse(naknakpak[2]) == -99) {
										amiloged = false;
										error = "";
										ShowUpdateRequest();
									} else
									if(float.Parse(naknakpak[1],CultureInfo.InvariantCulture) > 0)
										{
										if(Md5Sum("checkDetail4Buy " + naknakpak[1]).Equals(naknakpak[0]))
											{
											kwota = naknakpak[5];
											int tmp_diff = 0;
											int.TryParse(naknakpak[2], out tmp_diff);
											if(tmp_diff == -1) {
												amiloged = false;
												error = "";
												goToDeviceList(naknakpak[3]);
											} else
											if(tmp_diff == 1){
												int mityy = 0;
												// int.TryParse leaves mityy at 0 for non-numeric
												// text, and 0 also opens the buy panel.
												int.TryParse(naknakpak[3].Split(new string[] { "[l2]" }, StringSplitOptions.None)[0], out mityy);
												if(mityy != 1 && mityy != 2) {
													obiekty[22].SetActive(true);
													gameObject.GetComponentInChildren<BuyBookInformationPanel>().SetValues(kwota, naknakpak[3], nr);
													gameObject.GetComponentInChildren<BuyBookInformationPanel>().TurnOn();
												}
											}
											else
											{
												error = naknakpak[3];
												amiloged = false;
											}
											}
										else
											{
											error = "Błąd zapytania.";
											}
										}
										else
										{
										error = "Błędny czas odpowiedzi.";
										}
									}
									else
									{
									error = "Błąd połączenia.";
									}
								}
						www.Dispose();
						}
				}
			}
				else
				{
				error = "Błąd systemu logowania.";
				}
		}
		wait_for_finish_buyBook = false;
	}

	/// <summary>
	/// Works like InAppPayment but for an external payment channel. On status 1 the payload splits
	/// on [l2] into token, hash and a flag. Flag 1 hands over to BookPanel.kup2. Any other flag
	/// opens the browser payment page with the token and hash, adds a_id to payment polling and
	/// restarts polling at a 5 s interval.
	/// </summary>
	public IEnumerator GetPaymentToken(string a_id, int kanal_platnosci, int kwota_doplaty, string imie_nazwisko, string adres, string miasto, string kod_pocztowy, string kraj) {
		login = PlayerPrefs.GetString("Login_" + SystemInfo.deviceUniqueIdentifier + "_log", "");
		short_pass = PlayerPrefs.GetString("Login_" + SystemInfo.deviceUniqueIdentifier + "_pass", "");
		if(login.Length > 0 && short_pass.Length > 0){
			if(Md5Sum(login + "_" + short_pass + "_" + SystemInfo.deviceUniqueIdentifier).Equals(PlayerPrefs.GetString("Login_" + SystemInfo.deviceUniqueIdentifier + "_check", "ZONK"))){
				obiekty[13].SetActive(true);
				WWWForm postData = new WWWForm();
				postData.AddField("action", "GetPaymentToken");
				postData.AddField("id", a_id);
				postData.AddField("version",Version);
				postData.AddField("kanal_platnosci", kanal_platnosci);
				postData.AddField("kwota_doplaty", kwota_doplaty);
				postData.AddField("imie_nazwisko", imie_nazwisko);
				postData.AddField("adres", adres);
				postData.AddField("miasto", miasto);
				postData.AddField("kod_pocztowy", kod_pocztowy);
				postData.AddField("kraj", kraj);
				postData.AddField("login", login);
				postData.AddField("password", short_pass);
				postData.AddField("devnfo", SystemInfo.deviceUniqueIdentifier + "\r\n" + SystemInfo.deviceModel + "\r\n" + SystemInfo.deviceType + "\r\n" + SystemInfo.operatingSystem);
				using (WWW www = new WWW("https://reader.evratia.example/api.php",postData)) {
					yield return www;
					obiekty[13].SetActive(false);
					if(www.error != null)
						{
						error = "Błąd WWW";
						are_we_offline = true;
						}
						else
							{
							if(www.text.Length > 0)
								{
								string[] naknakpak = www.text.Split(new string[] { "[l1]" }, StringSplitOptions.None);
								if(int.Parse(naknakpak[2]) == -99) {
									amiloged = false;
									error = "";
									ShowUpdateRequest();
								} else
								if(float.Parse(naknakpak[1],CultureInfo.InvariantCulture) > 0)
									{
									if(Md5Sum("GetPaymentToken " + naknakpak[1]).Equals(naknakpak[0]))
										{
											kwota = naknakpak[5];
											int tmp_diff = 0;
											int.TryParse(naknakpak[2], out tmp_diff);
											if(tmp_diff == -1) {
												amiloged = false;
												error = "";
												goToDeviceList(naknakpak[3]);
											} else
											if(tmp_diff == 1){
												string[] naknakpak2 = naknakpak[3].Split(new string[] { "[l2]" }, StringSplitOptions.None);
												// tmp_diff is reused here for the third payload
												// part.
												int.TryParse(naknakpak2[2], out tmp_diff);
												if(tmp_diff == 1) {
													gameObject.GetComponentInChildren<BookPanel>().kup2();
												}
												else {
													Application.OpenURL("https://reader.evratia.example/reader_payment.php?token=" + naknakpak2[0] + "&hash=" + naknakpak2[1]);
													BuyBookInformationPanel bbip = gameObject.GetComponentInChildren<BuyBookInformationPanel>();
													// Dictionary.Add requires that a_id is not already
													// being polled.
													sprawdz_platnosc.Add(a_id, true);
													bbip.Obiekty[0].SetActive(false);
													bbip.Obiekty[1].SetActive(false);
													bbip.Obiekty[9].SetActive(true);
													lengthofchecks = 5;
													number_of_checks = 0;
												}
											}
											else
											{
												error = naknakpak[3];
												amiloged = false;
											}
										}
										else
											{
										error = "Błąd zapytania.";
										}
									}
									else
									{
									error = "Błędny czas odpowiedzi.";
									}
								}
								else
								{
								error = "Błąd połączenia.";
								}
							}
						www.Dispose();
						}
				}
				else
				{
				error = "Błąd systemu logowania.";
				}
		}
	}

	/// <summary>
	/// Buys issue nr of id on the server; nothing is sent while downloadList has an entry named
	/// id_nr. On status 1 the payload "hash1[l3]hash2" is stored in prefs and on the button as the
	/// quality-1 and quality-2 book hashes. Both quality folders are marked owned,
	/// doIneedAnUpdate[nr] is set and the offline stamp is refreshed.
	/// </summary>
	public IEnumerator BuyBook(string id, string nr, GameObject temp_przycisk) {
		wait_for_finish_buyBook = true;
		login = PlayerPrefs.GetString("Login_" + SystemInfo.deviceUniqueIdentifier + "_log", "");
		short_pass = PlayerPrefs.GetString("Login_" + SystemInfo.deviceUniqueIdentifier + "_pass", "");
		if(login.Length > 0 && short_pass.Length > 0){
			if(Md5Sum(login + "_" + short_pass + "_" + SystemInfo.deviceUniqueIdentifier).Equals(PlayerPrefs.GetString("Login_" + SystemInfo.deviceUniqueIdentifier + "_check", "ZONK"))){
				string nazwa_pierwszego = id + "_" + nr;
				if (!downloadList.ContainsKey(nazwa_pierwszego)) {
					obiekty[13].SetActive(true);
					WWWForm postData = new WWWForm();
					postData.AddField("action", "BuyBook");
					postData.AddField("id", id);
					postData.AddField("version",Version);
					postData.AddField("nr", nr);
					postData.AddField("login", login);
					postData.AddField("password", short_pass);
					postData.AddField("devnfo", SystemInfo.deviceUniqueIdentifier + "\r\n" + SystemInfo.deviceModel + "\r\n" + SystemInfo.deviceType + "\r\n" + SystemInfo.operatingSystem);
					using (WWW www = new WWW("https://reader.evratia.example/api.php",postData)) {
						yield return www;
						obiekty[13].SetActive(false);
						if(www.error != null)
							{
							error = "Błąd WWW";
							are_we_offline = true;
							}
							else
								{
								if(www.text.Length > 0)
									{
									string[] naknakpak = www.text.Split(new string[] { "[l1]" }, StringSplitOptions.None);
									if(int.Parse(naknakpak[2]) == -99) {
										amiloged = false;
										error = "";
										ShowUpdateRequest();
									} else
									if(float.Parse(naknakpak[1],CultureInfo.InvariantCulture) > 0)
										{
										if(Md5Sum("BuyBook " + naknakpak[1]).Equals(naknakpak[0]))
											{
											kwota = naknakpak[5];
											int tmp_diff = 0;
											int.TryParse(naknakpak[2], out tmp_diff);
											if(tmp_diff == -1) {
												amiloged = false;
												error = "";
												goToDeviceList(naknakpak[3]);
											} else
											if(tmp_diff == 1){
												string[] tapamakota = naknakpak[3].Split(new string[]{"[l3]"}, StringSplitOptions.None);
												obiekty[12].GetComponent<BookPanel>().SetSet();
												// Pref key layout: userId + "bookHash_" + id_nr +
												// "_quality_" + deviceId. parse_LoadSmallerTitleList
												// writes the same keys for qualities 0 to 2.
												PlayerPrefs.SetString(PlayerPrefs.GetString("Login_" + SystemInfo.deviceUniqueIdentifier + "_id", "") + "bookHash_" + id + "_" + nr + "_2_" + SystemInfo.deviceUniqueIdentifier, tapamakota[1]);
												PlayerPrefs.SetString(PlayerPrefs.GetString("Login_" + SystemInfo.deviceUniqueIdentifier + "_id", "") + "bookHash_" + id + "_" + nr + "_1_" + SystemInfo.deviceUniqueIdentifier, tapamakota[0]);
												temp_przycisk.GetComponent<przycisk>().setCHK_lq(tapamakota[0]);
												if(ksiazki_ownership.ContainsKey(Application.persistentDataPath + "/bookdata/" + PlayerPrefs.GetString("LID_" + SystemInfo.deviceUniqueIdentifier + "_id", "") + "/" + id + "_" + nr + "_1")) {
													ksiazki_ownership[Application.persistentDataPath + "/bookdata/" + PlayerPrefs.GetString("LID_" + SystemInfo.deviceUniqueIdentifier + "_id", "") + "/" + id + "_" + nr + "_1"] = "1";
												}
												else {
													ksiazki_ownership.Add(Application.persistentDataPath + "/bookdata/" + PlayerPrefs.GetString("LID_" + SystemInfo.deviceUniqueIdentifier + "_id", "") + "/" + id + "_" + nr + "_1", "1");
												}
												temp_przycisk.GetComponent<przycisk>().setCHK_hq(tapamakota[1]);
												if(ksiazki_ownership.ContainsKey(Application.persistentDataPath + "/bookdata/" + PlayerPrefs.GetString("LID_" + SystemInfo.deviceUniqueIdentifier + "_id", "") + "/" + id + "_" + nr + "_2")) {
													ksiazki_ownership[Application.persistentDataPath + "/bookdata/" + PlayerPrefs.GetString("LID_" + SystemInfo.deviceUniqueIdentifier + "_id", "") + "/" + id + "_" + nr + "_2"] = "1";
												}
												else {
													ksiazki_ownership.Add(Application.persistentDataPath + "/bookdata/" + PlayerPrefs.GetString("LID_" + SystemInfo.deviceUniqueIdentifier + "_id", "") + "/" + id + "_" + nr + "_2", "1");
												}
												if(doIneedAnUpdate.ContainsKey(nr)) {
													doIneedAnUpdate[nr] = true;
												} else {
													doIneedAnUpdate.Add(nr, true);
												}

												int tate = timestamp();
												string sxon = Md5Sum("" + tate + " " + SystemInfo.deviceUniqueIdentifier + " ");
												PlayerPrefs.SetInt("lastlogin" + SystemInfo.deviceUniqueIdentifier, tate);
												PlayerPrefs.SetString("securityhash" + SystemInfo.deviceUniqueIdentifier, sxon);
												}
											else
												{
												error = naknakpak[3];
												amiloged = false;
												}
											}
											else
											{
											error = "Błąd zapytania.";
											}
										}
										else
										{
										error = "Błędny czas odpowiedzi.";
										}
									}
									else
									{
									error = "Błąd połączenia.";
									}
								}
						www.Dispose();
						}
				}
			}
				else
				{
				error = "Błąd systemu logowania.";
				}
		}
		wait_for_finish_buyBook = false;
	}

	/// <summary>
	/// Turns a getDownloadList payload into a download job. It creates the folder, queues one
	/// record per page and registers the folder in downloadList and kolejka_sciagniec. The [l2]
	/// parts are the page records, then the book hash at index Length-2, then one more part. Each
	/// record splits on [l3] into id, nr, file, hash, q. Example: "p1[l2]p2[l2]H[l2]" gives 4
	/// parts, queues p1 and p2, stores H and sets total_pages to 3.
	/// </summary>
	private void ParseAddDownload(string s3, string nazwa_pierwszego) {
		if(!Directory.Exists(Application.persistentDataPath + "/bookdata/" + PlayerPrefs.GetString("LID_" + SystemInfo.deviceUniqueIdentifier + "_id", "") + "/" + nazwa_pierwszego)){
			Directory.CreateDirectory(Application.persistentDataPath + "/bookdata/" + PlayerPrefs.GetString("LID_" + SystemInfo.deviceUniqueIdentifier + "_id", "") + "/" + nazwa_pierwszego);
		}
		Queue<Dictionary<string, string>> new_qq = new Queue<Dictionary<string,string>>();
		string [] tapamakota = s3.Split(new string[]{"[l2]"}, StringSplitOptions.None);
		if (total_pages.ContainsKey(nazwa_pierwszego))
		{
			total_pages[nazwa_pierwszego] = tapamakota.Length - 1;
		}
		else
		{
			total_pages.Add(nazwa_pierwszego, tapamakota.Length - 1);
		}
		for (int i = 0; i < tapamakota.Length - 2; i++)
		{
			string[] okladkiks = tapamakota[i].Split(new string[]{"[l3]"}, StringSplitOptions.None);
			Dictionary<string, string> book = new Dictionary<string, string>();
			book.Add("id", okladkiks[0]);
			book.Add("nr", okladkiks[1]);
			book.Add("q", okladkiks[4]);
			book.Add("file", okladkiks[2]);
			book.Add("hash", okladkiks[3]);
			new_qq.Enqueue(book);
		}
		PlayerPrefs.SetString(PlayerPrefs.GetString("Login_" + SystemInfo.deviceUniqueIdentifier + "_id", "") + "bookHash_" + nazwa_pierwszego + "_" + SystemInfo.deviceUniqueIdentifier, tapamakota[tapamakota.Length - 2]);
		// Dictionary.Add throws if the folder is already queued; both callers check ContainsKey
		// first.
		downloadList.Add(nazwa_pierwszego, new_qq);
		kolejka_sciagniec.Enqueue(nazwa_pierwszego);
		int tate = timestamp();
		string sxon = Md5Sum("" + tate + " " + SystemInfo.deviceUniqueIdentifier + " ");
		PlayerPrefs.SetInt("lastlogin" + SystemInfo.deviceUniqueIdentifier, tate);
		PlayerPrefs.SetString("securityhash" + SystemInfo.deviceUniqueIdentifier, sxon);
	}

	/// <summary>
	/// Queues the download of quality rozdzielczosc of issue nr, unless that folder is already
	/// queued. A .dwnl list saved in an earlier session is reused without a request if its .dwnl2
	/// holds MD5(Version+list+Version). Otherwise the folder's digests are deleted, getDownloadList
	/// is posted, and the payload is written through WriteString, which creates the .dwnl/.dwnl2
	/// pair, and then parsed.
	/// </summary>
	public IEnumerator addDownload(string id, string nr, string rozdzielczosc) {
		wait_for_finish_addDownload = true;
		login = PlayerPrefs.GetString("Login_" + SystemInfo.deviceUniqueIdentifier + "_log", "");
		short_pass = PlayerPrefs.GetString("Login_" + SystemInfo.deviceUniqueIdentifier + "_pass", "");
		if(login.Length > 0 && short_pass.Length > 0){
			if(Md5Sum(login + "_" + short_pass + "_" + SystemInfo.deviceUniqueIdentifier).Equals(PlayerPrefs.GetString("Login_" + SystemInfo.deviceUniqueIdentifier + "_check", "ZONK"))){
				string nazwa_pierwszego = id + "_" + nr + "_" + rozdzielczosc;
				if (!downloadList.ContainsKey(nazwa_pierwszego)) {

					bool moveOn = true;
					if (File.Exists(Application.persistentDataPath + "/bookdata/" + PlayerPrefs.GetString("LID_" + SystemInfo.deviceUniqueIdentifier + "_id", "") + "/" + id + "_" + nr + "_" + rozdzielczosc + ".dwnl") && File.Exists(Application.persistentDataPath + "/bookdata/" + PlayerPrefs.GetString("LID_" + SystemInfo.deviceUniqueIdentifier + "_id", "") + "/" + id + "_" + nr + "_" + rozdzielczosc + ".dwnl2")) {
						string s1 = ReadString(Application.persistentDataPath + "/bookdata/" + PlayerPrefs.GetString("LID_" + SystemInfo.deviceUniqueIdentifier + "_id", "") + "/" + id + "_" + nr + "_" + rozdzielczosc + ".dwnl");
						string h1 = ReadString(Application.persistentDataPath + "/bookdata/" + PlayerPrefs.GetString("LID_" + SystemInfo.deviceUniqueIdentifier + "_id", "") + "/" + id + "_" + nr + "_" + rozdzielczosc + ".dwnl2");
						if (Md5Sum(Version + s1 + Version).Equals(h1)) {
							moveOn = false;
							yield return 0;
							ParseAddDownload(s1, nazwa_pierwszego);
						}
					}
					if (moveOn) {
						obiekty[13].SetActive(true);
						WWWForm postData = new WWWForm();
						postData.AddField("action", "getDownloadList");
						postData.AddField("id", id);
						postData.AddField("version",Version);
						postData.AddField("nr", nr);
						postData.AddField("q", rozdzielczosc);
						postData.AddField("login", login);
						postData.AddField("password", short_pass);
						postData.AddField("devnfo", SystemInfo.deviceUniqueIdentifier + "\r\n" + SystemInfo.deviceModel + "\r\n" + SystemInfo.deviceType + "\r\n" + SystemInfo.operatingSystem);
						// Digest names are MD5 of Version plus the folder's full path. They are
						// deleted here so checkForValidFiles rebuilds them once the folder's
						// contents change.
						string d1 = Md5Sum(Version + Application.persistentDataPath + "/bookdata/" + PlayerPrefs.GetString("LID_" + SystemInfo.deviceUniqueIdentifier + "_id", "") + "/" + id + "_" + nr + "_" + rozdzielczosc);
						if (File.Exists(Application.persistentDataPath + "/" + d1 + ".d1")) {
							File.Delete(Application.persistentDataPath + "/" + d1 + ".d1");
						}
						if (File.Exists(Application.persistentDataPath + "/" + d1 + ".d2")) {
							File.Delete(Application.persistentDataPath + "/" + d1 + ".d2");
						}
						using (WWW www = new WWW("https://reader.evratia.example/api.php",postData)) {
							yield return www;
							obiekty[13].SetActive(false);
							if (www.error != null) {
								error = "Błąd WWW";
							}
							else {
								if (www.text.Length > 0)
								{
									string[] naknakpak = www.text.Split(new string[] { "[l1]" }, StringSplitOptions.None);
									if(int.Parse(naknakpak[2]) == -99) {
										amiloged = false;
										error = "";
										ShowUpdateRequest();
									} else
									if(float.Parse(naknakpak[1],CultureInfo.InvariantCulture) > 0)
									{
										if(Md5Sum("getDownloadList " + naknakpak[1]).Equals(naknakpak[0]))
										{
											kwota = naknakpak[5];
											int tmp_diff = 0;
											int.TryParse(naknakpak[2], out tmp_diff);
											if(tmp_diff == -1) {
												amiloged = false;
												error = "";
												goToDeviceList(naknakpak[3]);
											} else
											if(tmp_diff == 1){
												WriteString(naknakpak[3], Application.persistentDataPath + "/bookdata/" + PlayerPrefs.GetString("LID_" + SystemInfo.deviceUniqueIdentifier + "_id", "") + "/" + id + "_" + nr + "_" + rozdzielczosc + ".dwnl");
												ParseAddDownload(naknakpak[3], nazwa_pierwszego);
											}
											else
											{
												error = naknakpak[3];
												amiloged = false;
											}
										}
										else
										{
											error = "Błąd zapytania.";
										}
									}
									else
									{
										error = "Błędny czas odpowiedzi.";
									}
								}
								else
								{
									error = "Błąd połączenia.";
								}
							}
							www.Dispose();
						}
					}
				}
			}
				else
				{
				error = "Błąd systemu logowania.";
				}
		}
		wait_for_finish_addDownload = false;
	}

	/// <summary>
	/// Downloads one page per call; FixedUpdate starts it again whenever download_clean is true. It
	/// takes the first queued folder that is not paused, dequeues a page, and skips the request if
	/// the file on disk already has the expected hash. A failed request or a body with the wrong
	/// hash puts the page back at the end of the queue and switches to offline mode. When a
	/// folder's queue empties, the folder leaves every queue, its digests and .dwnl files are
	/// deleted, and checkForValidFiles starts.
	/// </summary>
	IEnumerator downloadNext() {
		bool cleartogo = true;
		int zeroZer = 0;
		string nazwa_pierwszego = "";
		yield return 0;
		if (kolejka_sciagniec.Count > zeroZer) {
			zeroZer = 0;
			nazwa_pierwszego = kolejka_sciagniec.ToArray()[zeroZer];
		}
		// Skips paused folders. If every folder is paused, the loop stops on the last one, which
		// the next check rejects. Example: queue [A,B,C] with A and B paused picks C; with all
		// three paused it stops on C and nothing is downloaded.
		while (pause_list.ContainsKey(nazwa_pierwszego) && zeroZer < kolejka_sciagniec.Count - 1) {
			zeroZer++;
			nazwa_pierwszego = kolejka_sciagniec.ToArray()[zeroZer];
		}
		// Offline, or nothing queued: nothing is downloaded and the download slot is released.
		if (nazwa_pierwszego.Length > 0 && !are_we_offline)
		{
			if (pause_list.ContainsKey(nazwa_pierwszego))
			{
				cleartogo = false;
				download_clean = true;
			}
		}
		else
		{
			cleartogo = false;
			download_clean = true;
		}
		if(cleartogo){
			bool ww = true;
			login = PlayerPrefs.GetString("Login_" + SystemInfo.deviceUniqueIdentifier + "_log", "");
			short_pass = PlayerPrefs.GetString("Login_" + SystemInfo.deviceUniqueIdentifier + "_pass", "");
			if(login.Length > 0 && short_pass.Length > 0){
				if(Md5Sum(login + "_" + short_pass + "_" + SystemInfo.deviceUniqueIdentifier).Equals(PlayerPrefs.GetString("Login_" + SystemInfo.deviceUniqueIdentifier + "_check", "ZONK"))){
					acomytusciagamy = nazwa_pierwszego;
					Queue<Dictionary<string, string>> q = downloadList[nazwa_pierwszego];
						Dictionary<string, string> bookdata = q.Dequeue();
						WWWForm postData = new WWWForm();
						postData.AddField("action", "downloadPage");
						postData.AddField("version",Version);
						postData.AddField("id", bookdata["id"]);
						postData.AddField("nr", bookdata["nr"]);
						postData.AddField("q", bookdata["q"]);
						postData.AddField("file", bookdata["file"]);
						postData.AddField("login", login);
						postData.AddField("password", short_pass);
						// The page file already exists from an earlier run, so it is checked
						// instead of downloaded.
						if(File.Exists(Application.persistentDataPath + "/bookdata/" + PlayerPrefs.GetString("LID_" + SystemInfo.deviceUniqueIdentifier + "_id", "") + "/" + bookdata["id"] + "_" + bookdata["nr"] + "_" + bookdata["q"] + "/" + bookdata["file"])) {
							MD5 md5 = System.Security.Cryptography.MD5.Create();
							byte [] Jasmine = File.ReadAllBytes(Application.persistentDataPath + "/bookdata/" + PlayerPrefs.GetString("LID_" + SystemInfo.deviceUniqueIdentifier + "_id", "") + "/" + bookdata["id"] + "_" + bookdata["nr"] + "_" + bookdata["q"] + "/" + bookdata["file"]);
							byte [] hashFile = md5.ComputeHash(Jasmine);
							string heerekom = "";
							// Quality 0 pages are compared with the plain MD5 of the whole file.
							// Other qualities are compared with MD5(MD5("TURBO SALT " + userId) +
							// fileMD5).
							if(bookdata["q"].Equals("0")){
								heerekom = BitConverter.ToString(hashFile).Replace("-", "").ToLowerInvariant();
							} else {
								heerekom = Md5Sum(Md5Sum("TURBO SALT " + PlayerPrefs.GetString("Login_" + SystemInfo.deviceUniqueIdentifier + "_id", "")) + BitConverter.ToString(hashFile).Replace("-", "").ToLowerInvariant());
							}
							if(heerekom.Equals(bookdata["hash"])){
								ww = false;
								if(q.Count == 0){
									downloadList.Remove(nazwa_pierwszego);
									total_pages.Remove(nazwa_pierwszego);
									// The finished folder is normally at the head of the queue.
									// Otherwise the queue is rebuilt without it, keeping the
									// others in order.
									if (kolejka_sciagniec.Peek().Equals(nazwa_pierwszego))
									{
										kolejka_sciagniec.Dequeue();
									}
									else
									{
										string[] ss = kolejka_sciagniec.ToArray();
										kolejka_sciagniec = new Queue<string>();
										for (int i = 0; i < ss.Length; i++)
										{
											if (!ss[i].Equals(nazwa_pierwszego))
											{
												kolejka_sciagniec.Enqueue(ss[i]);
											}
										}
									}
									string b1 = Md5Sum(Version + Application.persistentDataPath + "/bookdata/" + PlayerPrefs.GetString("LID_" + SystemInfo.deviceUniqueIdentifier + "_id", "") + "/" + bookdata["id"] + "_" + bookdata["nr"] + "_" + bookdata["q"]);
									if (File.Exists(Application.persistentDataPath + "/" + b1 + ".d1")) {
										File.Delete(Application.persistentDataPath + "/" + b1 + ".d1");
									}
									if (File.Exists(Application.persistentDataPath + "/" + b1 + ".d2")) {
										File.Delete(Application.persistentDataPath + "/" + b1 + ".d2");
									}
									StartCoroutine(checkForValidFiles(nazwa_pierwszego, true));
									// Refreshes the cached getSmallLibrary reply of the title,
									// which FixedUpdate's offline blur and offline list loading
									// rely on.
									StartCoroutine(LoadSmallerTitleListAndJustSave(bookdata["id"]));
									if(File.Exists(Application.persistentDataPath + "/bookdata/" + PlayerPrefs.GetString("LID_" + SystemInfo.deviceUniqueIdentifier + "_id", "") + "/" + bookdata["id"] + "_" + bookdata["nr"] + "_" + bookdata["q"] + ".dwnl")) {
										File.Delete(Application.persistentDataPath + "/bookdata/" + PlayerPrefs.GetString("LID_" + SystemInfo.deviceUniqueIdentifier + "_id", "") + "/" + bookdata["id"] + "_" + bookdata["nr"] + "_" + bookdata["q"] + ".dwnl");
									}
									if(File.Exists(Application.persistentDataPath + "/bookdata/" + PlayerPrefs.GetString("LID_" + SystemInfo.deviceUniqueIdentifier + "_id", "") + "/" + bookdata["id"] + "_" + bookdata["nr"] + "_" + bookdata["q"] + ".dwnl2")) {
										File.Delete(Application.persistentDataPath + "/bookdata/" + PlayerPrefs.GetString("LID_" + SystemInfo.deviceUniqueIdentifier + "_id", "") + "/" + bookdata["id"] + "_" + bookdata["nr"] + "_" + bookdata["q"] + ".dwnl2");
									}
								}
							} 
							// Releases the download slot after the local-file check.
							download_clean = true;
						}
						if(ww){
							using (WWW www = new WWW("https://reader.evratia.example/download_page.php",postData)) {
								yield return www;
								if(www.error != null)
									{
									error = "Błąd WWW";
									// The failed page goes back to the end of its folder's queue,
									// so other pages are tried before it.
									q.Enqueue(bookdata);
									downloadList[nazwa_pierwszego] = q;
									download_clean = true;
									are_we_offline = true;
									}
									else
										{
										download_clean = true;
										MD5 md5 = System.Security.Cryptography.MD5.Create();
										byte [] hashFile = md5.ComputeHash(www.bytes);
										string heerekom = "";
										if(bookdata["q"].Equals("0")){
											heerekom = BitConverter.ToString(hashFile).Replace("-", "").ToLowerInvariant();
										} else {
											heerekom = Md5Sum(Md5Sum("TURBO SALT " + PlayerPrefs.GetString("Login_" + SystemInfo.deviceUniqueIdentifier + "_id", "")) + BitConverter.ToString(hashFile).Replace("-", "").ToLowerInvariant());
										}
										if(heerekom.Equals(bookdata["hash"])) {
											try {
												if(!Directory.Exists(Application.persistentDataPath + "/bookdata/" + PlayerPrefs.GetString("LID_" + SystemInfo.deviceUniqueIdentifier + "_id", "") + "/" + nazwa_pierwszego)){
													Directory.CreateDirectory(Application.persistentDataPath + "/bookdata/" + PlayerPrefs.GetString("LID_" + SystemInfo.deviceUniqueIdentifier + "_id", "") + "/" + nazwa_pierwszego);
												}
												File.WriteAllBytes(
													Application.persistentDataPath + "/bookdata/" + PlayerPrefs.GetString("LID_" + SystemInfo.deviceUniqueIdentifier + "_id", "") + "/" + bookdata["id"] + "_" + bookdata["nr"] + "_" + bookdata["q"] + "/" + bookdata["file"], www.bytes);
											} catch (IOException) {
												// A write failure quits through handleErrors.
												handleErrors("Brak miejsca na dysku", true);
											}
											if(q.Count == 0){
												downloadList.Remove(nazwa_pierwszego);
												total_pages.Remove(nazwa_pierwszego);
												if (kolejka_sciagniec.Peek().Equals(nazwa_pierwszego))
												{
													kolejka_sciagniec.Dequeue();
												}
												else
												{
													string[] ss = kolejka_sciagniec.ToArray();
													kolejka_sciagniec = new Queue<string>();
													for (int i = 0; i < ss.Length; i++)
													{
														if (!ss[i].Equals(nazwa_pierwszego))
														{
															kolejka_sciagniec.Enqueue(ss[i]);
														}
													}
												}
												string c1 = Md5Sum(Version + Application.persistentDataPath + "/bookdata/" + PlayerPrefs.GetString("LID_" + SystemInfo.deviceUniqueIdentifier + "_id", "") + "/" + bookdata["id"] + "_" + bookdata["nr"] + "_" + bookdata["q"]);
												if (File.Exists(Application.persistentDataPath + "/" + c1 + ".d1")) {
													File.Delete(Application.persistentDataPath + "/" + c1 + ".d1");
												}
												if (File.Exists(Application.persistentDataPath + "/" + c1 + ".d2")) {
													File.Delete(Application.persistentDataPath + "/" + c1 + ".d2");
												}
												StartCoroutine(checkForValidFiles(nazwa_pierwszego, true));
												if(File.Exists(Application.persistentDataPath + "/bookdata/" + PlayerPrefs.GetString("LID_" + SystemInfo.deviceUniqueIdentifier + "_id", "") + "/" + nazwa_pierwszego + ".dwnl")) {
													File.Delete(Application.persistentDataPath + "/bookdata/" + PlayerPrefs.GetString("LID_" + SystemInfo.deviceUniqueIdentifier + "_id", "") + "/" + nazwa_pierwszego + ".dwnl");
												}
												if(File.Exists(Application.persistentDataPath + "/bookdata/" + PlayerPrefs.GetString("LID_" + SystemInfo.deviceUniqueIdentifier + "_id", "") + "/" + nazwa_pierwszego + ".dwnl2")) {
													File.Delete(Application.persistentDataPath + "/bookdata/" + PlayerPrefs.GetString("LID_" + SystemInfo.deviceUniqueIdentifier + "_id", "") + "/" + nazwa_pierwszego + ".dwnl2");
												}
											}
										} else {
											error = "Błąd WWW";
											q.Enqueue(bookdata);
											downloadList[nazwa_pierwszego] = q;
											download_clean = true;
											are_we_offline = true;
										}
										}
								www.Dispose();
								}
						}
				}
					else
					{
					error = "Błąd systemu logowania.";
					download_clean = true;
					}
				} else {
					download_clean = true;
				}
			}
	}

	/// <summary>
	/// Shows the exit confirmation in the info dialog. Escape at the top level does the same.
	/// </summary>
	private void ZamknijApp() {
		obiekty[28].SetActive(true);
		obiekty[28].GetComponent<InfoDynks>().ZAplikacja();
	}

	/// <summary>
	/// Logs in with the saved credentials. When the server cannot be reached, login is still
	/// accepted if the offline grace stamp is valid and less than seven days old. A signed status-1
	/// reply must also match a second hash, over field 1 and the status, in field 4. Its payload
	/// "name[l2]userId" stores the user id, creates the user's book folder and puts the name on the
	/// profile button. Both success paths restore unfinished downloads from verified .dwnl lists
	/// before loading the library.
	/// </summary>
	private IEnumerator checkForLogin() {
		login = PlayerPrefs.GetString("Login_" + SystemInfo.deviceUniqueIdentifier + "_log", "");
		short_pass = PlayerPrefs.GetString("Login_" + SystemInfo.deviceUniqueIdentifier + "_pass", "");
		uid = SystemInfo.deviceUniqueIdentifier;
		if(login.Length > 0 && short_pass.Length > 0){
			if(Md5Sum(login + "_" + short_pass + "_" + SystemInfo.deviceUniqueIdentifier).Equals(PlayerPrefs.GetString("Login_" + SystemInfo.deviceUniqueIdentifier + "_check", "ZONK"))){
				obiekty[13].SetActive(true);
				WWWForm postData = new WWWForm();
				postData.AddField("action", "login");
				postData.AddField("version", Version);
				postData.AddField("login", login);
				postData.AddField("password", short_pass);
				postData.AddField("devnfo", SystemInfo.deviceUniqueIdentifier + "\r\n" + SystemInfo.deviceModel + "\r\n" + SystemInfo.deviceType + "\r\n" + SystemInfo.operatingSystem);
				WWW www = new WWW("https://reader.evratia.example/api.php", postData);
				using (www) {
					yield return www;
					obiekty[13].SetActive(false);
					are_we_offline = false;
					if (www.error != null) {
						error = "Błąd WWW";
						are_we_offline = true;
						Debug.Log(www.error);
						int lastlogin = PlayerPrefs.GetInt("lastlogin" + SystemInfo.deviceUniqueIdentifier, 0);
						// 604800 s is seven days. Example: a last login at 1,000,000 is accepted
						// offline until the clock passes 1,604,800.
						if (Md5Sum("" + lastlogin + " " + SystemInfo.deviceUniqueIdentifier + " ").Equals(PlayerPrefs.GetString("securityhash" + SystemInfo.deviceUniqueIdentifier, "")) && lastlogin + 604800 > timestamp()) {
							amiloged = true;
							string folderKsiazek = Application.persistentDataPath + "/bookdata/" + PlayerPrefs.GetString("LID_" + SystemInfo.deviceUniqueIdentifier + "_id", "") + "/";
							// Each *.dwnl file in the user folder is an unfinished download list,
							// and its name without the extension is the downloadList key. Example:
							// ".../12_3_1.dwnl" gives "12_3_1". Lists whose .dwnl2 hash does not
							// match are ignored.
							foreach (string plik in Directory.GetFiles(folderKsiazek, "*.dwnl")) {
								string[] czesci = plik.Replace('\\', '/').Replace(".dwnl", "").Split(new string[]{"/"}, StringSplitOptions.None);
								string nazwa = czesci[czesci.Length - 1];
								if (!downloadList.ContainsKey(nazwa) && File.Exists(folderKsiazek + nazwa + ".dwnl") && File.Exists(folderKsiazek + nazwa + ".dwnl2")) {
									string lista = ReadString(folderKsiazek + nazwa + ".dwnl");
									string hashListy = ReadString(folderKsiazek + nazwa + ".dwnl2");
									if (Md5Sum(Version + lista + Version).Equals(hashListy)) {
										ParseAddDownload(lista, nazwa);
									}
								}
							}
							hideLoginBox();
						} else {
							amiloged = false;
						}
					} else if (www.text.Length > 0) {
						string[] naknakpak = www.text.Split(new string[] { "[l1]" }, StringSplitOptions.None);
						if (int.Parse(naknakpak[2]) == -99) {
							amiloged = false;
							error = "";
							ShowUpdateRequest();
						} else if (float.Parse(naknakpak[1], CultureInfo.InvariantCulture) > 0) {
							if (Md5Sum("login " + naknakpak[1]).Equals(naknakpak[0])) {
								kwota = naknakpak[5];
								int tmp_diff = 0;
								int.TryParse(naknakpak[2], out tmp_diff);
								if (tmp_diff == -1) {
									amiloged = false;
									error = "";
									goToDeviceList(naknakpak[3]);
								} else if (tmp_diff == 1) {
									if (Md5Sum("login " + naknakpak[1] + " " + tmp_diff).Equals(naknakpak[4])) {
										string[] dane = naknakpak[3].Split(new string[] { "[l2]" }, StringSplitOptions.None);
										// The same id is stored under two keys: LID_ builds every
										// book path, Login_..._id feeds hash salts and pref keys.
										PlayerPrefs.SetString("Login_" + SystemInfo.deviceUniqueIdentifier + "_id", dane[1]);
										PlayerPrefs.SetString("LID_" + SystemInfo.deviceUniqueIdentifier + "_id", dane[1]);
										if (!Directory.Exists(Application.persistentDataPath + "/bookdata/" + PlayerPrefs.GetString("LID_" + SystemInfo.deviceUniqueIdentifier + "_id", ""))) {
											Directory.CreateDirectory(Application.persistentDataPath + "/bookdata/" + PlayerPrefs.GetString("LID_" + SystemInfo.deviceUniqueIdentifier + "_id", ""));
										}
										amiloged = true;
										int tate = timestamp();
										string sxon = Md5Sum("" + tate + " " + SystemInfo.deviceUniqueIdentifier + " ");
										PlayerPrefs.SetInt("lastlogin" + SystemInfo.deviceUniqueIdentifier, tate);
										PlayerPrefs.SetString("securityhash" + SystemInfo.deviceUniqueIdentifier, sxon);
										przyciski[4].gameObject.GetComponentInChildren<Text>().text = dane[0];
										przyciski[4].gameObject.SetActive(true);
										string folderKsiazek = Application.persistentDataPath + "/bookdata/" + PlayerPrefs.GetString("LID_" + SystemInfo.deviceUniqueIdentifier + "_id", "") + "/";
										foreach (string plik in Directory.GetFiles(folderKsiazek, "*.dwnl")) {
											string[] czesci = plik.Replace('\\', '/').Replace(".dwnl", "").Split(new string[]{"/"}, StringSplitOptions.None);
											string nazwa = czesci[czesci.Length - 1];
											if (!downloadList.ContainsKey(nazwa) && File.Exists(folderKsiazek + nazwa + ".dwnl") && File.Exists(folderKsiazek + nazwa + ".dwnl2")) {
												string lista = ReadString(folderKsiazek + nazwa + ".dwnl");
												string hashListy = ReadString(folderKsiazek + nazwa + ".dwnl2");
												if (Md5Sum(Version + lista + Version).Equals(hashListy)) {
													ParseAddDownload(lista, nazwa);
												}
											}
										}
										hideLoginBox();
									} else {
										error = "Błąd weryfikacji.";
										amiloged = false;
									}
								} else {
									error = naknakpak[3];
									amiloged = false;
								}
							} else {
								error = "Błąd zapytania.";
								amiloged = false;
							}
						} else {
							error = "Błędny czas odpowiedzi.";
							amiloged = false;
						}
					} else {
						error = "Błąd połączenia.";
						amiloged = false;
					}
				}
				www.Dispose();
			} else {
				error = "Błąd systemu logowania.";
				amiloged = false;
			}
			// After a failed login the password field is cleared and the login field gets focus.
			if (!amiloged) {
				inputs[0].Select();
				inputs[1].text = "";
			}
		}
		if (error.Length > 0) {
			obiekty[1].GetComponent<clear_me>().turnOn(error);
		}
	}

	/// <summary>
	/// Sets up purchasing, deep links, button listeners and the default interface scale, deletes
	/// stale caches, then starts login and the digest scan. checkForLogin is a coroutine, so
	/// amiloged is still false at the last check and the login box stays visible until login
	/// succeeds.
	/// </summary>
	void Start() {
		obiekty[23].GetComponent<Text>().text = UnityEngine.Application.persistentDataPath;
		twoflag = true;
		isthisios = false;
		// The store is initialized only while the static controller is still null and isthisios is
		// false.
		if((m_StoreController == null) && !isthisios) {InitializePurchasing();}

		DeepLinkManager.Instance.LinkActivated += Instance_LinkActivated;
		przyciski[21].onClick.AddListener(ZamknijApp);
		if(PlayerPrefs.GetInt("firstload", 1) == 1) {
			obiekty[33].SetActive(true);
		} else {
			obiekty[33].SetActive(false);
		}
		przyciski[15].onClick.AddListener(closeFirstLoad);
		obiekty32rectransform = obiekty[32].GetComponent<RectTransform> ();

		// Default scale from the shorter screen side: integer-divided by 40, rounded, times 0.1,
		// then clamped to 1..4. Example: 1080 px gives 27 and so 2.7; 2400 px gives 60, so 6,
		// clamped to 4. A saved skala pref takes precedence.
		float domyslna_skala = Mathf.Round(Mathf.Min(Screen.width, Screen.height) / 40) * (0.1f);
		if (domyslna_skala > 4) {
			domyslna_skala = 4;
		}
		if (domyslna_skala < 1) {
			domyslna_skala = 1;
		}
		kk = PlayerPrefs.GetFloat("skala", domyslna_skala);
		
		czas_kontrolny = 0;
		if(!Directory.Exists(Application.persistentDataPath + "/chk/")){
			Directory.CreateDirectory(Application.persistentDataPath + "/chk/");
		}

		// Cached replies in /chk/ that were last written more than 10080 minutes (seven days) ago
		// are deleted.
		foreach (string folder in Directory.GetFiles(Application.persistentDataPath + "/chk/")) {
			TimeSpan tm = DateTime.UtcNow - File.GetLastWriteTimeUtc(folder);
			if (tm.TotalMinutes > 10080) {
				File.Delete(folder);
			}
		}
		// All .d1/.d2 digests in the data folder are deleted at every start; createD1D2Files and
		// checkForValidFiles rebuild them.
		foreach (string folder in Directory.GetFiles(Application.persistentDataPath)) {
			if (folder.Contains(".d1") || folder.Contains(".d2")) {
				File.Delete(folder);
			}
		}
		BookList = new List<GameObject>();
		DetailBookList = new List<GameObject>();
		download_clean = true;
		error = "";
		ap = 0;
		lp = 0;
		przyciski[1].onClick.AddListener(validLogin);
		przyciski[2].onClick.AddListener(rejestruj);
		przyciski[3].onClick.AddListener(odzyskaj);
		przyciski[5].onClick.AddListener(goBack);
		przyciski[10].onClick.AddListener(wylaczoffline);


		przyciski[4].onClick.AddListener(personalmenu_on);
		przyciski[6].onClick.AddListener(personalmenu_off);
		przyciski[7].onClick.AddListener(biblioteka);
		przyciski[20].onClick.AddListener(mistakes);
		przyciski[8].onClick.AddListener(pobierane);
		przyciski[9].onClick.AddListener(logoff);
		przyciski[14].onClick.AddListener(profil);

		// Every slider move goes through zmienStrone, which debounces before the page actually
		// changes.
		obiekty[9].gameObject.GetComponent<Slider>().onValueChanged.AddListener(delegate { zmienStrone(); });

		przyciski[4].gameObject.SetActive(false);
		cs = this.GetComponent<CanvasScaler>();
		StartCoroutine(checkForLogin());
		D1D2isRunning = true;
		StartCoroutine(createD1D2Files());
		if (!amiloged) {
			displayLoginBox();
		}
	}



	/// <summary>
	/// Switches the login panel to the recovery subpanel.
	/// </summary>
	private void odzyskaj() {
		obiekty[26].SetActive(false);
		obiekty[27].SetActive(true);
	}

	/// <summary>
	/// Opens the profile panel, closes the personal menu and asks the profile panel to load its
	/// data.
	/// </summary>
	private void profil() {
		
		touchobstructed = true;
		obiekty[24].SetActive(false);
		obiekty[29].SetActive(true);
		obiekty[29].GetComponent<profil_controls>().getInfo();
	}


	/// <summary>
	/// Switches the login panel to the registration subpanel.
	/// </summary>
	private void rejestruj() {
		obiekty[26].SetActive(false);
		obiekty[25].SetActive(true);
	}

	void mistakes() {
		Application.OpenURL("https://reader.evratia.example/#contact");
	}

	/// <summary>
	/// Opens the downloads list (code -2, LoadDownloadTitleList variant 0) unless it is already the
	/// current view. From the reader (ap 2) it always reloads.
	/// </summary>
	private void pobierane() {
		obiekty[24].SetActive(false);
		if (!bib2 || ap > 1) {
			if (ap == 1) {
				ap = 0;
				foreach (GameObject go in DetailBookList.ToArray()) {
					Destroy(go);
				}

				DetailBookList = new List<GameObject>();
			}

			jump(1, "-2", "-2", "-2");
			bib = false;
			bib3 = false;
			bib2 = true;
		}
	}

	/// <summary>
	/// Opens the library list: code -1 is passed to LoadSmallerTitleList as the id.
	/// </summary>
	private void biblioteka() {
		obiekty[24].SetActive(false);
		if (!bib || ap > 1) {
			if (ap == 1) {
				ap = 0;
				foreach (GameObject go in DetailBookList.ToArray()) {
					Destroy(go);
				}

				DetailBookList = new List<GameObject>();
			}

			jump(1, "-1", "-1", "-1");
			bib2 = false;
			bib3 = false;
			bib = true;
		}
	}

	/// <summary>
	/// Opens the purchases list (code -3, LoadDownloadTitleList variant 1), with the same reload
	/// rule as the other views.
	/// </summary>
	public void getBought() {
		if (!bib3  || ap > 1) {
			if (ap == 1) {
				ap = 0;
				foreach (GameObject go in DetailBookList.ToArray()) {
					Destroy(go);
				}

				DetailBookList = new List<GameObject>();
			}

			jump(1, "-3", "-3", "-3");
			bib = false;
			bib2 = false;
			bib3 = true;
		}
	}

	private void personalmenu_on() {
		reduceFrames = false;
		obiekty[24].SetActive(true);
	}

	private void personalmenu_off() {
		obiekty[24].SetActive(false);
	}

	/// <summary>
	/// Wipes every pref (credentials, check values, stamps, book hashes, reading positions) but
	/// keeps skala and dlugoscSwipe. Example: with no stored values it keeps skala 2 and swipe
	/// length 2*30/2.4 = 25.
	/// </summary>
	private void logoff() {
		amiloged = false;
		obiekty[24].SetActive(false);

		float skala = PlayerPrefs.GetFloat("skala", 2);
		float dlugoscswipe = PlayerPrefs.GetFloat("dlugoscSwipe", skala * 30 / 2.4f);
		PlayerPrefs.DeleteAll();
		PlayerPrefs.SetFloat("skala", skala);
		PlayerPrefs.SetFloat("dlugoscSwipe", dlugoscswipe);
		displayLoginBox();
	}

	/// <summary>
	/// Quick fingerprint of a file: MD5 of its first 2048 and last 2048 bytes only, as lowercase
	/// hex. Files of 4096 bytes or less return the literal "nope". Example: a 10,000-byte file
	/// hashes bytes 0 to 2047 and 7952 to 9999.
	/// </summary>
	private static string CalculateMD5(string filename) {
		if (new FileInfo(filename).Length <= 4096) {
			return "nope";
		}
		using (var md5 = System.Security.Cryptography.MD5.Create())
		{
			var stream = File.OpenRead(filename);
			byte[] buff = new byte[4096];
			stream.Position = 0;
			stream.Read(buff, 0, 2048);
			stream.Position = (stream.Length - 2048);
			stream.Read(buff, 2048, 2048);
			var hash_s = BitConverter.ToString(md5.ComputeHash(buff)).Replace("-", "").ToLowerInvariant();
			stream.Close();
			return hash_s;
		}
	}

	/// <summary>
	/// The offline button retries login. checkForLogin clears are_we_offline when the server
	/// answers.
	/// </summary>
	private void wylaczoffline() {
		StartCoroutine(checkForLogin());
	}

	/// <summary>
	/// Saves the typed credentials and their check value MD5(login_pass_deviceId), which every
	/// request guard verifies, then logs in.
	/// </summary>
	private void validLogin() {
		PlayerPrefs.SetString("Login_" + SystemInfo.deviceUniqueIdentifier + "_log", inputs[0].text);
		PlayerPrefs.SetString("Login_" + SystemInfo.deviceUniqueIdentifier + "_pass", inputs[1].text);
		PlayerPrefs.SetString("Login_" + SystemInfo.deviceUniqueIdentifier + "_check", Md5Sum(inputs[0].text + "_" + inputs[1].text + "_" + SystemInfo.deviceUniqueIdentifier));
		StartCoroutine(checkForLogin());
	}

	/// <summary>
	/// Slider handler. In spread mode an even interior value is lowered by one, so the slider rests
	/// on the odd index where a spread starts. The decrement fires this handler again with the odd
	/// value, which starts the 0.1 s debounce. Example: with 10 pages, 4 becomes 3, while 0, 1, 8
	/// and 9 start the debounce directly.
	/// </summary>
	public void zmienStrone() {
		float p_width = obiekty32rectransform.rect.width;
		float p_height = (obiekty32rectransform.rect.height-32);
		int i = (int)obiekty[9].gameObject.GetComponent<Slider>().value;
		if((p_width/p_height > 1.3956044f) || ((p_width > p_height) && twoflag)) {
			if((i > 1) && (i < (Pages.ToArray().Length-2))) {
				if(i % 2 == 0) {
					obiekty[9].gameObject.GetComponent<Slider>().value--;
				} else {
					superczas = 0.1f;
				}
			} else {
				superczas = 0.1f;
			}
		} else {
			superczas = 0.1f;
		}
	}

	/// <summary>
	/// Runs when the debounce ends: updates the "page / total" label (1-based) and shows the
	/// slider's page.
	/// </summary>
	public void zmienStrone2() {
		obiekty[11].gameObject.GetComponentInChildren<Text>().text = "" + ((int)obiekty[9].gameObject.GetComponent<Slider>().value + 1) + " / " + Pages.Count;
		obiekty[11].gameObject.SetActive(true);
		int i = (int)obiekty[9].gameObject.GetComponent<Slider>().value;
		ShowPage(i);
	}

	/// <summary>
	/// Navigates to panel 1 (list) or 2 (reader). For panel 1, kod -2 and -3 load the downloads and
	/// purchases lists, and any other value goes to LoadSmallerTitleList as a title id. For panel 2
	/// the folder a_id_nr is opened. Pages is cleared first because LoadPages loads only while it
	/// is empty. The list scroll position is reset to the top.
	/// </summary>
	public void jump(int next_panel, string kod, string a_id, string nr) {
		RectTransform zawartosc = obiekty[8].GetComponent<RectTransform>();
		zawartosc.localPosition = new Vector3(zawartosc.localPosition.x, 0, zawartosc.localPosition.z);
		ap = next_panel;
		if (next_panel == 1) {
			foreach (GameObject go in DetailBookList.ToArray()) {
				Destroy(go);
			}
			DetailBookList = new List<GameObject>();
			if (kod.Equals("-2")) {
				StartCoroutine(LoadDownloadTitleList(0));
			} else if (kod.Equals("-3")) {
				StartCoroutine(LoadDownloadTitleList(1));
			} else {
				StartCoroutine(LoadSmallerTitleList(kod));
			}
		} else if (next_panel == 2) {
			Pages = new List<string>();
			reduceFrames = true;
			lastscreenhit = 200;
			LoadPages(a_id + "_" + nr);
		}
	}

	/// <summary>
	/// Same as the four-argument form, but the quality suffix gives the full id_nr_quality folder
	/// name, and the list scroll position is not reset.
	/// </summary>
	public void jump(int next_panel, string kod, string a_id, string nr, string quality) {
		ap = next_panel;
		if (next_panel == 1) {
			foreach (GameObject go in DetailBookList.ToArray()) {
				Destroy(go);
			}
			DetailBookList = new List<GameObject>();
			if (kod.Equals("-2")) {
				StartCoroutine(LoadDownloadTitleList(0));
			} else if (kod.Equals("-3")) {
				StartCoroutine(LoadDownloadTitleList(1));
			} else {
				StartCoroutine(LoadSmallerTitleList(kod));
			}
		} else if (next_panel == 2) {
			Pages = new List<string>();
			reduceFrames = true;
			lastscreenhit = 200;
			LoadPages(a_id + "_" + nr + "_" + quality);
		}
	}

	/// <summary>
	/// Steps one level up. From the reader to the list it hides the reader's neighbour slots and
	/// animates the list back in. From the list to the main library it clears the view flags and
	/// the detail buttons.
	/// </summary>
	public void goBack() {
		reduceFrames = false;
		ap--;
		if (ap == 1) {
			obiekty[16].SetActive(false);
			obiekty[17].SetActive(false);
			obiekty[5].SetActive(false);
			obiekty[6].SetActive(true);
			obiekty[7].GetComponent<animate>().setAnimation(-2, 0, 1, obiekty[7]);
			przyciski[5].gameObject.SetActive(true);
		} else if (ap == 0) {
			bib = false;
			bib2 = false;
			bib3 = false;
			ap = 0;
			foreach (GameObject go in DetailBookList.ToArray()) {
				Destroy(go);
			}
			DetailBookList = new List<GameObject>();
			obiekty[5].SetActive(true);
			obiekty[6].GetComponent<animate>().setAnimation(-2, 0, 1, obiekty[6]);
			obiekty[7].SetActive(false);
			przyciski[5].gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Shows page k. It saves k as the last-read page, trims the sprite cache to a window around k,
	/// starts loading the main, spread and neighbour images, and chooses a single-page or spread
	/// layout. The save comes first, so ScaleGUI, which lays out from the saved page, matches what
	/// is shown.
	/// </summary>
	private void ShowPage(int k) {
		    reduceFrames = true;
		    lastscreenhit = 200;
		    Debug.Log("Last_read_page_" + PlayerPrefs.GetString("LID_" + SystemInfo.deviceUniqueIdentifier + "_id", "") + "_" + whatAreWereading);
		    int ll = PlayerPrefs.GetInt("Last_read_page_" + PlayerPrefs.GetString("LID_" + SystemInfo.deviceUniqueIdentifier + "_id", "") + "_" + whatAreWereading, 0);
		    PlayerPrefs.SetInt("Last_read_page_" + PlayerPrefs.GetString("LID_" + SystemInfo.deviceUniqueIdentifier + "_id", "") + "_" + whatAreWereading, k);
		string[] strony = Pages.ToArray();
		// Cache window: up to 4 pages on either side of k, wrapping around the ends. Example: with
		// 20 pages and k = 0 it keeps indices 16 to 19 and 0 to 4; with 5 pages the radius is
		// (5-1)/2 = 2.
		int dlugosckesha = Math.Min(4, (strony.Length - 1) / 2);
		Sprite[] tmp = new Sprite[(dlugosckesha*2) + 1];
		float[] tm1 = new float[(dlugosckesha*2) + 1];
		int[] tm2 = new int[(dlugosckesha*2) + 1];
		int iter = 0;
		for(int i = -dlugosckesha; i <= dlugosckesha; i++) {
			int indeks = k + i;
			if (indeks < 0) {
				indeks += strony.Length;
			}
			if (indeks >= strony.Length) {
				indeks -= strony.Length;
			}
			if(sprite_stron.ContainsKey(strony[indeks])) {
				tm1[iter] = proporcje_stron[strony[indeks]];
				tmp[iter] = sprite_stron[strony[indeks]];
				tm2[iter] = indeks;
				iter++;
			}
		}
		// Sprites outside the window leave the cache; proporcje_stron keeps every ratio.
		sprite_stron.Clear();
		for(int i = 0; i < iter; i++) {
			if(tmp[i] != null) {
				sprite_stron.Add(strony[tm2[i]], tmp[i]);
			}
		}
		StartCoroutine(getImage(strony[k], obiekty[10], false, 0));
		// readDirection must already hold this nr; parse_LoadSmallerTitleList fills it. False
		// (left to right) puts k in the right slot obiekty[39] and k-1 in the left slot
		// obiekty[44]; true swaps them. k-1 is loaded only for k from 3 to Length-3.
		if (!readDirection[whatAreWereading.Split(new char[]{'_'})[1]]) {
			StartCoroutine(getImage(strony[k], obiekty[39], false, 0));
			if(k > 2 && k < strony.Length-2){
				StartCoroutine(getImage(strony[k-1], obiekty[44], false, 0));
			}
		} else {
			StartCoroutine(getImage(strony[k], obiekty[44], false, 0));
			if(k > 2 && k < strony.Length-2){
				StartCoroutine(getImage(strony[k-1], obiekty[39], false, 0));
			}
		}
		// Puts the swipe container back at its origin and places the previous and next holders one
		// screen width to either side.
		float szerokosc_ekranu = (Screen.width / cs.scaleFactor);
		RectTransform przesuwaj = obiekty[47].gameObject.GetComponent<RectTransform>();
		RectTransform righttranspos = obiekty[46].GetComponent<RectTransform>();
		RectTransform lefttranspos = obiekty[45].GetComponent<RectTransform>();
		przesuwaj.anchoredPosition = new Vector2(0,0);
		righttranspos.offsetMin = new Vector2(-szerokosc_ekranu , 0);
		righttranspos.offsetMax = new Vector2(-szerokosc_ekranu , 0);
		lefttranspos.offsetMin = new Vector2(szerokosc_ekranu , 0);
		lefttranspos.offsetMax = new Vector2(szerokosc_ekranu , 0);

		JumpLock = false;
		gameObject.GetComponentInChildren<touch_control>().w2 = 0.0f;
		float p_width = obiekty32rectransform.rect.width * cs.scaleFactor;
		float p_height = obiekty32rectransform.rect.height * cs.scaleFactor;
		// Spread mode applies when the ratio is above 1.3956044, or for any landscape area when
		// twoflag is set. Pages 0 and 1 and the last two stay single; an odd interior k shows k-1
		// and k side by side at half a page width either side. An even interior k leaves the
		// layout as it is.
		if((p_width/p_height > 1.3956044f) || ((p_width > p_height) && twoflag)) {
			if((k < 2) || k > (Pages.ToArray().Length - 3) || k % 2 != 0) {
				if((k < 2) || (k > (Pages.ToArray().Length - 3))) {
					obiekty[10].GetComponent<RectTransform>().anchoredPosition = new Vector2(0, obiekty[10].GetComponent<RectTransform>().anchoredPosition.y);
					obiekty[10].SetActive(true);

					obiekty[39].SetActive(false);
					obiekty[44].SetActive(false);
					obiekty[39].SetActive(false);
				} else {
					obiekty[10].GetComponent<RectTransform>().anchoredPosition = new Vector2(-(uber_float/2), obiekty[10].GetComponent<RectTransform>().anchoredPosition.y);
					obiekty[39].GetComponent<RectTransform>().anchoredPosition = new Vector2((uber_float/2), obiekty[39].GetComponent<RectTransform>().anchoredPosition.y);
					obiekty[44].GetComponent<RectTransform>().anchoredPosition = new Vector2(-(uber_float/2), obiekty[44].GetComponent<RectTransform>().anchoredPosition.y);

					obiekty[44].SetActive(true);
					obiekty[39].SetActive(true);
					obiekty[10].SetActive(false);
				}

				// Slots for the previous position: a single centred page near either end,
				// otherwise a pair at plus and minus half a page width.
				if((k < 1) || (k > (obiekty[9].gameObject.GetComponent<Slider>().maxValue - 2))) {
					obiekty[16].GetComponent<RectTransform>().anchoredPosition = new Vector2(0, obiekty[16].GetComponent<RectTransform>().anchoredPosition.y);
					obiekty[16].SetActive(true);

					obiekty[40].SetActive(false);
					obiekty[42].SetActive(false);
				} else {
					obiekty[40].GetComponent<RectTransform>().anchoredPosition = new Vector2((uber_float/2), obiekty[40].GetComponent<RectTransform>().anchoredPosition.y);
					obiekty[42].GetComponent<RectTransform>().anchoredPosition = new Vector2(-(uber_float/2), obiekty[42].GetComponent<RectTransform>().anchoredPosition.y);
					obiekty[40].SetActive(true);
					obiekty[42].SetActive(true);
					obiekty[16].SetActive(false);
				}


				if(k == 3) {
					obiekty[41].GetComponent<RectTransform>().anchoredPosition = new Vector2(0, obiekty[39].GetComponent<RectTransform>().anchoredPosition.y);
					obiekty[41].SetActive(true);

					obiekty[17].SetActive(false);
					obiekty[43].SetActive(false);
				} else if((k < 4) || (k > (obiekty[9].gameObject.GetComponent<Slider>().maxValue - 1))) {
					obiekty[17].GetComponent<RectTransform>().anchoredPosition = new Vector2(0, obiekty[17].GetComponent<RectTransform>().anchoredPosition.y);
					obiekty[17].SetActive(true);

					obiekty[41].SetActive(false);
					obiekty[43].SetActive(false);
				} else {
					obiekty[41].GetComponent<RectTransform>().anchoredPosition = new Vector2(-(uber_float/2), obiekty[41].GetComponent<RectTransform>().anchoredPosition.y);
					obiekty[43].GetComponent<RectTransform>().anchoredPosition = new Vector2((uber_float/2), obiekty[43].GetComponent<RectTransform>().anchoredPosition.y);
					obiekty[41].SetActive(true);
					obiekty[43].SetActive(true);
					obiekty[17].SetActive(false);
				}
			}
		} else {
			obiekty[16].GetComponent<RectTransform>().anchoredPosition = new Vector2(0, obiekty[16].GetComponent<RectTransform>().anchoredPosition.y);
			obiekty[17].GetComponent<RectTransform>().anchoredPosition = new Vector2(0, obiekty[17].GetComponent<RectTransform>().anchoredPosition.y);
			obiekty[10].GetComponent<RectTransform>().anchoredPosition = new Vector2(0, obiekty[10].GetComponent<RectTransform>().anchoredPosition.y);
			obiekty[10].SetActive(true);
			obiekty[16].SetActive(true);
			obiekty[17].SetActive(true);
			obiekty[39].SetActive(false);
			obiekty[40].SetActive(false);
			obiekty[41].SetActive(false);
			obiekty[42].SetActive(false);
			obiekty[43].SetActive(false);
			obiekty[44].SetActive(false);
		}
		if(firstimageLoaded) {
			obiekty[10].GetComponent<control_aspect>().runU();
			obiekty[10].GetComponent<control_aspect>().runU();
			obiekty[10].GetComponent<control_aspect>().runU();
			firstimageLoaded = false;
		}
		// Preloads the neighbours into the swipe slots. Left to right, obiekty[16], [40] and [42]
		// get k-1, k-2 and k-3, and obiekty[17], [41] and [43] get k+1, k+1 and k+2. Right to left
		// swaps the two groups. Direction -1 or 1 blocks swiping that way until each load ends.
		if (!readDirection[whatAreWereading.Split(new char[]{'_'})[1]]) {
			if (k != 0) {
				if (k == 1) {
					StartCoroutine (getImage (strony [k - 1], obiekty [16], true, -1));
				} else {
					if (k - 1 >= 0) {
						StartCoroutine (getImage (strony [k - 1], obiekty [16], true, -1));
					}
					if (k - 2 >= 0) {
						StartCoroutine (getImage (strony [k - 2], obiekty [40], true, -1));
					}
					if (k - 3 >= 0) {
						StartCoroutine (getImage (strony [k - 3], obiekty [42], true, -1));
					}
				}
			}
			if (k != strony.Length - 1) {
				if (k == strony.Length - 2) {
					StartCoroutine (getImage (strony [k + 1], obiekty [17], true, 1));
				} else {
					if (k + 1 <= strony.Length - 1) {
						StartCoroutine (getImage (strony [k + 1], obiekty [17], true, 1));
					}
					if (k + 1 <= strony.Length - 1) {
						StartCoroutine (getImage (strony [k + 1], obiekty [41], true, 1));
					}
					if (k + 2 <= strony.Length - 1) {
						StartCoroutine (getImage (strony [k + 2], obiekty [43], true, 1));
					}
				}
			} 
		} else {
			if (k != 0) {
				if (k == 1) {
					StartCoroutine (getImage (strony [k - 1], obiekty [17], true, -1));
				} else {
					if (k - 1 >= 0) {
						StartCoroutine (getImage (strony [k - 1], obiekty [17], true, -1));
					}
					if (k - 2 >= 0) {
						StartCoroutine (getImage (strony [k - 2], obiekty [41], true, -1));
					}
					if (k - 3 >= 0) {
						StartCoroutine (getImage (strony [k - 3], obiekty [43], true, -1));
					}
				}
			}
			if (k != strony.Length - 1) {
				if (k == strony.Length - 2) {
					StartCoroutine (getImage (strony [k + 1], obiekty [16], true, 1));
				} else {
					if (k + 1 <= strony.Length - 1) {
						StartCoroutine (getImage (strony [k + 1], obiekty [16], true, 1));
					}
					if (k + 1 <= strony.Length - 1) {
						StartCoroutine (getImage (strony [k + 1], obiekty [40], true, 1));
					}
					if (k + 2 <= strony.Length - 1) {
						StartCoroutine (getImage (strony [k + 2], obiekty [42], true, 1));
					}
				}
			} 
		}
  }

	/// <summary>
	/// Startup scan that builds .d1/.d2 digests for every book folder of every user folder behind a
	/// progress overlay. .d1 holds the concatenated file fingerprints (salted unless the folder
	/// name ends in _0); .d2 holds entries of the form "relative path;fingerprint|". It yields a
	/// frame after each folder so the overlay can redraw.
	/// </summary>
	public IEnumerator createD1D2Files() {
		float startingTime;
		startingTime = Time.realtimeSinceStartup;
		if (!Directory.Exists(Application.persistentDataPath + "/bookdata/")) {
			Directory.CreateDirectory(Application.persistentDataPath + "/bookdata/");
		}

		int sum_of_files = 0;
		string path1 = Application.persistentDataPath + "/bookdata/";
		foreach (var folder1 in Directory.GetDirectories(path1))
		{
			foreach (var folder in Directory.GetDirectories(folder1))
			{
				// A folder is counted and scanned only if neither of its "Download Count:" marker
				// files (.dwnl or .dwnl2) exists in bookdata.
				string hash_dd = Md5Sum("Download Count: " + folder) + ".dwnl";
				if (!File.Exists(path1 + hash_dd) && !File.Exists(path1 + hash_dd + "2")) {
					sum_of_files += Directory.GetFiles(folder).Length;
				}
			}
		}

		foreach (var folder1 in Directory.GetDirectories(path1))
		{
			// The overlay appears only when there are files to scan. Its background becomes opaque
			// during the scan and returns to alpha 200 afterwards.
			if (sum_of_files > 0) {
				obiekty[13].GetComponent<Image>().color = new Color32(0, 0, 0, 255);
				obiekty[13].SetActive(true);
				obiekty[19].SetActive(true);
				obiekty[34].SetActive(true);
				obiekty[35].SetActive(true);
				yield return 0;

				Text my_text = obiekty[20].GetComponent<Text>();
				int files_scanned = 0;
				float czas_ladowania = 0;
				float czas_ladowania_old = 0;
				float done = 0;
				float done_old = 0;
				RectTransform zadanieodsrodka = obiekty[21].gameObject.GetComponent<RectTransform>();
 				foreach (var folder in Directory.GetDirectories(folder1))
				{
					string hash_dd = Md5Sum("Download Count: " + folder.Replace("\\", "/")) + ".dwnl";
					if (!File.Exists(path1 + hash_dd) && !File.Exists(path1 + hash_dd + "2")) {
						// Digest name: MD5 of Version plus the folder path with forward slashes,
						// the same name that checkForValidFiles and downloadNext use.
						string pagename = Md5Sum(Version + folder.Replace("\\", "/"));
						string tw1 = "";
						string tw2 = "";
						string tw3 = "";
						foreach (var file in Directory.GetFiles(folder).OrderBy(n => n))
						{
							tw1 = CalculateMD5(file);
							if (!folder.Replace("\\", "/").EndsWith("_0")) {
								tw1 = Md5Sum(Md5Sum("TURBO SALT " + PlayerPrefs.GetString("Login_" + SystemInfo.deviceUniqueIdentifier + "_id", "")) + tw1);
							}
							tw2 += "" + file.Replace(folder1, "").Replace("\\", "/") + ";" + tw1 + "|";
							tw3 += tw1;
							files_scanned += 1;
							// Remaining-time estimate: elapsed time scaled by the fraction of
							// files still left, plus 1. The progress bar's right offset shrinks
							// from 190 to 0. Example: 40 of 200 files after 8 s gives 1 +
							// round(6.4) = 7 s and an offset of 190 - 38 = 152.
							czas_ladowania = 1 + Mathf.Round((Time.realtimeSinceStartup - startingTime) * (1f - ((float)files_scanned/(float)sum_of_files)));
							done = Mathf.Round(190f - 190f * (float)files_scanned / (float)sum_of_files);
							if (czas_ladowania != czas_ladowania_old) {
								my_text.text = "Do końca ładowania plików pozostało: " + czas_ladowania + "s.";
							}
							if (done != done_old) {
								zadanieodsrodka.offsetMax = new Vector2(-done, 0);
							}
							czas_ladowania_old = czas_ladowania;
							done_old = done;
						}
						try {
							StreamWriter writer2 = File.CreateText(Application.persistentDataPath + "/" + pagename + ".d1");
							writer2.WriteLine(tw3);
							writer2.Close();
							StreamWriter writer3 = File.CreateText(Application.persistentDataPath + "/" + pagename + ".d2");
							writer3.WriteLine(tw2);
							writer3.Close();
						} catch (IOException) {
							handleErrors("Brak miejsca na dysku", true);
						}
						yield return 0;
					}
				}
				obiekty[19].SetActive(false);
				obiekty[13].SetActive(false);
				obiekty[34].SetActive(false);
				obiekty[35].SetActive(false);
				obiekty[13].GetComponent<Image>().color = new Color32(0, 0, 0, 200);
			} else {
				yield return 0;
			}
		}
		obiekty[19].SetActive(false);
		obiekty[13].SetActive(false);
		obiekty[34].SetActive(false);
		obiekty[35].SetActive(false);
		obiekty[13].GetComponent<Image>().color = new Color32(0, 0, 0, 200);
	}

	/// <summary>
	/// Makes sure digests exist for one book folder (folder non-empty) or for every folder of the
	/// user (folder empty). It then asks the server to check the manifest with checkLibrary and
	/// finally stores each folder's overall hash in ksiazki_folders. Folders still in downloadList
	/// are skipped. Server replies are cached in /chk/ under a name built from the manifest, user
	/// and password, so an unchanged manifest is not sent again and offline mode reuses the answer.
	/// </summary>
	public IEnumerator checkForValidFiles(string folder, bool CzyCzekowacPliki) {
		if (!Directory.Exists(Application.persistentDataPath + "/bookdata/")) {
			Directory.CreateDirectory(Application.persistentDataPath + "/bookdata/");
		}
		string path = Application.persistentDataPath + "/bookdata/" + PlayerPrefs.GetString("LID_" + SystemInfo.deviceUniqueIdentifier + "_id", "") + "/" + folder;
		string tw2 = "";
		string tw1 = "";
		if (folder.Length > 0) {
			string pagename = Md5Sum(Version + path);
			if (!downloadList.ContainsKey(folder)) {
				bool nie = false;
				if (!File.Exists(Application.persistentDataPath + "/" + pagename + ".d1")) {
					nie = true;
				} else {
					// A digest file shorter than 10 bytes counts as missing, and the pair is
					// rebuilt.
					if (new FileInfo(Application.persistentDataPath + "/" + pagename + ".d1").Length < 10) {
						nie = true;
					}
				}
				if (!File.Exists(Application.persistentDataPath + "/" + pagename + ".d2")) {
					nie = true;
				} else {
					if (new FileInfo(Application.persistentDataPath + "/" + pagename + ".d2").Length < 10) {
						nie = true;
					}
				}
				if (nie) {
					string tw3 = "";
					foreach (var file in Directory.GetFiles(path).OrderBy(n => n))
					{
						tw1 = CalculateMD5(file);
						if (!path.EndsWith("_0")) {
							tw1 = Md5Sum(Md5Sum("TURBO SALT " + PlayerPrefs.GetString("Login_" + SystemInfo.deviceUniqueIdentifier + "_id", "")) + tw1);
						}
						// .d2 entries use the path relative to the user folder,
						// "id_nr_q/file;fingerprint|".
						tw2 += "" + file.Replace(Application.persistentDataPath + "/bookdata/" + PlayerPrefs.GetString("LID_" + SystemInfo.deviceUniqueIdentifier + "_id", "") + "/", "").Replace("\\", "/") + ";" + tw1 + "|";
						tw3 += tw1;
					}
					try {
						StreamWriter writer2 = new StreamWriter(Application.persistentDataPath + "/" + pagename + ".d1", false);
						writer2.Write(tw3);
						writer2.Close();
						StreamWriter writer3 = new StreamWriter(Application.persistentDataPath + "/" + pagename + ".d2", false);
						writer3.Write(tw2);
						writer3.Close();
					} catch (IOException) {
						handleErrors("Brak miejsca na dysku", true);
					}
				} else {
					string tw3 = "";
					StreamReader reader = File.OpenText(Application.persistentDataPath + "/" + pagename + ".d1");
					string tw4 = reader.ReadLine();
					while (tw4 != null) {
						tw3 += tw4;
						tw4 = reader.ReadLine();
					}
					reader = File.OpenText(Application.persistentDataPath + "/" + pagename + ".d2");
					tw4 = reader.ReadLine();
					while (tw4 != null) {
						tw2 += tw4;
						tw4 = reader.ReadLine();
					}
				}
			}
		} else {
			foreach (var folder1 in Directory.GetDirectories(path))
			{
				string tw3 = "";
				if (folder1.Contains("_")) {
					string n_one = folder1.Split(new char[] {'_'})[0];
					string n_two = folder1.Split(new char[] {'_'})[1];
					string n_thr = folder1.Split(new char[] {'_'})[2];
					string pagename = Md5Sum(Version + folder1);
					if (!downloadList.ContainsKey(folder1)) {
						// In all-folders mode a pair is rebuilt when either file is missing; sizes
						// are not checked here.
						if (!File.Exists(Application.persistentDataPath + "/" + pagename + ".d1") || !File.Exists(Application.persistentDataPath + "/" + pagename + ".d2")) {
							foreach (var file in Directory.GetFiles(folder1).OrderBy(n => n))
							{
								tw1 = CalculateMD5(file);
								if (!n_thr.Equals("0")) {
									tw1 = Md5Sum(Md5Sum("TURBO SALT " + PlayerPrefs.GetString("Login_" + SystemInfo.deviceUniqueIdentifier + "_id", "")) + tw1);
								}
								tw2 += "" + file.Replace("\\", "/").Replace(path.Replace("\\", "/"), "") + ";" + tw1 + "|";
								tw3 += tw1;
							}
							try {
								StreamWriter writer2 = File.CreateText(Application.persistentDataPath + "/" + pagename + ".d1");
								writer2.WriteLine(tw3);
								writer2.Close();
								StreamWriter writer3 = File.CreateText(Application.persistentDataPath + "/" + pagename + ".d2");
								writer3.WriteLine(tw2);
								writer3.Close();
							} catch (IOException) {
								handleErrors("Brak miejsca na dysku", true);
							}
						} else {
							StreamReader reader = File.OpenText(Application.persistentDataPath + "/" + pagename + ".d1");
							string tw5 = reader.ReadLine();
							while (tw5 != null) {
								tw3 += tw5;
								tw5 = reader.ReadLine();
							}
							reader = File.OpenText(Application.persistentDataPath + "/" + pagename + ".d2");
							tw5 = reader.ReadLine();
							while (tw5 != null) {
								tw2 += tw5;
								tw5 = reader.ReadLine();
							}
						}
					}
				}
			}
		}
		login = PlayerPrefs.GetString("Login_" + SystemInfo.deviceUniqueIdentifier + "_log", "");
		short_pass = PlayerPrefs.GetString("Login_" + SystemInfo.deviceUniqueIdentifier + "_pass", "");
		if(login.Length > 0 && short_pass.Length > 0){
				if(Md5Sum(login + "_" + short_pass + "_" + SystemInfo.deviceUniqueIdentifier).Equals(PlayerPrefs.GetString("Login_" + SystemInfo.deviceUniqueIdentifier + "_check", "ZONK")))
					{
					// Offline, or already checked for this exact manifest: the cached reply is
					// parsed if it exists, and nothing is sent.
					if(are_we_offline || File.Exists(Application.persistentDataPath + "/chk/CL_" + Md5Sum(Version + "checkLibrary_" + tw2 + "_" + PlayerPrefs.GetString("Login_" + SystemInfo.deviceUniqueIdentifier + "_id", "") + "_" + short_pass) + ".chk")){
						if(File.Exists(Application.persistentDataPath + "/chk/CL_" + Md5Sum(Version + "checkLibrary_" + tw2 + "_" + PlayerPrefs.GetString("Login_" + SystemInfo.deviceUniqueIdentifier + "_id", "") + "_" + short_pass) + ".chk")){
							error = parse_checkForValidFiles(ReadString(Application.persistentDataPath + "/chk/CL_" + Md5Sum(Version + "checkLibrary_" + tw2 + "_" + PlayerPrefs.GetString("Login_" + SystemInfo.deviceUniqueIdentifier + "_id", "") + "_" + short_pass) + ".chk"));
							obiekty[13].SetActive(false);
						}
					} else {
						obiekty[13].SetActive(true);
						WWWForm postData = new WWWForm();
						postData.AddField("action", "checkLibrary");
						postData.AddField("version",Version);
						postData.AddField("lista_tomow", tw2);
						postData.AddField("login", login);
						postData.AddField("password", short_pass);
						postData.AddField("devnfo", SystemInfo.deviceUniqueIdentifier + "\r\n" + SystemInfo.deviceModel + "\r\n" + SystemInfo.deviceType + "\r\n" + SystemInfo.operatingSystem);
						using (WWW www = new WWW("https://reader.evratia.example/api.php",postData)) {
							yield return www;
							obiekty[13].SetActive(false);
							if(www.error != null)
								{
								error = "Błąd WWW";
								are_we_offline = true;
								if(File.Exists(Application.persistentDataPath + "/chk/CL_" + Md5Sum(Version + "checkLibrary_" + tw2 + "_" + PlayerPrefs.GetString("Login_" + SystemInfo.deviceUniqueIdentifier + "_id", "") + "_" + short_pass) + ".chk")){
									error = parse_checkForValidFiles(ReadString(Application.persistentDataPath + "/chk/CL_" + Md5Sum(Version + "checkLibrary_" + tw2 + "_" + PlayerPrefs.GetString("Login_" + SystemInfo.deviceUniqueIdentifier + "_id", "") + "_" + short_pass) + ".chk"));
									obiekty[13].SetActive(false);
								}
								} else if(www.text.Length > 0) {
									// The reply is cached together with its hash file through
									// WriteString before it is parsed.
									WriteString(www.text, Application.persistentDataPath + "/chk/CL_" + Md5Sum(Version + "checkLibrary_" + tw2 + "_" + PlayerPrefs.GetString("Login_" + SystemInfo.deviceUniqueIdentifier + "_id", "") + "_" + short_pass) + ".chk");
											error = parse_checkForValidFiles(www.text);
											obiekty[13].SetActive(false);
									} else {
											error = "Błąd połączenia.";
									}
							www.Dispose();
							}
					}
					}
				else
					{
					error = "Błąd systemu logowania.";
					}
				}

		if (folder.Length > 0) {
			string tw5 = "";
			string pagename = Md5Sum(Version + path);
			if (!downloadList.ContainsKey(folder)) {
				if (!File.Exists(Application.persistentDataPath + "/" + pagename + ".d1") || !File.Exists(Application.persistentDataPath + "/" + pagename + ".d2")) {
					// Second pass: digests are read back, or rebuilt if they disappeared in the
					// meantime, to compute the overall hash.
					string[] sorted = Directory.GetFiles(path);
					sorted = sorted.OrderBy(n => n).ToArray();
					foreach (var file in sorted)
					{
						tw1 = CalculateMD5(file);
						if (!path.EndsWith("_0")) {
							tw1 = Md5Sum(Md5Sum("TURBO SALT " + PlayerPrefs.GetString("Login_" + SystemInfo.deviceUniqueIdentifier + "_id", "")) + tw1);
						}
						tw2 += "" + file.Replace(path, "").Replace("\\", "/") + ";" + tw1 + "|";
						tw5 += tw1;
					}
					try {
						StreamWriter writer2 = File.CreateText(Application.persistentDataPath + "/" + pagename + ".d1");
						writer2.WriteLine(tw5);
						writer2.Close();
						StreamWriter writer3 = File.CreateText(Application.persistentDataPath + "/" + pagename + ".d2");
						writer3.WriteLine(tw2);
						writer3.Close();
					} catch (IOException) {
						handleErrors("Brak miejsca na dysku", true);
					}
				} else {
					StreamReader reader = File.OpenText(Application.persistentDataPath + "/" + pagename + ".d1");
					string tw6 = reader.ReadLine();
					while (tw6 != null) {
						tw5 += tw6;
						tw6 = reader.ReadLine();
					}
					reader = File.OpenText(Application.persistentDataPath + "/" + pagename + ".d2");
					tw6 = reader.ReadLine();
					while (tw6 != null) {
						tw2 += tw6;
						tw6 = reader.ReadLine();
					}
				}
			}
			// Overall folder hash: MD5 of all file fingerprints in sorted file order.
			tw5 = Md5Sum(tw5);
			if (ksiazki_folders.ContainsKey(path)) {
				ksiazki_folders[path] = tw5;
			} else {
				ksiazki_folders.Add(path, tw5);
			}
		} else {
			foreach (var folder1 in Directory.GetDirectories(path))
			{
				string tw3 = "";
				if (folder1.Contains("_")) {
					string n_one = folder1.Split(new char[] {'_'})[0];
					string n_two = folder1.Split(new char[] {'_'})[1];
					string pagename = Md5Sum(Version + folder1);
					if (!downloadList.ContainsKey(folder1)) {
						if (!File.Exists(Application.persistentDataPath + "/" + pagename + ".d1") || !File.Exists(Application.persistentDataPath + "/" + pagename + ".d2")) {
							string[] sorted = Directory.GetFiles(folder1);
							sorted = sorted.OrderBy(n => n).ToArray();
							foreach (var file in sorted)
							{
								tw1 = CalculateMD5(file);
								if (!folder1.EndsWith("_0")) {
									tw1 = Md5Sum(Md5Sum("TURBO SALT " + PlayerPrefs.GetString("Login_" + SystemInfo.deviceUniqueIdentifier + "_id", "")) + tw1);
								}
								tw2 += "" + file.Replace(path, "").Replace("\\", "/") + ";" + tw1 + "|";
								tw3 += tw1;
							}
							try {
								StreamWriter writer2 = File.CreateText(Application.persistentDataPath + "/" + pagename + ".d1");
								writer2.WriteLine(tw3);
								writer2.Close();
								StreamWriter writer3 = File.CreateText(Application.persistentDataPath + "/" + pagename + ".d2");
								writer3.WriteLine(tw2);
								writer3.Close();
							} catch (IOException) {
								handleErrors("Brak miejsca na dysku", true);
							}
						} else {
							StreamReader reader = File.OpenText(Application.persistentDataPath + "/" + pagename + ".d1");
							string tw4 = reader.ReadLine();
							while (tw4 != null) {
								tw3 += tw4;
								tw4 = reader.ReadLine();
							}
							reader = File.OpenText(Application.persistentDataPath + "/" + pagename + ".d2");
							tw4 = reader.ReadLine();
							while (tw4 != null) {
								tw2 += tw4;
								tw4 = reader.ReadLine();
							}
						}
					}
				}
				tw3 = Md5Sum(tw3);
				if (ksiazki_folders.ContainsKey(folder1)) {
					ksiazki_folders[folder1] = tw3;
				} else {
					ksiazki_folders.Add(folder1, tw3);
				}
			}
		}
		// When CzyCzekowacPliki is true, the book panel re-checks its files after the hashes are
		// updated.
		if (CzyCzekowacPliki) {
			obiekty[12].gameObject.GetComponent<BookPanel>().CheckFiles();
		}
		obiekty[13].SetActive(false);
	}

	/// <summary>
	/// Verifies a checkLibrary reply. On status 1, Validate deletes the files or folders the server
	/// rejects. The second '_' part of the payload then marks that key in doIneedAnUpdate, and the
	/// offline stamp is refreshed.
	/// </summary>
	private string parse_checkForValidFiles(string w_text) {
		string[] naknakpak = w_text.Split(new string[] { "[l1]" }, StringSplitOptions.None);
		if(int.Parse(naknakpak[2]) == -99) {
			amiloged = false;
			error = "";
			ShowUpdateRequest();
		} else
		if(float.Parse(naknakpak[1],CultureInfo.InvariantCulture) > 0)
			{
			if(Md5Sum("checkLibrary " + naknakpak[1]).Equals(naknakpak[0]))
				{
				int tmp_diff = 0;
				int.TryParse(naknakpak[2], out tmp_diff);
				if(tmp_diff == -1) {
					amiloged = false;
					error = "";
					goToDeviceList(naknakpak[3]);
				} else
				if(tmp_diff == 1){
					Validate(naknakpak[3]);
					string[] czesci = naknakpak[3].Split(new char[]{'_'});
					if (czesci.Length > 1) {
						if (doIneedAnUpdate.ContainsKey(czesci[1])) {
							doIneedAnUpdate[czesci[1]] = true;
						} else {
							doIneedAnUpdate.Add(czesci[1], true);
						}
					}
					int tate = timestamp();
					string sxon = Md5Sum("" + tate + " " + SystemInfo.deviceUniqueIdentifier + " ");
					PlayerPrefs.SetInt("lastlogin" + SystemInfo.deviceUniqueIdentifier, tate);
					PlayerPrefs.SetString("securityhash" + SystemInfo.deviceUniqueIdentifier, sxon);
					}
					else
					{
						amiloged = false;
						error = naknakpak[3];
					}
				}
				else
				{
				error = "Błąd zapytania.";
				}
			}
			else
			{
			error = "Błędny czas odpowiedzi.";
			}
		return error;
	}

	/// <summary>
	/// Rijndael decryption of the whole buffer to text with the given key and IV, using the class
	/// defaults of CBC mode and PKCS7 padding.
	/// </summary>
	private static string DecryptStringFromBytes(byte[] cipherText, byte[] Key, byte[] IV) {
		if (cipherText == null || cipherText.Length == 0) {
			throw new ArgumentNullException("cipherText");
		}
		if (Key == null || Key.Length == 0) {
			throw new ArgumentNullException("Key");
		}
		if (IV == null || IV.Length == 0) {
			throw new ArgumentNullException("IV");
		}
		string plaintext = null;
		using (RijndaelManaged rijAlg = new RijndaelManaged()) {
			rijAlg.Key = Key;
			rijAlg.IV = IV;
			ICryptoTransform decryptor = rijAlg.CreateDecryptor(rijAlg.Key, rijAlg.IV);
			using (MemoryStream msDecrypt = new MemoryStream(cipherText)) {
				using (CryptoStream csDecrypt = new CryptoStream(msDecrypt, decryptor, CryptoStreamMode.Read)) {
					using (StreamReader srDecrypt = new StreamReader(csDecrypt)) {
						plaintext = srDecrypt.ReadToEnd();
					}
				}
			}
		}
		return plaintext;
	}

	/// <summary>
	/// Decrypts page data with AES-128 in CBC mode, using the first 16 bytes of key. At most the
	/// first 65552 bytes are decrypted, and FlushFinalBlock strips their padding; any later bytes
	/// are appended unchanged. Example: a 100,000-byte file has bytes 0 to 65551 decrypted and the
	/// other 34,448 copied as they are. key needs at least 16 bytes; getImage passes a 32-byte
	/// SHA-256 hash.
	/// </summary>
	public byte[] DecryptString(byte[] cipherBytes, byte[] key, byte[] iv) {
		Aes aes = Aes.Create();
		aes.Mode = CipherMode.CBC;
		byte[] klucz = new byte[16];
		Array.Copy(key, 0, klucz, 0, 16);
		aes.Key = klucz;
		aes.IV = iv;
		MemoryStream memoryStream = new MemoryStream();
		ICryptoTransform decryptor = aes.CreateDecryptor();
		CryptoStream cryptoStream = new CryptoStream(memoryStream, decryptor, CryptoStreamMode.Write);
		int dlugosc = cipherBytes.Length;
		byte[] zaszyfrowane;
		if (dlugosc <= 65552) {
			zaszyfrowane = new byte[dlugosc];
			Array.Copy(cipherBytes, zaszyfrowane, dlugosc);
		} else {
			zaszyfrowane = new byte[65552];
			Array.Copy(cipherBytes, zaszyfrowane, 65552);
		}
		byte[] plainBytes = null;
		try {
			cryptoStream.Write(zaszyfrowane, 0, zaszyfrowane.Length);
			cryptoStream.FlushFinalBlock();
			if (dlugosc >= 65552) {
				memoryStream.Write(cipherBytes, 65552, dlugosc - 65552);
			}
			plainBytes = memoryStream.ToArray();
		} finally {
			memoryStream.Close();
			cryptoStream.Close();
		}
		return plainBytes;
	}

	/// <summary>
	/// Inverse of DecryptStringFromBytes: the text is written as UTF-8 through a Rijndael
	/// encryptor. The array is read after the writer is disposed, which flushes the final padded
	/// block.
	/// </summary>
	private static byte[] EncryptStringToBytes(string plainText, byte[] Key, byte[] IV) {
		if (plainText == null || plainText.Length <= 0) {
			throw new ArgumentNullException("plainText");
		}
		if (Key == null || Key.Length == 0) {
			throw new ArgumentNullException("Key");
		}
		if (IV == null || IV.Length == 0) {
			throw new ArgumentNullException("IV");
		}
		byte[] encrypted;
		using (RijndaelManaged rijAlg = new RijndaelManaged()) {
			rijAlg.Key = Key;
			rijAlg.IV = IV;
			ICryptoTransform encryptor = rijAlg.CreateEncryptor(rijAlg.Key, rijAlg.IV);
			using (MemoryStream msEncrypt = new MemoryStream()) {
				using (CryptoStream csEncrypt = new CryptoStream(msEncrypt, encryptor, CryptoStreamMode.Write)) {
					using (StreamWriter swEncrypt = new StreamWriter(csEncrypt)) {
						swEncrypt.Write(plainText);
					}
					encrypted = msEncrypt.ToArray();
				}
			}
		}
		return encrypted;
	}

	/// <summary>
	/// Decrypts with AES-128, reads the result as text, then re-encodes that text with
	/// Encoding.Default. The output is therefore the bytes of the decoded text rather than the raw
	/// plaintext.
	/// </summary>
	private static byte[] DecryptToBytes(byte[] cipherData, byte[] klucz, byte[] iv) {
		byte[] wynik = null;
		using (MemoryStream memoryStream = new MemoryStream(cipherData)) {
			memoryStream.Position = 0;
			using (Aes aes = Aes.Create()) {
				aes.KeySize = 128;
				using (CryptoStream cryptoStream = new CryptoStream(memoryStream, aes.CreateDecryptor(klucz, iv), CryptoStreamMode.Read)) {
					using (StreamReader reader = new StreamReader(cryptoStream)) {
						string tekst = reader.ReadToEnd();
						wynik = Encoding.Default.GetBytes(tekst);
					}
				}
			}
		}
		return wynik;
	}

	/// <summary>
	/// Puts one page image into a slot's Image and sets its aspect ratio, from the cache when
	/// possible. From disk, url is a file path, and the file is decrypted with a key derived from
	/// its folder and name. Online, url is a server file name: the thumbnail appears at once, then
	/// the page is downloaded and decrypted. Decoded sprites and ratios are cached by url.
	/// </summary>
	private IEnumerator getImage(string url, GameObject obiekt_strony, bool ip, int kierunek) {
		if (kierunek > 0) {
			swiperight = false;
		} else if (kierunek < 0) {
			swipeleft = false;
		}
		if (!using_html) {
			// A coroutine runs synchronously up to its first yield. So the main page (ip false) is
			// decoded during the ShowPage call, while neighbour preloads (ip true) wait one frame.
			if (ip) {
				yield return 0;
			}
			if (File.Exists(url)) {
				if (sprite_stron.ContainsKey(url) && proporcje_stron.ContainsKey(url)) {
					obiekt_strony.GetComponent<Image>().sprite = sprite_stron[url];
					obiekt_strony.GetComponent<control_aspect>().aspectRatio = proporcje_stron[url];
					Resources.UnloadUnusedAssets();
				} else {
					string[] czesci = url.Split(new string[]{"/"}, StringSplitOptions.None);
					string[] nazwaFolderu = czesci[czesci.Length - 2].Split(new string[]{"_"}, StringSplitOptions.None);
					string klucz = null;
					// Key text is "0 folder/file" for quality-0 folders (third '_' part starting
					// with 0) and "userId folder/file" otherwise; the key is the SHA-256 of its
					// ASCII bytes.
					if (nazwaFolderu[2].Substring(0, 1).Equals("0")) {
						klucz = "0 " + czesci[czesci.Length - 2] + "/" + czesci[czesci.Length - 1];
					} else {
						klucz = PlayerPrefs.GetString("Login_" + SystemInfo.deviceUniqueIdentifier + "_id", "") + " " + czesci[czesci.Length - 2] + "/" + czesci[czesci.Length - 1];
					}
					byte[] key = SHA256.Create().ComputeHash(Encoding.ASCII.GetBytes(klucz));
					byte[] iv = new byte[16];
					byte[] zaszyfrowane = File.ReadAllBytes(url);
					byte[] obraz = DecryptString(zaszyfrowane, key, iv);
					Texture2D tekstura = new Texture2D(2, 2, TextureFormat.RGB24, false);
					ImageConversion.LoadImage(tekstura, obraz);
					int szerokosc = tekstura.width;
					int wysokosc = tekstura.height;
					// 375 pixels per unit with a bottom-left pivot. The ratio is width/height; for
					// example 800×1200 gives 0.667.
					sprite_stron[url] = Sprite.Create(tekstura, new Rect(0, 0, szerokosc, wysokosc), new Vector2(0, 0), 375f, 0, SpriteMeshType.FullRect);
					obiekt_strony.GetComponent<Image>().sprite = sprite_stron[url];
					proporcje_stron[url] = (float)szerokosc / (float)wysokosc;
					obiekt_strony.GetComponent<control_aspect>().aspectRatio = proporcje_stron[url];
					// Loading any slot updates uber_float; the main slot also resets
					// last_proporcja at the end, so ScaleGUI lays the pages out again.
					uber_float = obiekt_strony.GetComponent<control_aspect>().getWidth();
					Resources.UnloadUnusedAssets();
				}
			}
			if (!ip) {
				yield return 0;
			}
		} else {
			if (ip) {
				yield return 0;
			}
			if (!sprite_stron.ContainsKey(url) && miniatury_stron.ContainsKey(url)) {
				obiekt_strony.GetComponent<Image>().sprite = miniatury_stron[url];
				obiekt_strony.GetComponent<control_aspect>().aspectRatio = 0.6978022f;
				Resources.UnloadUnusedAssets();
			}
			if (sprite_stron.ContainsKey(url) && proporcje_stron.ContainsKey(url)) {
				obiekt_strony.GetComponent<Image>().sprite = sprite_stron[url];
				obiekt_strony.GetComponent<control_aspect>().aspectRatio = proporcje_stron[url];
				Resources.UnloadUnusedAssets();
			} else {
				string[] czytane = whatAreWereading.Split(new string[]{"_"}, StringSplitOptions.None);
				// Online key text: user id, a space, the book name, "_1/" and the file name.
				string klucz = PlayerPrefs.GetString("Login_" + SystemInfo.deviceUniqueIdentifier + "_id", "") + " " + whatAreWereading + "_1/" + url;
				byte[] key = SHA256.Create().ComputeHash(Encoding.ASCII.GetBytes(klucz));
				byte[] iv = new byte[16];
				login = PlayerPrefs.GetString("Login_" + SystemInfo.deviceUniqueIdentifier + "_log", "");
				short_pass = PlayerPrefs.GetString("Login_" + SystemInfo.deviceUniqueIdentifier + "_pass", "");
				if (login.Length > 0 && short_pass.Length > 0) {
					if (Md5Sum(login + "_" + short_pass + "_" + SystemInfo.deviceUniqueIdentifier).Equals(PlayerPrefs.GetString("Login_" + SystemInfo.deviceUniqueIdentifier + "_check", "ZONK"))) {
						WWWForm postData = new WWWForm();
						postData.AddField("action", "downloadPage");
						postData.AddField("version", Version);
						postData.AddField("id", czytane[0]);
						postData.AddField("nr", czytane[1]);
						postData.AddField("q", -1);
						postData.AddField("file", url);
						postData.AddField("login", login);
						postData.AddField("password", short_pass);
						using (WWW www = new WWW("https://reader.evratia.example/download_page.php", postData)) {
							yield return www;
							if (www.error != null) {
								error = "Błąd WWW";
								are_we_offline = true;
								// A failed online page fetch switches to offline mode and leaves
								// the reader through goBack.
								goBack();
							} else {
								byte[] obraz = DecryptString(www.bytes, key, iv);
								Texture2D tekstura = new Texture2D(2, 2, TextureFormat.RGB24, false);
								ImageConversion.LoadImage(tekstura, obraz);
								int szerokosc = tekstura.width;
								int wysokosc = tekstura.height;
								sprite_stron[url] = Sprite.Create(tekstura, new Rect(0, 0, szerokosc, wysokosc), new Vector2(0, 0), 375f, 0, SpriteMeshType.FullRect);
								obiekt_strony.GetComponent<Image>().sprite = sprite_stron[url];
								proporcje_stron[url] = (float)szerokosc / (float)wysokosc;
								obiekt_strony.GetComponent<control_aspect>().aspectRatio = proporcje_stron[url];
								uber_float = obiekt_strony.GetComponent<control_aspect>().getWidth();
								Resources.UnloadUnusedAssets();
							}
						}
					} else {
						error = "Błąd WWW";
						amiloged = false;
					}
				} else {
					error = "Błąd WWW";
					amiloged = false;
				}
			}
			if (!ip) {
				yield return 0;
			}
		}
		if (kierunek > 0) {
			swiperight = true;
		} else if (kierunek < 0) {
			swipeleft = true;
		}
		if (obiekt_strony.Equals(obiekty[10])) {
			last_proporcja = 0;
		}
	}

	/// <summary>
	/// Opens a downloaded book folder for reading; it runs only while Pages is empty, which jump
	/// guarantees. It clears the caches, shows the reader, lists the files sorted by path as Pages,
	/// sets the slider direction from readDirection and shows the last-read page.
	/// </summary>
	private void LoadPages(string a) {
		if (Pages.Count == 0) {
			sprite_stron = new Dictionary<string, Sprite>();
			proporcje_stron = new Dictionary<string, float>();
			obiekty[5].SetActive(false);
			obiekty[7].SetActive(true);
			obiekty[7].GetComponent<animate>().setAnimation(2, 1, 0, obiekty[6]);
			gameObject.GetComponentInChildren<touch_control>().skala2 = 1f;
			przyciski[5].gameObject.SetActive(true);
			Pages = new List<string>();
			string[] sorted = Directory.GetFiles(Application.persistentDataPath + "/bookdata/" + PlayerPrefs.GetString("LID_" + SystemInfo.deviceUniqueIdentifier + "_id", "") + "/" + a);
			sorted = sorted.OrderBy(n => n).ToArray();
			foreach (string file in sorted) {
				Pages.Add(file.Replace('\\', '/'));
			}
			whatAreWereading = a;
			Debug.Log(a);
			// readDirection must already hold this nr, or the lookup throws.
			if (!readDirection[whatAreWereading.Split(new char[]{'_'})[1]]) {
				obiekty[9].GetComponent<Slider>().SetDirection(Slider.Direction.LeftToRight, false);
			} else {
				obiekty[9].GetComponent<Slider>().SetDirection(Slider.Direction.RightToLeft, false);
			}
			// ShowPage runs before the slider range is set. Setting value afterwards fires
			// onValueChanged if the value changes, and the debounce then shows the same page
			// again.
			ShowPage(PlayerPrefs.GetInt("Last_read_page_" + PlayerPrefs.GetString("LID_" + SystemInfo.deviceUniqueIdentifier + "_id", "") + "_" + a, 0));
			obiekty[16].SetActive(true);
			obiekty[17].SetActive(true);
			obiekty[9].GetComponent<Slider>().maxValue = Pages.Count - 1;
			obiekty[9].GetComponent<Slider>().minValue = 0;
			obiekty[9].GetComponent<Slider>().value = PlayerPrefs.GetInt("Last_read_page_" + PlayerPrefs.GetString("LID_" + SystemInfo.deviceUniqueIdentifier + "_id", "") + "_" + a, 0);
			using_html = false;
		}
	}

	/// <summary>
	/// Loads a title's detail list, or the library list for code -1, while no detail list is shown.
	/// Offline it parses the cached /chk/ reply. Online it posts getSmallLibrary, caches the reply
	/// with its hash pair and parses it, and falls back to the cache if the request fails.
	/// </summary>
	private IEnumerator LoadSmallerTitleList(string a) {
		if (DetailBookList.Count == 0 && !book_list_clean) {
			book_list_clean = true;
			login = PlayerPrefs.GetString("Login_" + SystemInfo.deviceUniqueIdentifier + "_log", "");
			short_pass = PlayerPrefs.GetString("Login_" + SystemInfo.deviceUniqueIdentifier + "_pass", "");
			if (login.Length > 0 && short_pass.Length > 0) {
				if (Md5Sum(login + "_" + short_pass + "_" + SystemInfo.deviceUniqueIdentifier).Equals(PlayerPrefs.GetString("Login_" + SystemInfo.deviceUniqueIdentifier + "_check", "ZONK"))) {
					if (are_we_offline) {
						// The offline cache name uses the LID_ user id and the online one the
						// Login_ id; checkForLogin stores the same value under both.
						string chkOffline = Application.persistentDataPath + "/chk/" + Md5Sum(Version + "getSmallLibrary_" + a + "_" + PlayerPrefs.GetString("LID_" + SystemInfo.deviceUniqueIdentifier + "_id", "") + "_" + short_pass) + ".chk";
						if (File.Exists(chkOffline)) {
							error = parse_LoadSmallerTitleList(ReadString(chkOffline), "getSmallLibrary ");
						}
					} else {
						obiekty[13].SetActive(true);
						WWWForm postData = new WWWForm();
						postData.AddField("action", "getSmallLibrary");
						postData.AddField("id", a);
						postData.AddField("version", Version);
						postData.AddField("login", login);
						postData.AddField("password", short_pass);
						postData.AddField("devnfo", SystemInfo.deviceUniqueIdentifier + "\r\n" + SystemInfo.deviceModel + "\r\n" + SystemInfo.deviceType + "\r\n" + SystemInfo.operatingSystem);
						using (WWW www = new WWW("https://reader.evratia.example/api.php", postData)) {
							yield return www;
							obiekty[13].SetActive(false);
							string chk = Application.persistentDataPath + "/chk/" + Md5Sum(Version + "getSmallLibrary_" + a + "_" + PlayerPrefs.GetString("Login_" + SystemInfo.deviceUniqueIdentifier + "_id", "") + "_" + short_pass) + ".chk";
							if (www.error != null) {
								error = "Błąd WWW";
								are_we_offline = true;
								if (File.Exists(chk)) {
									error = parse_LoadSmallerTitleList(ReadString(chk), "getSmallLibrary ");
								}
							} else if (www.text.Length > 0) {
								WriteString(www.text, chk);
								error = parse_LoadSmallerTitleList(www.text, "getSmallLibrary ");
							} else {
								error = "Błąd połączenia.";
							}
						}
					}
				} else {
					error = "Błąd systemu logowania.";
				}
			}
			book_list_clean = false;
		}
	}

	/// <summary>
	/// Starts readOnline for title t, issue a.
	/// </summary>
	public void ro(string t, string a) {
		StartCoroutine(readOnline(t, a));
	}

	/// <summary>
	/// Opens a book for online reading: posts getPages4WEBUI for id and idn with q 1 and passes the
	/// reply to parse_PagesListWEBUI. It does nothing offline.
	/// </summary>
	public IEnumerator readOnline(string id, string idn) {
		login = PlayerPrefs.GetString("Login_" + SystemInfo.deviceUniqueIdentifier + "_log", "");
		short_pass = PlayerPrefs.GetString("Login_" + SystemInfo.deviceUniqueIdentifier + "_pass", "");
		if(login.Length > 0 && short_pass.Length > 0){
		if(Md5Sum(login + "_" + short_pass + "_" + SystemInfo.deviceUniqueIdentifier).Equals(PlayerPrefs.GetString("Login_" + SystemInfo.deviceUniqueIdentifier + "_check", "ZONK"))){
			if(!are_we_offline) {
				obiekty[13].SetActive(true);
			WWWForm postData = new WWWForm();
			postData.AddField("action", "getPages4WEBUI");
			postData.AddField("id", id);
			postData.AddField("nr", idn);
			postData.AddField("q", 1);
			postData.AddField("version",Version);
			postData.AddField("login", login);
			postData.AddField("password", short_pass);
			postData.AddField("devnfo", SystemInfo.deviceUniqueIdentifier + "\r\n" + SystemInfo.deviceModel + "\r\n" + SystemInfo.deviceType + "\r\n" + SystemInfo.operatingSystem);
			using (WWW www = new WWW("https://reader.evratia.example/api.php",postData)) {
				yield return www;
				obiekty[13].SetActive(false);
				if(www.error != null)
					{
						error = "Błąd WWW";
						are_we_offline = true;
					}
					else
						{
						if(www.text.Length > 0)
							{
								error = parse_PagesListWEBUI(www.text, "getPages4WEBUI ", id + "_" + idn);
							}
							else
							{
							error = "Błąd połączenia.";
							}
						}
				www.Dispose();
				}
					}
			}
		else
			{
			error = "Błąd systemu logowania.";
			}
		}
	}

	/// <summary>
	/// Builds the online reader from a getPages4WEBUI reply; here field 1 only has to be non-empty.
	/// On status 1 each [l2] record, split on [l3], gives a file name at index 2 and a base64
	/// thumbnail at index 5, and the last part is skipped. It then switches getImage to online mode
	/// and opens the last-read page. ap becomes 2 before anything is checked.
	/// </summary>
	private string parse_PagesListWEBUI(string w_text, string md, string a) {
		ap = 2;
		string[] naknakpak = w_text.Split(new string[] { "[l1]" }, StringSplitOptions.None);
		if(naknakpak[1].Length > 0){
			if(Md5Sum(md + naknakpak[1]).Equals(naknakpak[0])){
				int tmp_diff = 0;
				int.TryParse(naknakpak[2], out tmp_diff);
				if(tmp_diff == -1) {
					amiloged = false;
					error = "";
					goToDeviceList(naknakpak[3]);
				} else
				if(tmp_diff == 1){
					kwota = naknakpak[5];
					if(naknakpak[3].Length == 0) {
						amiloged = false;
						error = "";
					} else {
						string[] kolorek = naknakpak[3].Split(new string[] { "[l2]" }, StringSplitOptions.None);
						sprite_stron = new Dictionary<string,Sprite>();
						proporcje_stron = new Dictionary<string, float>();
						obiekty[5].SetActive(false);
						obiekty[7].SetActive(true);
						obiekty[7].GetComponent<animate>().setAnimation(2, 1, 0, obiekty[6]);
						gameObject.GetComponentInChildren<touch_control>().skala2 = 1f;
						przyciski[5].gameObject.SetActive(true);
						Pages = new List<string>();
						miniatury_stron = new Dictionary<string,Sprite>();
						whatAreWereading = a;
						// readDirection must already hold this nr, which comes from an earlier
						// detail list.
						if (!readDirection[whatAreWereading.Split(new char[]{'_'})[1]]) {
							obiekty[9].GetComponent<Slider>().SetDirection(Slider.Direction.LeftToRight, false);
						} else {
							obiekty[9].GetComponent<Slider>().SetDirection(Slider.Direction.RightToLeft, false);
						}
						for (int i = 0; i < kolorek.Length - 1; i++)
						{
							string[] okladkiks = kolorek[i].Split(new string[]{"[l3]"}, StringSplitOptions.None);
							String t = okladkiks[2];
							byte[] bajty_miniatury = Convert.FromBase64String(okladkiks[5]);
							Texture2D miniatura = new Texture2D(2, 2, TextureFormat.RGB24, false);
							ImageConversion.LoadImage(miniatura, bajty_miniatury);
							miniatury_stron[t] = Sprite.Create(miniatura, new Rect(0.0f, 0.0f, miniatura.width, miniatura.height), new Vector2(0, 0));
							Pages.Add(t);
						}
					}
					using_html = true;
					ShowPage(PlayerPrefs.GetInt("Last_read_page_" + PlayerPrefs.GetString("LID_" + SystemInfo.deviceUniqueIdentifier + "_id", "") + "_" + a, 0));
					obiekty[16].SetActive(true);
					obiekty[17].SetActive(true);
					obiekty[9].GetComponent<Slider>().maxValue = Pages.Count - 1;
					obiekty[9].GetComponent<Slider>().minValue = 0;
					obiekty[9].GetComponent<Slider>().value = PlayerPrefs.GetInt("Last_read_page_" + PlayerPrefs.GetString("LID_" + SystemInfo.deviceUniqueIdentifier + "_id", "") + "_" + a, 0);

					int tate = timestamp();
					string sxon = Md5Sum("" + tate + " " + SystemInfo.deviceUniqueIdentifier + " ");
					PlayerPrefs.SetInt("lastlogin" + SystemInfo.deviceUniqueIdentifier, tate);
					PlayerPrefs.SetString("securityhash" + SystemInfo.deviceUniqueIdentifier, sxon);
					}
					else
					{
					error = naknakpak[3];
					amiloged = false;
					}
				}
				else
				{
				error = "Błąd zapytania.";
				}
			}
			else
			{
			error = "Błędny czas odpowiedzi.";
			}
		return error;
	}

	/// <summary>
	/// Sends a store receipt s, with the stored payment token, hash and title id, to the server. A
	/// non-empty reply finalizes transaction b, confirms the pending purchase of pdi with the store
	/// and adds the title to payment polling. Offline it only clears amiloged, and the transaction
	/// stays pending.
	/// </summary>
	IEnumerator PowiadomOPlatnosci(string s, string b) {
		login = PlayerPrefs.GetString("Login_" + SystemInfo.deviceUniqueIdentifier + "_log", "");
		short_pass = PlayerPrefs.GetString("Login_" + SystemInfo.deviceUniqueIdentifier + "_pass", "");
		if(login.Length > 0 && short_pass.Length > 0){
		if(Md5Sum(login + "_" + short_pass + "_" + SystemInfo.deviceUniqueIdentifier).Equals(PlayerPrefs.GetString("Login_" + SystemInfo.deviceUniqueIdentifier + "_check", "ZONK"))){
			if(are_we_offline) {
				amiloged = false;
			} else {
				obiekty[13].SetActive(true);
				WWWForm postData = new WWWForm();
				postData.AddField("action", "addPaymentToken");
				postData.AddField("id", s);
				postData.AddField("iapPaymentToken", iapPaymentToken);
				postData.AddField("iapPaymentHash", iapPaymentHash);
				postData.AddField("inAppa_id", inAppa_id);
				postData.AddField("version",Version);
				postData.AddField("login", login);
				postData.AddField("password", short_pass);
				postData.AddField("devnfo", SystemInfo.deviceUniqueIdentifier + "\r\n" + SystemInfo.deviceModel + "\r\n" + SystemInfo.deviceType + "\r\n" + SystemInfo.operatingSystem);
				using (WWW www = new WWW("https://reader.evratia.example/api.php",postData)) {
							yield return www;
							obiekty[13].SetActive(false);
							if(www.error != null)
								{
								error = "Błąd WWW";
								are_we_offline = true;
								amiloged = false;
								}
								else
									{
									if(www.text.Length > 0)
										{
									// Marks the transaction so that the store's next
									// ProcessPurchase call for it returns Complete.
									purchase_finalized[b] = true;
									m_StoreController.ConfirmPendingPurchase(m_StoreController.products.WithID(pdi));
									sprawdz_platnosc.Add(inAppa_id, true);
									lengthofchecks = 5;
									number_of_checks = 0;
										}
										else
										{
										error = "Błąd połączenia.";
										}
									}
							www.Dispose();
							}
					}
				}
				else
				{
				error = "Błąd systemu logowania.";
				}
		}
	}

	/// <summary>
	/// Builds an id list and asks the server for the matching titles. Variant 0 (downloads) lists
	/// the queued folders plus every non-empty folder of the user. Variant 1 (purchases) lists the
	/// InfoDynks purchase queue, which is cleared after a successful reply. MD5 of the list with a
	/// fixed prefix is sent and names the /chk/ cache, so offline the same set of ids shows the
	/// cached reply.
	/// </summary>
	private IEnumerator LoadDownloadTitleList(int wariant) {
		if (DetailBookList.Count == 0 && !book_list_clean) {
			string lista = "";
			if (wariant == 0) {
				string[] kolejka = kolejka_sciagniec.ToArray();
				for (int i = 0; i < kolejka.Length; i++) {
					// Entries are joined as "name;". Example: queue [12_3_1] and a non-empty
					// folder 12_3_1 give "12_3_1;12_3_1;".
					lista += kolejka[i] + ";";
				}
				string sciezka = Application.persistentDataPath + "/bookdata/" + PlayerPrefs.GetString("LID_" + SystemInfo.deviceUniqueIdentifier + "_id", "");
				foreach (string katalog in Directory.GetDirectories(sciezka)) {
					if (Directory.GetFiles(katalog).Length != 0) {
						lista += katalog.Replace("\\", "/").Replace(sciezka + "/", "") + ";";
					}
				}
			} else if (wariant == 1) {
				string[] zakupy = obiekty[28].GetComponent<InfoDynks>().kolejka_zakupow.ToArray();
				for (int i = 0; i < zakupy.Length; i++) {
					lista += zakupy[i] + ";";
				}
			}
			string listaHash = Md5Sum("czungaczanga2" + lista);
			book_list_clean = true;
			login = PlayerPrefs.GetString("Login_" + SystemInfo.deviceUniqueIdentifier + "_log", "");
			short_pass = PlayerPrefs.GetString("Login_" + SystemInfo.deviceUniqueIdentifier + "_pass", "");
			if (login.Length > 0 && short_pass.Length > 0) {
				if (Md5Sum(login + "_" + short_pass + "_" + SystemInfo.deviceUniqueIdentifier).Equals(PlayerPrefs.GetString("Login_" + SystemInfo.deviceUniqueIdentifier + "_check", "ZONK"))) {
					if (are_we_offline) {
						string chkOffline = Application.persistentDataPath + "/chk/" + Md5Sum(Version + "getDownloadTitleList_" + listaHash + "_" + PlayerPrefs.GetString("Login_" + SystemInfo.deviceUniqueIdentifier + "_id", "") + "_" + short_pass) + ".chk";
						if (File.Exists(chkOffline)) {
							error = parse_LoadSmallerTitleList(ReadString(chkOffline), "getDownloadTitleList ");
						}
					} else {
						obiekty[13].SetActive(true);
						WWWForm postData = new WWWForm();
						postData.AddField("action", "getDownloadTitleList");
						postData.AddField("id", lista);
						postData.AddField("idhash", listaHash);
						postData.AddField("version", Version);
						postData.AddField("wariant", wariant);
						postData.AddField("login", login);
						postData.AddField("password", short_pass);
						postData.AddField("devnfo", SystemInfo.deviceUniqueIdentifier + "\r\n" + SystemInfo.deviceModel + "\r\n" + SystemInfo.deviceType + "\r\n" + SystemInfo.operatingSystem);
						using (WWW www = new WWW("https://reader.evratia.example/api.php", postData)) {
							yield return www;
							obiekty[13].SetActive(false);
							string chk = Application.persistentDataPath + "/chk/" + Md5Sum(Version + "getDownloadTitleList_" + listaHash + "_" + PlayerPrefs.GetString("Login_" + SystemInfo.deviceUniqueIdentifier + "_id", "") + "_" + short_pass) + ".chk";
							if (www.error != null) {
								error = "Błąd WWW";
								are_we_offline = true;
								if (File.Exists(chk)) {
									error = parse_LoadSmallerTitleList(ReadString(chk), "getDownloadTitleList ");
								}
							} else if (www.text.Length > 0) {
								WriteString(www.text, chk);
								error = parse_LoadSmallerTitleList(www.text, "getDownloadTitleList ");
								if (wariant == 1) {
									obiekty[28].GetComponent<InfoDynks>().kolejka_zakupow.Clear();
								}
							} else {
								error = "Błąd połączenia.";
							}
						}
					}
				} else {
					error = "Błąd systemu logowania.";
				}
			}
			book_list_clean = false;
		}
	}

	/// <summary>
	/// Fetches a title's getSmallLibrary reply only to refresh its /chk/ cache, under the name
	/// LoadSmallerTitleList reads, without building buttons. It is skipped offline or while a
	/// detail list is shown.
	/// </summary>
	private IEnumerator LoadSmallerTitleListAndJustSave(string a) {
		if (DetailBookList.Count == 0 && !book_list_clean) {
			book_list_clean = true;
			login = PlayerPrefs.GetString("Login_" + SystemInfo.deviceUniqueIdentifier + "_log", "");
			short_pass = PlayerPrefs.GetString("Login_" + SystemInfo.deviceUniqueIdentifier + "_pass", "");
			if (login.Length > 0 && short_pass.Length > 0) {
				if (Md5Sum(login + "_" + short_pass + "_" + SystemInfo.deviceUniqueIdentifier).Equals(PlayerPrefs.GetString("Login_" + SystemInfo.deviceUniqueIdentifier + "_check", "ZONK"))) {
					if (!are_we_offline) {
						obiekty[13].SetActive(true);
						WWWForm postData = new WWWForm();
						postData.AddField("action", "getSmallLibrary");
						postData.AddField("id", a);
						postData.AddField("version", Version);
						postData.AddField("login", login);
						postData.AddField("password", short_pass);
						postData.AddField("devnfo", SystemInfo.deviceUniqueIdentifier + "\r\n" + SystemInfo.deviceModel + "\r\n" + SystemInfo.deviceType + "\r\n" + SystemInfo.operatingSystem);
						using (WWW www = new WWW("https://reader.evratia.example/api.php", postData)) {
							yield return www;
							if (www.error != null) {
								error = "Błąd WWW";
								are_we_offline = true;
							} else if (www.text.Length > 0) {
								WriteString(www.text, Application.persistentDataPath + "/chk/" + Md5Sum(Version + "getSmallLibrary_" + a + "_" + PlayerPrefs.GetString("Login_" + SystemInfo.deviceUniqueIdentifier + "_id", "") + "_" + short_pass) + ".chk");
								error = "Sukces";
							} else {
								error = "Błąd połączenia.";
							}
							obiekty[13].SetActive(false);
						}
					}
				} else {
					error = "Błąd systemu logowania.";
				}
			}
			book_list_clean = false;
		}
	}

	/// <summary>
	/// Builds the detail list from a getSmallLibrary or getDownloadTitleList reply; md is the
	/// action name with a trailing space, used for the signature. An empty payload only clears
	/// waitforupdate. Otherwise it empties obiekty[8] and creates one button per [l3] record,
	/// grouped under headers. It records ownership, read direction and per-quality hashes, and
	/// finally opens the button named in waitforupdate.
	/// </summary>
	private string parse_LoadSmallerTitleList(string w_text, string md) {
		string[] naknakpak = w_text.Split(new string[] { "[l1]" }, StringSplitOptions.None);
		if (int.Parse(naknakpak[2]) == -99) {
			amiloged = false;
			error = "";
			ShowUpdateRequest();
		} else if (float.Parse(naknakpak[1], CultureInfo.InvariantCulture) > 0) {
			if (Md5Sum(md + naknakpak[1]).Equals(naknakpak[0])) {
				int tmp_diff = 0;
				int.TryParse(naknakpak[2], out tmp_diff);
				if (tmp_diff == -1) {
					amiloged = false;
					error = "";
					goToDeviceList(naknakpak[3]);
				} else if (tmp_diff == 1) {
					kwota = naknakpak[5];
					if (naknakpak[3].Length == 0) {
						waitforupdate = "";
					} else {
						obiekty[6].SetActive(true);
						obiekty[7].SetActive(false);
						przyciski[5].gameObject.SetActive(true);
						DetailBookList = new List<GameObject>();
						string[] kolorek = naknakpak[3].Split(new string[] { "[l2]" }, StringSplitOptions.None);
						foreach (Transform dziecko in obiekty[8].transform) {
							Destroy(dziecko.gameObject);
						}
						GameObject naglowek = Instantiate(obiekty[37]);
						naglowek.transform.SetParent(obiekty[8].transform);
						naglowek.GetComponent<RectTransform>().localScale = new Vector3(1, 1, 1);
						GameObject grupa = Instantiate(obiekty[36]);
						grupa.transform.SetParent(obiekty[8].transform);
						grupa.GetComponent<RectTransform>().localScale = new Vector3(1, 1, 1);
						string ostatniaGrupa = "-123";
						for (int i = 0; i < kolorek.Length - 1; i++) {
							string[] okladkiks = kolorek[i].Split(new string[]{"[l3]"}, StringSplitOptions.None);
							string t = okladkiks[1];
							string t5 = okladkiks[0];
							string nazwaGrupy = t5;
							// The group name is the title up to " #". Example: "Saga #1", "Saga
							// #2", "Other" produce the headers SAGA and OTHER.
							if (t5.Contains(" #")) {
								nazwaGrupy = t5.Split(new string[]{" #"}, StringSplitOptions.None)[0];
							}
							// The first record uses the header and group created before the loop;
							// each later change of group name creates a new pair.
							if (!ostatniaGrupa.Equals(nazwaGrupy)) {
								if (i > 0) {
									naglowek = Instantiate(obiekty[37]);
									naglowek.transform.SetParent(obiekty[8].transform);
									naglowek.GetComponent<RectTransform>().localScale = new Vector3(1, 1, 1);
									grupa = Instantiate(obiekty[36]);
									grupa.transform.SetParent(obiekty[8].transform);
									grupa.GetComponent<RectTransform>().localScale = new Vector3(1, 1, 1);
								}
								naglowek.GetComponentInChildren<Text>().text = nazwaGrupy.ToUpper();
							}
							ostatniaGrupa = nazwaGrupy;
							string t2 = okladkiks[2];
							if (!doIneedAnUpdate.ContainsKey(t2)) {
								doIneedAnUpdate.Add(t2, false);
							}
							int posiadane = 0;
							int.TryParse(okladkiks[3], out posiadane);
							GameObject nowyPrzycisk = Instantiate(obiekty[3]);
							nowyPrzycisk.transform.SetParent(grupa.transform);
							przycisk p = nowyPrzycisk.GetComponent<przycisk>();
							p.setMainScroll();
							// Record fields: 0 title, 1 and 2 button text and key, 3 owned flag, 7
							// nr, 8 id, and 6, 10 and 11 the quality 0, 1 and 2 hashes stored in
							// prefs below.
							p.link_s = okladkiks[8] + "_" + okladkiks[7] + "_";
							p.Aktywuj(t, t5, t2, 2, okladkiks[5]);
							string sciezkaKsiazki = Application.persistentDataPath + "/bookdata/" + PlayerPrefs.GetString("LID_" + SystemInfo.deviceUniqueIdentifier + "_id", "") + "/" + okladkiks[8] + "_" + okladkiks[7];
							// Quality 0 is always marked owned. Qualities 1 and 2 take the owned
							// flag, which is 0 if field 3 is not a number.
							ksiazki_ownership[sciezkaKsiazki + "_0"] = 1;
							ksiazki_ownership[sciezkaKsiazki + "_1"] = posiadane;
							ksiazki_ownership[sciezkaKsiazki + "_2"] = posiadane;
							p.setBookOwn(posiadane, okladkiks[4], okladkiks[5], okladkiks[6], okladkiks[7], okladkiks[8], okladkiks[10], okladkiks[11], obiekty[12]);
							if (!readDirection.ContainsKey(okladkiks[7])) {
								// Field 15 is optional: "0" or missing means right to left (true),
								// anything else left to right. Existing entries are kept.
								if (okladkiks.Length > 15) {
									readDirection.Add(okladkiks[7], okladkiks[15].Equals("0"));
								} else {
									readDirection.Add(okladkiks[7], true);
								}
							}
							PlayerPrefs.SetString(PlayerPrefs.GetString("Login_" + SystemInfo.deviceUniqueIdentifier + "_id", "") + "bookHash_" + okladkiks[8] + "_" + okladkiks[7] + "_2_" + SystemInfo.deviceUniqueIdentifier, okladkiks[11]);
							PlayerPrefs.SetString(PlayerPrefs.GetString("Login_" + SystemInfo.deviceUniqueIdentifier + "_id", "") + "bookHash_" + okladkiks[8] + "_" + okladkiks[7] + "_1_" + SystemInfo.deviceUniqueIdentifier, okladkiks[10]);
							PlayerPrefs.SetString(PlayerPrefs.GetString("Login_" + SystemInfo.deviceUniqueIdentifier + "_id", "") + "bookHash_" + okladkiks[8] + "_" + okladkiks[7] + "_0_" + SystemInfo.deviceUniqueIdentifier, okladkiks[6]);
							DetailBookList.Add(nowyPrzycisk);
						}
						obiekty[6].SetActive(true);
						obiekty[6].GetComponent<animate>().setAnimation(-2, 1, 0, obiekty[5], 80);
						// The button whose link_do_wejscia equals the deep-linked key is opened,
						// and the key is cleared whether or not a match was found.
						if (waitforupdate.Length > 0) {
							GameObject[] lista = DetailBookList.ToArray();
							for (int j = 0; j < lista.Length; j++) {
								if (waitforupdate == lista[j].GetComponent<przycisk>().link_do_wejscia) {
									lista[j].GetComponent<przycisk>().Jump(false);
									break;
								}
							}
							waitforupdate = "";
						}
					}
					int tate = timestamp();
					string sxon = Md5Sum("" + tate + " " + SystemInfo.deviceUniqueIdentifier + " ");
					PlayerPrefs.SetInt("lastlogin" + SystemInfo.deviceUniqueIdentifier, tate);
					PlayerPrefs.SetString("securityhash" + SystemInfo.deviceUniqueIdentifier, sxon);
				} else {
					error = naknakpak[3];
					amiloged = false;
				}
			} else {
				error = "Błąd zapytania.";
			}
		} else {
			error = "Błędny czas odpowiedzi.";
		}
		return error;
	}

	/// <summary>
	/// Asks the server which titles in sprawdz_platnosc are now paid, sent as "id;id;". A signed
	/// status-1 reply with a matching second hash in field 4 lists the paid ids, split on [l2].
	/// Each goes to the InfoDynks purchase queue, leaves polling and marks its button owned, and
	/// the success dialog replaces the book panel. An empty list stretches the interval ×1.1 up to
	/// 30 s: 5, 5.5, 6.05 and so on, reaching 30 after 19 empty polls.
	/// </summary>
	private IEnumerator checkForPaymentUpdate() {
		login = PlayerPrefs.GetString("Login_" + SystemInfo.deviceUniqueIdentifier + "_log", "");
		short_pass = PlayerPrefs.GetString("Login_" + SystemInfo.deviceUniqueIdentifier + "_pass", "");
		uid = SystemInfo.deviceUniqueIdentifier;
		if(login.Length > 0 && short_pass.Length > 0){
		if(Md5Sum(login + "_" + short_pass + "_" + SystemInfo.deviceUniqueIdentifier).Equals(PlayerPrefs.GetString("Login_" + SystemInfo.deviceUniqueIdentifier + "_check", "ZONK"))){
			{
				WWWForm postData = new WWWForm();
				postData.AddField("action", "checkForPaymentUpdate");
				string mixer = "";
				string[] jlist = sprawdz_platnosc.Keys.ToArray();
				for(int i = 0; i < jlist.Length; i++) {
					mixer += jlist[i] + ";";
				}
				postData.AddField("version",Version);
				postData.AddField("numery_do_sprawdzenia", mixer);
				postData.AddField("login", login);
				postData.AddField("password", short_pass);
				postData.AddField("devnfo", SystemInfo.deviceUniqueIdentifier + "\r\n" + SystemInfo.deviceModel + "\r\n" + SystemInfo.deviceType + "\r\n" + SystemInfo.operatingSystem);
				using (WWW www = new WWW("https://reader.evratia.example/api.php",postData)) {
					yield return www;
						if(www.error != null)
							{
							error = "Błąd WWW";
							are_we_offline = true;
							amiloged = false;
							}
							else
								{
								are_we_offline = false;
								if(www.text.Length > 0)
									{
										string[] naknakpak1 = www.text.Split(new string[] { "[l1]" }, StringSplitOptions.None);
										if(int.Parse(naknakpak1[2]) == -99) {
											amiloged = false;
											error = "";
											ShowUpdateRequest();
										} else
										if(float.Parse(naknakpak1[1],CultureInfo.InvariantCulture) > 0){
											if(Md5Sum("checkForPaymentUpdate " + naknakpak1[1]).Equals(naknakpak1[0])){
												kwota = naknakpak1[5];
												int tmp_diff = 0;
												int.TryParse(naknakpak1[2], out tmp_diff);
												if(tmp_diff == -1) {
													amiloged = false;
													error = "";
													goToDeviceList(naknakpak1[3]);
												} else
												if(tmp_diff == 1){
												if(Md5Sum("checkForPaymentUpdate " + naknakpak1[1] + " " + tmp_diff).Equals(naknakpak1[4])) {
													if(naknakpak1[3].Length > 0) {
														bool cv = false;
														string[] spl = naknakpak1[3].Split (new string[]{"[l2]"}, StringSplitOptions.None);
														for(int xs = 0; xs < spl.Length; xs++) {
															obiekty[28].GetComponent<InfoDynks>().kolejka_zakupow.Enqueue(spl[xs]);
															sprawdz_platnosc.Remove(spl[xs]);
															cv = true;
															GameObject[] jsn = DetailBookList.ToArray();
															for(int i = 0; i < jsn.Length; i++)
															{
																if(spl[xs] == jsn[i].GetComponent<przycisk>().link_do_wejscia) {
																	jsn[i].GetComponent<przycisk>().posiadane = true;
																}
															}
														}
														if(cv) {
															obiekty[12].SetActive(false);
															obiekty[28].SetActive(true);
															touchobstructed = true;
															obiekty[28].GetComponent<InfoDynks>().showUdalosie();
															lengthofchecks = 5;
														} else {
															number_of_checks++;
															lengthofchecks *= 1.1f;
															if(lengthofchecks > 30) {
																lengthofchecks = 30;
															}
														}
													} else {
														number_of_checks++;
														lengthofchecks *= 1.1f;
														if(lengthofchecks > 30) {
															lengthofchecks = 30;
														}
													}
												} else {
													error = "Błąd weryfikacji.";
													amiloged = false;
												}
													}
													else
													{
													error = naknakpak1[3];
													amiloged = false;
													}
												}
												else
												{
												error = "Błąd zapytania.";
												amiloged = false;
												}
											}
											else
											{
											error = "Błędny czas odpowiedzi.";
											amiloged = false;
											}
									}
									else
									{
									error = "Błąd połączenia.";
									amiloged = false;
									}
								}
					www.Dispose();
					}
				}
			}
				else
				{
				error = "Błąd systemu logowania.";
				amiloged = false;
				}
		}
	}

	/// <summary>
	/// ScaleGUI runs every rendered frame, so the layout follows rotation, resizing and the
	/// on-screen keyboard.
	/// </summary>
	private void Update() {
		ScaleGUI();
	}

	private void FixedUpdate() {
		// After a page is shown, the app holds 30 fps for lastscreenhit fixed steps (200). At 1
		// the target decays ×0.98 per step to a floor of 5; from 30 it falls below 5 after 89
		// steps. At 0 it stays at 5. Outside the reader it is always 30.
		if (reduceFrames) {
			if (lastscreenhit == 1) {
			cel = 0.98f * cel;
			if (cel < 5) {
				cel = 5;
				lastscreenhit = 0;
			}
			Application.targetFrameRate = Mathf.RoundToInt(cel);
		    } else if(lastscreenhit > 1){
				lastscreenhit--;
				Application.targetFrameRate = 30;
				cel = 30;
			} else {
				Application.targetFrameRate = 5;
				cel = 30;
			}
		} else {
			cel = 30;
			Application.targetFrameRate = 30;
		}
		if (superczas >= 0) {
			superczas -= Time.fixedDeltaTime;
		}
		// superczas triggers the page change once when it drops to zero; -100 keeps it below the
		// -20 bound afterwards.
		if (superczas <= 0 && superczas > -20) {
			zmienStrone2();
			superczas = -100;
		}
		// Offline, covers whose getSmallLibrary reply is not cached are blurred and the rest
		// unblurred, including the two banners.
		if(are_we_offline && havewedonethis < 1) {
			GameObject[] bl = BookList.ToArray();
			for(int i = 0; i < bl.Length; i++) {
				if(!File.Exists(Application.persistentDataPath + "/chk/" + Md5Sum(Version + "getSmallLibrary_" + bl[i].GetComponent<przycisk>().link_do_wejscia + "_" + PlayerPrefs.GetString("Login_" + SystemInfo.deviceUniqueIdentifier + "_id", "") + "_" + short_pass) + ".chk")) {
					bl[i].GetComponent<przycisk>().blurImage();
				} else {
					bl[i].GetComponent<przycisk>().UnblurImage();
				}
				havewedonethis = 1;
			}
			if(!File.Exists(Application.persistentDataPath + "/chk/" + Md5Sum(Version + "getSmallLibrary_" + przyciski[11].GetComponent<przycisk>().link_do_wejscia + "_" + PlayerPrefs.GetString("Login_" + SystemInfo.deviceUniqueIdentifier + "_id", "") + "_" + short_pass) + ".chk")) {
				przyciski[11].GetComponent<przycisk>().blurImage();
			} else {
				przyciski[11].GetComponent<przycisk>().UnblurImage();
			}
			if(!File.Exists(Application.persistentDataPath + "/chk/" + Md5Sum(Version + "getSmallLibrary_" + przyciski[12].GetComponent<przycisk>().link_do_wejscia + "_" + PlayerPrefs.GetString("Login_" + SystemInfo.deviceUniqueIdentifier + "_id", "") + "_" + short_pass) + ".chk")) {
				przyciski[12].GetComponent<przycisk>().blurImage();
			} else {
				przyciski[12].GetComponent<przycisk>().UnblurImage();
			}
		}
		if(!are_we_offline && havewedonethis > -1) {
			foreach (GameObject go in BookList.ToArray())
			{
				go.GetComponent<przycisk>().UnblurImage();
				havewedonethis = -1;
			}
			przyciski[11].GetComponent<przycisk>().UnblurImage();
			przyciski[12].GetComponent<przycisk>().UnblurImage();
		}
		// Escape closes the topmost layer: the profile, then the book panel, then one navigation
		// level; otherwise it asks whether to quit.
		if (Input.GetKeyDown(KeyCode.Escape) == true && wycisniete == true) {
			wycisniete = false;
			if (obiekty[29].activeSelf) {
				obiekty[29].GetComponent<profil_controls>().close_me();
			} else if (obiekty[12].activeSelf) {
				obiekty[12].GetComponent<BookPanel>().close_me();
			} else if (przyciski[5].gameObject.activeSelf) {
				goBack();
			} else {
				obiekty[28].SetActive(true);
				obiekty[28].GetComponent<InfoDynks>().ZAplikacja();
			}
		}
		if (Input.GetKeyUp(KeyCode.Escape) == true) {
			wycisniete = true;
		}
		czas_kontrolny = czas_kontrolny + Time.fixedDeltaTime;
		// Polls payments every lengthofchecks seconds while online and while ids are pending.
		if (czas_kontrolny > lengthofchecks) {
			czas_kontrolny = 0;
			if (!are_we_offline && sprawdz_platnosc.Count > 0) {
				StartCoroutine(checkForPaymentUpdate());
			}
		}
		// After 45 empty polls, all pending payment checks are dropped and the interval returns to
		// 5 s.
		if (number_of_checks > 44) {
			number_of_checks = 0;
			lengthofchecks = 5;
			sprawdz_platnosc.Clear();

		}
		if (are_we_offline) {
			przyciski[10].gameObject.SetActive(true);
		} else {
			if (przyciski[10].gameObject.activeSelf) {
				przyciski[10].gameObject.SetActive(false);
			}
		}
		// Cover images load one at a time while NoCurrentDownload is true.
		if (!are_we_offline && NoCurrentDownload && kolejka_downloadu_miniatur.Count > 0) {
			NoCurrentDownload = false;
			StartCoroutine(kolejka_downloadu_miniatur.Dequeue().getImage());
		}
		// Page downloads wait while a buy request runs; download_clean keeps to one downloadNext
		// at a time.
		if (!wait_for_finish_buyBook) {
			if (kolejka_sciagniec.Count > 0 && download_clean) {
			    download_clean = false;
				StartCoroutine(downloadNext());
			}
		}
		
		// The login box is shown whenever the user is not logged in and hidden otherwise, whatever
		// code changed amiloged.
		if (!amiloged) {
			if (!obiekty[0].activeSelf) {
				obiekty[0].SetActive(true);
			}
		} else {
			if (obiekty[0].activeSelf) {
				obiekty[0].SetActive(false);
			}
		}
	}

	/// <summary>
	/// Applies the keyboard inset and the user scale. When the reading area's ratio (×10000,
	/// rounded) or the page width has changed, it lays out the reader slots as ShowPage does, from
	/// the saved last-read page, and resizes the two banners.
	/// </summary>
	private void ScaleGUI() {
		if (GetKeyboardVisible()) {
			obiekty32rectransform.offsetMin = new Vector2(obiekty32rectransform.offsetMin.x, GetKeyboardHeightRatio());
		} else {
			obiekty32rectransform.offsetMin = new Vector2(obiekty32rectransform.offsetMin.x, 0);
		}

		// w and h are measured with the previous scale factor, before kk is applied, so they stay
		// in pixels across scale changes.
		float w = obiekty32rectransform.rect.width * cs.scaleFactor;
		float h = obiekty32rectransform.rect.height * cs.scaleFactor;
			cs.scaleFactor = kk;
		if ((last_proporcja != Mathf.Round(10000*w/h)) || Mathf.Round(10000 * uber_float) != last_uf) {
			if (obiekty[10].activeSelf) {
				uber_float = obiekty[10].GetComponent<control_aspect>().getWidth();
			} else {
				uber_float = obiekty[44].GetComponent<control_aspect>().getWidth();
			}
			RectTransform rtm1;
			if((w/h > 1.3956044f) || ((w > h) && twoflag)) {
				int ostatnia_strona = PlayerPrefs.GetInt("Last_read_page_" + PlayerPrefs.GetString("LID_" + SystemInfo.deviceUniqueIdentifier + "_id", "") + "_" + whatAreWereading, 0);
				// In spread mode an even interior saved page moves the slider up by one; the
				// debounce then shows the spread that starts at that odd index.
				if((ostatnia_strona >= 2) && (ostatnia_strona <= (Pages.ToArray().Length - 3)) && (ostatnia_strona % 2 == 0)) {
					obiekty[9].gameObject.GetComponent<Slider>().value++;
				} else {
					if((ostatnia_strona < 2) || (ostatnia_strona > (Pages.ToArray().Length - 3))) {
						obiekty[39].SetActive(false);
						obiekty[10].GetComponent<RectTransform>().anchoredPosition = new Vector2(0, obiekty[10].GetComponent<RectTransform>().anchoredPosition.y);
						obiekty[10].SetActive(true);

						obiekty[39].SetActive(false);
						obiekty[44].SetActive(false);
					} else {
						if(ostatnia_strona % 2 == 0) {
							obiekty[9].gameObject.GetComponent<Slider>().value++;
						}
						obiekty[10].GetComponent<RectTransform>().anchoredPosition = new Vector2(-(uber_float/2), obiekty[39].GetComponent<RectTransform>().anchoredPosition.y);
						obiekty[39].GetComponent<RectTransform>().anchoredPosition = new Vector2((uber_float/2), obiekty[39].GetComponent<RectTransform>().anchoredPosition.y);
						obiekty[44].GetComponent<RectTransform>().anchoredPosition = new Vector2(-(uber_float/2), obiekty[10].GetComponent<RectTransform>().anchoredPosition.y);

						obiekty[44].SetActive(true);
						obiekty[39].SetActive(true);
						obiekty[10].SetActive(false);
					}

					if((ostatnia_strona < 1) || (ostatnia_strona > (obiekty[9].gameObject.GetComponent<Slider>().maxValue - 2))) {
						obiekty[16].GetComponent<RectTransform>().anchoredPosition = new Vector2(0, obiekty[10].GetComponent<RectTransform>().anchoredPosition.y);
						obiekty[16].SetActive(true);

						obiekty[40].SetActive(false);
						obiekty[42].SetActive(false);
					} else {
						obiekty[40].GetComponent<RectTransform>().anchoredPosition = new Vector2((uber_float/2), obiekty[39].GetComponent<RectTransform>().anchoredPosition.y);
						obiekty[42].GetComponent<RectTransform>().anchoredPosition = new Vector2(-(uber_float/2), obiekty[10].GetComponent<RectTransform>().anchoredPosition.y);
						obiekty[40].SetActive(true);
						obiekty[42].SetActive(true);
						obiekty[16].SetActive(false);
					}


					if(ostatnia_strona == 3) {
						obiekty[41].GetComponent<RectTransform>().anchoredPosition = new Vector2(0, obiekty[39].GetComponent<RectTransform>().anchoredPosition.y);
						obiekty[41].SetActive(true);

						obiekty[17].SetActive(false);
						obiekty[43].SetActive(false);
					} else if((ostatnia_strona < 4) || (ostatnia_strona > (obiekty[9].gameObject.GetComponent<Slider>().maxValue - 1))) {
						obiekty[17].GetComponent<RectTransform>().anchoredPosition = new Vector2(0, obiekty[10].GetComponent<RectTransform>().anchoredPosition.y);
						obiekty[17].SetActive(true);

						obiekty[41].SetActive(false);
						obiekty[43].SetActive(false);
					} else {
						obiekty[41].GetComponent<RectTransform>().anchoredPosition = new Vector2(-(uber_float/2), obiekty[39].GetComponent<RectTransform>().anchoredPosition.y);
						obiekty[43].GetComponent<RectTransform>().anchoredPosition = new Vector2((uber_float/2), obiekty[10].GetComponent<RectTransform>().anchoredPosition.y);
						obiekty[41].SetActive(true);
						obiekty[43].SetActive(true);
						obiekty[17].SetActive(false);
					}
				}
			} else {
				obiekty[39].SetActive(false);
				obiekty[40].SetActive(false);
				obiekty[41].SetActive(false);
				obiekty[42].SetActive(false);
				obiekty[43].SetActive(false);
				obiekty[44].SetActive(false);
				obiekty[10].SetActive(true);
				obiekty[16].SetActive(true);
				obiekty[17].SetActive(true);
	            obiekty[16].GetComponent<RectTransform>().anchoredPosition = new Vector2(0, obiekty[10].GetComponent<RectTransform>().anchoredPosition.y);
				obiekty[17].GetComponent<RectTransform>().anchoredPosition = new Vector2(0, obiekty[10].GetComponent<RectTransform>().anchoredPosition.y);
				obiekty[10].GetComponent<RectTransform>().anchoredPosition = new Vector2(0, obiekty[10].GetComponent<RectTransform>().anchoredPosition.y);
			}

			// Banners keep a 960:300 shape: one full-width banner in portrait with the second one
			// hidden, or two half-width banners side by side in landscape. The list below is
			// pushed down by the banner height. Example: w = 1080 px with kk = 2 in portrait gives
			// 540 × 168.75 units.
			rtm1 = przyciski[11].gameObject.GetComponent<RectTransform>();
			if(w < h) {
					rtm1.sizeDelta = new Vector2(w / kk, w * 300f / 960f / kk);
					rtm1.anchoredPosition = new Vector2(0,0);
					obiekty[18].gameObject.GetComponent<RectTransform>().offsetMax = new Vector2(0, -(w * 300f / 960f) / kk);
			} else {
					rtm1.sizeDelta = new Vector2(w * 0.5f / kk, w * 0.5f * 300f / 960f / kk);
					rtm1.anchoredPosition = new Vector2(0,0);
					obiekty[18].gameObject.GetComponent<RectTransform>().offsetMax = new Vector2(0, -(w * 0.5f * 300f / 960f) / kk);
			}
			rtm1 = przyciski[12].gameObject.GetComponent<RectTransform>();
			if(w < h) {
				rtm1.sizeDelta = new Vector2(w / kk, w * 300f / 960f / kk);
				rtm1.anchoredPosition = new Vector2(w / kk, 0);
				obiekty[18].gameObject.GetComponent<RectTransform>().offsetMax = new Vector2(0, -(w  * 300f / 960f) / kk);
				przyciski[12].gameObject.SetActive(false);
			} else {
				rtm1.sizeDelta = new Vector2(w * 0.5f / kk, w * 0.5f * 300f / 960f / kk);
				rtm1.anchoredPosition = new Vector2(w * 0.5f / kk, 0);
				obiekty[18].gameObject.GetComponent<RectTransform>().offsetMax = new Vector2(0, -(w  * 0.5f * 300f / 960f) / kk);
				przyciski[12].gameObject.SetActive(true);
			}
		}
		// These values are compared on the next frame to detect a change.
		last_uf = Mathf.Round(10000*uber_float);
		oldkk = kk;
		last_proporcja = Mathf.Round(10000 * w / h);
	}

	/// <summary>
	/// MD5 of the UTF-8 bytes as 32 lowercase hex characters, each byte padded to two digits. Used
	/// for reply signatures, credential checks, cache names and file fingerprints.
	/// </summary>
	public string Md5Sum(string strToEncrypt) {
		System.Text.UTF8Encoding ue = new System.Text.UTF8Encoding();
		byte[] bytes = ue.GetBytes(strToEncrypt);

		System.Security.Cryptography.MD5CryptoServiceProvider md5 =
			new System.Security.Cryptography.MD5CryptoServiceProvider();
		byte[] hashBytes = md5.ComputeHash(bytes);
		md5.Dispose();

		string hashString = "";

		for (int i = 0; i < hashBytes.Length; i++)
		{
			hashString += System.Convert.ToString(hashBytes[i], 16).PadLeft(2, '0');
		}

		return hashString.PadLeft(32, '0');
	}

	/// <summary>
	/// Current Unix time in whole seconds (UTC), as an int.
	/// </summary>
	public static int timestamp() {
		DateTime epochStart = new System.DateTime(1970, 1, 1, 0, 0, 0, System.DateTimeKind.Utc);
		return (int)(System.DateTime.UtcNow - epochStart).TotalSeconds;
	}

	/// <summary>
	/// Applies a checkLibrary verdict. Each [l2] record is "relativePath[l3]status". Status 0
	/// deletes that file and the digest pair named from its first path segment, and a non-numeric
	/// status parses as 0. Status -1 deletes the whole folder recursively; other values keep it.
	/// The last [l2] part is skipped.
	/// </summary>
	private void Validate(string abc) {
		String[] w_id = abc.Split(new string[]{"[l2]"}, StringSplitOptions.None);
		for(int i = 0; i < w_id.Length - 1; i++){
			string[] abcdef = w_id[i].Split(new string[]{"[l3]"}, StringSplitOptions.None);
			int xdx = 0;
			int.TryParse(abcdef[1], out xdx);
			if (xdx == 0) {
				String[] hash_nazwa = abcdef[0].Split(new char[]{'/'});
				string ss1 = Md5Sum(Version + hash_nazwa[0]);
				if (File.Exists(Application.persistentDataPath + "/" + ss1 + ".d1")) {
					File.Delete(Application.persistentDataPath + "/" + ss1 + ".d1");
				}
				if (File.Exists(Application.persistentDataPath + "/" + ss1 + ".d2")) {
					File.Delete(Application.persistentDataPath + "/" + ss1 + ".d2");
				}
				File.Delete(Application.persistentDataPath + "/bookdata/" + PlayerPrefs.GetString("LID_" + SystemInfo.deviceUniqueIdentifier + "_id", "") + "/" + abcdef[0]);
			} else if (xdx == -1) {
				string ss1 = Md5Sum(Version + abcdef[0]);
				if (File.Exists(Application.persistentDataPath + "/" + ss1 + ".d1")) {
					File.Delete(Application.persistentDataPath + "/" + ss1 + ".d1");
				}
				if (File.Exists(Application.persistentDataPath + "/" + ss1 + ".d2")) {
					File.Delete(Application.persistentDataPath + "/" + ss1 + ".d2");
				}
				Directory.Delete(Application.persistentDataPath + "/bookdata/" + PlayerPrefs.GetString("LID_" + SystemInfo.deviceUniqueIdentifier + "_id", "") + "/" + abcdef[0], true);
			}
		}
	}

	/// <summary>
	/// Rebuilds the main library from a getLibrary payload. A banner0 record sets up banner button
	/// 11 when it is the first record and button 12 when it is the second; banner0 records
	/// elsewhere are ignored. Every other record becomes a button under obiekty[4]. The last [l2]
	/// part is skipped.
	/// </summary>
	private void parseBookList(string abc) {
		obiekty[5].SetActive(true);
		obiekty[6].SetActive(false);
		obiekty[7].SetActive(false);
		przyciski[5].gameObject.SetActive(false);
		BookList = new List<GameObject>();
		String[] kolorek = abc.Split(new string[]{"[l2]"}, StringSplitOptions.None);
		for (int i = 0; i < kolorek.Length - 1; i++){
			string[] okladkiks = kolorek[i].Split(new string[]{"[l3]"}, StringSplitOptions.None);
			if(okladkiks[0].Equals("banner0")) {
				if (i == 0) {
					przycisk baner = przyciski[11].GetComponent<przycisk>();
					baner.setLink_okladki(okladkiks[1]);
					StartCoroutine(baner.getImage());
					baner.panel = 1;
					baner.link_do_wejscia = okladkiks[2];
					float w = obiekty32rectransform.rect.width * cs.scaleFactor;
					float h = obiekty32rectransform.rect.height * cs.scaleFactor;
					RectTransform rtm1 = przyciski[11].gameObject.GetComponent<RectTransform>();
					// Banner sizing uses the same 960:300 rule as ScaleGUI, divided by the current
					// scale factor so the size is in canvas units.
					if(w < h) {
						rtm1.sizeDelta = new Vector2(w / cs.scaleFactor, w * 300f / 960f / cs.scaleFactor);
						rtm1.anchoredPosition = new Vector2(0,0);
						obiekty[18].gameObject.GetComponent<RectTransform>().offsetMax = new Vector2(0, -(w * 300f / 960f) / cs.scaleFactor);
						przyciski[11].gameObject.SetActive(true);
					} else {
						rtm1.sizeDelta = new Vector2(w * 0.5f / cs.scaleFactor, w * 0.5f * 300f / 960f / cs.scaleFactor);
						rtm1.anchoredPosition = new Vector2(0,0);
						obiekty[18].gameObject.GetComponent<RectTransform>().offsetMax = new Vector2(0, -(w * 0.5f * 300f / 960f) / cs.scaleFactor);
						przyciski[11].gameObject.SetActive(true);
					}
				} else if(i == 1) {
					przycisk baner = przyciski[12].GetComponent<przycisk>();
					baner.setLink_okladki(okladkiks[1]);
					StartCoroutine(baner.getImage());
					baner.panel = 1;
					baner.link_do_wejscia = okladkiks[2];
					float w = obiekty32rectransform.rect.width * cs.scaleFactor;
					float h = obiekty32rectransform.rect.height * cs.scaleFactor;
					RectTransform rtm1 = przyciski[12].gameObject.GetComponent<RectTransform>();
					if(w < h) {
						rtm1.sizeDelta = new Vector2(w / cs.scaleFactor, w * 300f / 960f / cs.scaleFactor);
						rtm1.anchoredPosition = new Vector2(w / cs.scaleFactor,0);
						obiekty[18].gameObject.GetComponent<RectTransform>().offsetMax = new Vector2(0, -(w * 300f / 960f) / cs.scaleFactor);
						przyciski[12].gameObject.SetActive(false);
					} else {
						rtm1.sizeDelta = new Vector2(w * 0.5f / cs.scaleFactor, w * 0.5f * 300f / 960f / cs.scaleFactor);
						rtm1.anchoredPosition = new Vector2(w * 0.5f / cs.scaleFactor,0);
						obiekty[18].gameObject.GetComponent<RectTransform>().offsetMax = new Vector2(0, -(w * 0.5f * 300f / 960f) / cs.scaleFactor);
						przyciski[12].gameObject.SetActive(true);
					}
				}
			} else {
				String t = okladkiks[1];
				String t5 = okladkiks[0];
				String t2 = okladkiks[2];
				GameObject nowyPrzycisk = Instantiate(obiekty[3]);
				nowyPrzycisk.transform.SetParent(obiekty[4].transform);
				nowyPrzycisk.GetComponent<przycisk>().Aktywuj(t, t5, t2, 1, "");
				nowyPrzycisk.GetComponent<przycisk>().setMainScroll();
				BookList.Add(nowyPrzycisk);
			}
		}
	}

	/// <summary>
	/// True when path and path+"2" both exist and the second holds MD5(Version + contents +
	/// Version), the pair that WriteString creates.
	/// </summary>
	private bool CheckHash(string path) {
		if (File.Exists(path) && File.Exists(path + "2")) {
			if (Md5Sum(Version + ReadString(path) + Version).Equals(ReadString(path + "2"))) {
				return true;
			}
			return false;
		}
		return false;
	}

	/// <summary>
	/// Reads the whole file as text, detecting a byte-order mark and otherwise using UTF-8.
	/// </summary>
	private string ReadString(string path) {
		StreamReader reader = new StreamReader(path); 
		string s = reader.ReadToEnd();
		reader.Close();
		return s;
	}

	/// <summary>
	/// Writes s to path and its integrity hash to path + "2". CheckHash, addDownload and
	/// checkForLogin verify this pair. A disk error quits through handleErrors.
	/// </summary>
	private void WriteString(string s, string path) {
		try {
			StreamWriter writer = new StreamWriter(path, false);
			writer.Write(s);
			writer.Close();
			StreamWriter writer2 = new StreamWriter(path + "2", false);
			writer2.Write(Md5Sum(Version + s + Version));
			writer2.Close();
		} catch (IOException) {
			handleErrors("Brak miejsca na dysku", true);
		}
	}
}
