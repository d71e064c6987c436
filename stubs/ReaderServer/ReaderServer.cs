// Replacement for the reader's web server (api.php, download_page.php and the cover images): not the real server.
// It answers what the client code reads (shared/protocol.md), computed from the data folder shipped beside it: every
// check word, hash and encrypted page is made here for real. Billing and sign-in are stand-ins: in a run nothing is
// ever paid (balance 0.00, no order paid); only a test's own in-process call (Pay, SetBalance) pays.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Threading;
using System.Web;

public class ReaderServer
{
    class Account { public string login, password, id, name, balance; public List<string> devices; public HashSet<string> owned = new HashSet<string>(); }
    class Banner { public string cover, title; }
    class Title { public string code, name, cover; }
    class Issue { public string nr, title, name, description, price; public bool rtl; public int demo; }
    class Catalog { public List<Account> accounts; public List<Banner> banners; public List<Title> titles; public List<Issue> issues; }
    class Order { public string token, login, nr; public bool paid; }

    const string Host = "https://reader.evratia.example/";
    public string Version = "Reader App Evratia 1.0";
    public int DeviceLimit = 2;

    readonly string data;
    readonly HttpListener listener = new HttpListener();
    readonly Catalog catalog;
    readonly List<Order> orders = new List<Order>();
    readonly object gate = new object();

    public ReaderServer(string dataFolder, int port)
    {
        data = dataFolder;
        catalog = JsonSerializer.Deserialize<Catalog>(File.ReadAllText(Path.Combine(data, "catalog.json")), new JsonSerializerOptions { IncludeFields = true });
        listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
    }

    public void Start()
    {
        listener.Start();
        new Thread(() =>
        {
            while (listener.IsListening)
            {
                HttpListenerContext ctx;
                try { ctx = listener.GetContext(); } catch (Exception) { return; }
                lock (gate) Serve(ctx);
            }
        }) { IsBackground = true }.Start();
    }

    public void Stop() => listener.Close();

    // A test's own call: the user's order for this issue is paid, and the issue is theirs.
    public void Pay(string login, string nr)
    {
        lock (gate)
        {
            var order = orders.FirstOrDefault(o => o.login == login && o.nr == nr);
            if (order == null) orders.Add(order = new Order { login = login, nr = nr });
            order.paid = true;
            catalog.accounts.First(a => a.login == login).owned.Add(nr);
        }
    }

    // A test's own call: sets the account balance.
    public void SetBalance(string login, decimal amount)
    {
        lock (gate) catalog.accounts.First(a => a.login == login).balance = amount.ToString("0.00", CultureInfo.InvariantCulture);
    }

    void Serve(HttpListenerContext ctx)
    {
        var path = ctx.Request.Url.AbsolutePath.TrimStart('/');
        byte[] body = null;
        try
        {
            if (path.StartsWith("covers/"))
            {
                var file = Path.Combine(data, "covers", Path.GetFileName(path));
                if (File.Exists(file)) body = File.ReadAllBytes(file);
            }
            else
            {
                var form = HttpUtility.ParseQueryString(new StreamReader(ctx.Request.InputStream).ReadToEnd());
                if (path == "api.php") body = Encoding.UTF8.GetBytes(Api(form));
                else if (path == "download_page.php") body = DownloadPage(form);
            }
            ctx.Response.StatusCode = body == null ? 404 : 200;
            body ??= Encoding.UTF8.GetBytes("Nie znaleziono.");
        }
        catch (Exception e)
        {
            ctx.Response.StatusCode = 500;
            body = Encoding.UTF8.GetBytes(e.Message);
        }
        ctx.Response.OutputStream.Write(body);
        ctx.Response.Close();
    }

    Account SignIn(System.Collections.Specialized.NameValueCollection form) =>
        catalog.accounts.FirstOrDefault(a => a.login == form["login"] && a.password == form["password"]);

    string Api(System.Collections.Specialized.NameValueCollection form)
    {
        var action = form["action"] ?? "";
        var account = SignIn(form);
        if (form["version"] != Version) return Answer(action, "-99", "Ta wersja aplikacji nie jest już obsługiwana.", account);
        if (account == null) return Answer(action, "0", "Nieprawidłowy login lub hasło.", null);
        var device = (form["devnfo"] ?? "").Split("\r\n")[0];
        if (device.Length > 0 && !account.devices.Contains(device))
        {
            if (account.devices.Count >= DeviceLimit) return Answer(action, "-1", Md5("odlacz " + account.login + " " + device), account);
            account.devices.Add(device);
        }
        string Rows(IEnumerable<Issue> issues) => string.Concat(issues.Select(i => Row(i, account) + "[l2]"));
        Issue issue = catalog.issues.FirstOrDefault(i => i.nr == form["nr"] || (form["nr"] == null && i.nr == form["id"]));
        switch (action)
        {
            case "login":
                return Answer(action, "1", account.name + "[l2]" + account.id, account);
            case "getLibrary":
                return Answer(action, "1", string.Concat(catalog.banners.Select(b => "banner0[l3]" + Host + "covers/" + b.cover + "[l3]" + b.title + "[l2]"))
                    + string.Concat(catalog.titles.Select(t => t.name + "[l3]" + Host + "covers/" + t.cover + "[l3]" + t.code + "[l2]")), account);
            case "getSmallLibrary":
                return Answer(action, "1", Rows(catalog.issues.Where(i => form["id"] == "-1" ? account.owned.Contains(i.nr) : i.title == form["id"])), account);
            case "getDownloadTitleList":
                var names = (form["id"] ?? "").Split(';', StringSplitOptions.RemoveEmptyEntries);
                if (Md5("czungaczanga2" + form["id"]) != form["idhash"]) return Answer(action, "0", "Błędna lista wydań.", account);
                var numbers = names.Select(n => form["wariant"] == "1" ? n : n.Split('_').ElementAtOrDefault(1));
                return Answer(action, "1", Rows(catalog.issues.Where(i => numbers.Contains(i.nr))), account);
            case "checkDetail4Buy":
                return issue == null ? Answer(action, "0", "Nie ma takiego wydania.", account)
                    : Answer(action, "1", account.owned.Contains(issue.nr) ? "1" : issue.price, account);
            case "GetPaymentToken":
                if (issue == null) return Answer(action, "0", "Nie ma takiego wydania.", account);
                var order = new Order { token = Guid.NewGuid().ToString("N"), login = account.login, nr = issue.nr };
                orders.Add(order);
                var covered = Amount(account.balance) >= Amount(issue.price) ? "1" : "0";
                return Answer(action, "1", order.token + "[l2]" + Md5("platnosc " + order.token) + "[l2]" + covered, account);
            case "BuyBook":
                if (issue == null) return Answer(action, "0", "Nie ma takiego wydania.", account);
                if (Amount(account.balance) < Amount(issue.price)) return Answer(action, "0", "Za mało środków na koncie.", account);
                account.balance = (Amount(account.balance) - Amount(issue.price)).ToString("0.00", CultureInfo.InvariantCulture);
                account.owned.Add(issue.nr);
                return Answer(action, "1", FolderHash(issue, 1, account) + "[l3]" + FolderHash(issue, 2, account), account);
            case "checkForPaymentUpdate":
                var asked = (form["numery_do_sprawdzenia"] ?? "").Split(';', StringSplitOptions.RemoveEmptyEntries);
                return Answer(action, "1", string.Join("[l2]", asked.Where(nr => orders.Any(o => o.login == account.login && o.nr == nr && o.paid))), account);
            case "addPaymentToken":
                return Answer(action, "1", "Przyjęto potwierdzenie zakupu.", account);
            case "getDownloadList":
                int.TryParse(form["q"], out var q);
                if (issue == null || q < 0 || q > 2 || (q > 0 && !account.owned.Contains(issue.nr))) return Answer(action, "0", "Wydanie nie zostało zakupione.", account);
                return Answer(action, "1", string.Concat(Files(issue, q).Select(f => string.Join("[l3]", issue.title, issue.nr, f, PageHash(Served(issue, q, f, account), q, account), q) + "[l2]"))
                    + FolderHash(issue, q, account) + "[l2]", account);
            case "getPages4WEBUI":
                if (issue == null || !account.owned.Contains(issue.nr)) return Answer(action, "0", "Wydanie nie zostało zakupione.", account);
                return Answer(action, "1", string.Concat(Files(issue, 1).Select((f, n) => string.Join("[l3]", issue.title, issue.nr, f, n + 1, "",
                    Convert.ToBase64String(File.ReadAllBytes(Path.Combine(data, "thumbs", issue.nr, f)))) + "[l2]")), account);
            case "checkLibrary":
                return Answer(action, "1", CheckLibrary(form["lista_tomow"] ?? "", account), account);
        }
        return Answer(action, "0", "Nieznane zapytanie.", account);
    }

    string CheckLibrary(string list, Account account)
    {
        var rows = new StringBuilder();
        var wrongFolders = new HashSet<string>();
        foreach (var entry in list.Split('|', StringSplitOptions.RemoveEmptyEntries))
        {
            var path = entry.Split(';')[0];
            var parts = path.TrimStart('/').Split('/');
            var folder = parts[0].Split('_');
            var issue = folder.Length == 3 ? catalog.issues.FirstOrDefault(i => i.title == folder[0] && i.nr == folder[1]) : null;
            int.TryParse(folder.ElementAtOrDefault(2), out var q);
            if (issue == null || q < 0 || q > 2 || (q > 0 && !account.owned.Contains(issue.nr)))
            {
                if (wrongFolders.Add(parts[0])) rows.Append(parts[0] + "[l3]-1[l2]");
                continue;
            }
            var file = parts.ElementAtOrDefault(1);
            var fine = Files(issue, q).Contains(file) && FileHash(Served(issue, q, file, account), q, account) == entry.Substring(path.Length).TrimStart(';');
            rows.Append(path + "[l3]" + (fine ? "1" : "0") + "[l2]");
        }
        return rows.ToString();
    }

    byte[] DownloadPage(System.Collections.Specialized.NameValueCollection form)
    {
        var account = SignIn(form);
        var issue = catalog.issues.FirstOrDefault(i => i.title == form["id"] && i.nr == form["nr"]);
        int.TryParse(form["q"], out var q);
        if (account == null || issue == null || form["version"] != Version || q < -1 || q > 2 || (q != 0 && !account.owned.Contains(issue.nr))) return null;
        return Files(issue, q == -1 ? 1 : q).Contains(form["file"]) ? Served(issue, q, form["file"], account) : null;
    }

    string Answer(string word, string status, string p, Account account)
    {
        var t = DateTimeOffset.UtcNow.ToUnixTimeSeconds().ToString();
        return string.Join("[l1]", Md5(word + " " + t), t, status, p, Md5(word + " " + t + " " + status), account?.balance ?? "0.00");
    }

    string Row(Issue i, Account account)
    {
        var f = new string[16];
        f[0] = i.name;
        f[1] = Host + "covers/" + i.nr + ".png";
        f[2] = f[7] = i.nr;
        f[3] = account.owned.Contains(i.nr) ? "1" : "0";
        f[4] = i.description;
        f[5] = i.price;
        f[6] = FolderHash(i, 0, account);
        f[8] = i.title;
        f[10] = FolderHash(i, 1, account);
        f[11] = FolderHash(i, 2, account);
        f[15] = i.rtl ? "0" : "1";
        return string.Join("[l3]", f);
    }

    // The pages of a folder in name order: the demo (q = 0) has the first few, LQ and HQ all of them.
    IEnumerable<string> Files(Issue i, int q)
    {
        var all = Directory.GetFiles(Path.Combine(data, "pages", i.nr)).Select(Path.GetFileName).OrderBy(f => f, StringComparer.Ordinal);
        return q == 0 ? all.Take(i.demo) : all;
    }

    // A page as served: its first 65536 bytes encrypted (AES-CBC, zero IV) with the key of its folder and user, the rest as is.
    byte[] Served(Issue i, int q, string file, Account account)
    {
        var plain = File.ReadAllBytes(Path.Combine(data, "pages", i.nr, file));
        var key = q == 0 ? "0 " + i.title + "_" + i.nr + "_0/" + file : account.id + " " + i.title + "_" + i.nr + "_" + (q == -1 ? 1 : q) + "/" + file;
        using var aes = Aes.Create();
        aes.Key = SHA256.HashData(Encoding.ASCII.GetBytes(key)).Take(16).ToArray();
        var head = aes.EncryptCbc(plain.AsSpan(0, Math.Min(plain.Length, 65536)), new byte[16]);
        return plain.Length <= 65536 ? head : head.Concat(plain[65536..]).ToArray();
    }

    string Salt(string hash, int q, Account account) => q == 0 ? hash : Md5(Md5("TURBO SALT " + account.id) + hash);

    string PageHash(byte[] served, int q, Account account) => Salt(Hex(MD5.HashData(served)), q, account);

    string FileHash(byte[] served, int q, Account account) =>
        Salt(served.Length <= 4096 ? "nope" : Hex(MD5.HashData(served[..2048].Concat(served[^2048..]).ToArray())), q, account);

    string FolderHash(Issue i, int q, Account account) => Md5(string.Concat(Files(i, q).Select(f => FileHash(Served(i, q, f, account), q, account))));

    static decimal Amount(string s) => decimal.Parse(s, CultureInfo.InvariantCulture);
    static string Hex(byte[] b) => Convert.ToHexString(b).ToLowerInvariant();
    static string Md5(string s) => Hex(MD5.HashData(Encoding.UTF8.GetBytes(s)));
}
