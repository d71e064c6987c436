/*
 * Tests of login, the user menu and checks on the login answer. Every test builds a fresh App,
 * which starts a local ReaderServer and the scene, and drives it through console commands and
 * stepped frames. The tests then assert on active objects and their texts, on PlayerPrefs and on
 * the console output the App captures. AnswerCheckTests stop the real server and put a one-shot
 * HttpListener on the same address, so the client receives answers whose fields fail its checks.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

public class LoginTests
{
    [Fact]
    public void AnEmptyPasswordSendsNothing()
    {
        using var app = new App();
        // A request to the stopped server would show the offline object, so offline staying hidden
        // proves the empty password is refused before anything is sent.
        app.server.Stop();
        app.LogIn("anna", "");
        Assert.False(app.Shown("offline"));
        Assert.True(app.Shown("zaloguj"));
    }

    [Fact]
    public void AWrongPasswordShowsTheServersMessage()
    {
        using var app = new App();
        app.LogIn("anna", "zle");
        Assert.Equal("Nieprawidłowy login lub hasło.", app.Text("komunikat"));
        Assert.True(app.Shown("zaloguj"));
    }

    [Fact]
    public void AVersionNoLongerServedShowsTheUpdateBlock()
    {
        using var app = new App();
        // The server's Version is changed before login, and the aktualizacja block is expected
        // while the zaloguj form stays up.
        app.server.Version = "Reader App Evratia 2.0";
        app.LogIn();
        Assert.True(app.Shown("aktualizacja"));
        Assert.True(app.Shown("zaloguj"));
    }

    [Fact]
    public void TooManyDevicesShowTheUnlinkDialogWhoseButtonOpensTheUnlinkPage()
    {
        using var app = new App();
        // This account and password are expected to hit the device limit, so the odlaczanie dialog
        // shows instead of the library.
        app.LogIn("jan", "haslo2");
        Assert.True(app.Shown("odlaczanie"));
        // After the click the dialog must be gone and touchobstructed cleared, or later taps would
        // not reach the scene.
        app.Do("click odlacz");
        Assert.False(app.Shown("dialog_okno"));
        Assert.False(app.mc.touchobstructed);
        // The unlink URL is printed to the captured console rather than opened, and Single
        // requires exactly one printed line to name odlacz.php.
        var url = app.output.ToString().Split(Environment.NewLine).Single(l => l.Contains("odlacz.php"));
        // The token is the text between "token=" and the next "&".
        var token = url.Split("token=")[1].Split('&')[0];
        // The hash parameter must be Md5Sum of the token alone, so the whole expected URL is
        // rebuilt from the token and compared.
        Assert.Equal("https://reader.example/odlacz.php?token=" + token + "&hash=" + app.mc.Md5Sum(token), url);
        // An empty token would still satisfy the equality above, so it is checked on its own.
        Assert.NotEmpty(token);
    }
}

public class MenuTests
{
    [Fact]
    public void TheMenuListsMyLibraryAndDownloadsAndCloses()
    {
        using var app = new App();
        // Issue 103 is paid before login; the library must then list that issue's cover and not
        // the cover of the unpaid 101.
        app.server.Pay("anna", "103");
        app.LogIn();
        app.Do("click uzytkownik");
        app.Do("click biblioteka");
        // Until steps up to 500 frames, since covers arrive over HTTP after the click.
        app.Until(() => app.Cover("Manga Evratia #1") != null);
        Assert.Null(app.Cover("Evratia Magazyn #1"));
        Assert.False(app.Shown("menu"));
        app.Do("click uzytkownik");
        app.Do("click zamknij_menu");
        Assert.False(app.Shown("menu"));
        Assert.Empty(Player.exceptions);
    }

    [Fact]
    public void TheProfileShowsWhoIsLoggedInAndTheBalance()
    {
        using var app = new App();
        app.LogIn();
        app.Do("click uzytkownik");
        app.Do("click profil");
        Assert.Equal("anna", app.Text("profil_uzytkownik"));
        // No balance was set on the server, so the profile shows the zero balance with its
        // currency suffix.
        Assert.Equal("0.00 zł", app.Text("profil_saldo"));
        app.Do("click zamknij_profil");
        Assert.False(app.Shown("profil_panel"));
    }

    [Fact]
    public void LogOffForgetsTheAccountButKeepsScaleAndSwipeLength()
    {
        using var app = new App();
        app.LogIn();
        // Both values are set after login, so the log-off must leave them in place while the saved
        // login is cleared.
        PlayerPrefs.SetFloat("skala", 1.5f);
        PlayerPrefs.SetFloat("dlugoscSwipe", 42f);
        app.Do("click uzytkownik");
        app.Do("click wyloguj");
        Assert.True(app.Shown("zaloguj"));
        // The key of the saved login includes Settings.DeviceId, "test-device".
        Assert.Equal("", PlayerPrefs.GetString("Login_test-device_log", ""));
        Assert.Equal(1.5f, PlayerPrefs.GetFloat("skala", 0));
        Assert.Equal(42f, PlayerPrefs.GetFloat("dlugoscSwipe", 0));
        // A restart over the same data folder must not log in again without the form.
        app.Start();
        Assert.True(app.Shown("zaloguj"));
    }
}

public class AnswerCheckTests
{
    // A server that answers every request with one fixed text, to feed the client answers the real one never gives.
    static void AnswerWith(App app, Func<string, string> answer)
    {
        // Stopping the real server frees its port for the listener bound to the same
        // Settings.ServerUrl that the client calls.
        app.server.Stop();
        var fake = new System.Net.HttpListener();
        fake.Prefixes.Add(Settings.ServerUrl + "/");
        fake.Start();
        // The thread serves one request and then closes the listener, so only the first request
        // gets this answer and any later one finds nothing listening.
        new System.Threading.Thread(() =>
        {
            var ctx = fake.GetContext();
            // answer is always called with "login", whatever the request was.
            var body = System.Text.Encoding.UTF8.GetBytes(answer("login"));
            ctx.Response.OutputStream.Write(body);
            ctx.Response.Close();
            fake.Close();
        }) { IsBackground = true }.Start();
    }

    [Theory]
    [InlineData("wrong-h", "Błąd zapytania.")]
    [InlineData("zero-time", "Błędny czas odpowiedzi.")]
    [InlineData("wrong-h2", "Błąd weryfikacji.")]
    public void AnAnswerFailingItsChecksIsRefused(string fault, string message)
    {
        using var app = new App();
        // The zero-time case sends 0 as the second field; the others send a nonzero time.
        string t = fault == "zero-time" ? "0" : "1700000000";
        // Six fields are joined by [l1]: a hash of "login <t>", t, "1", a field of two parts
        // joined by [l2], a hash of "login <t> 1", and "0.00". Each fault spoils exactly one
        // check. wrong-h puts "x" in place of the first hash and wrong-h2 in place of the second,
        // while zero-time keeps both hashes correct over t = 0, so only the time check can fail.
        AnswerWith(app, word => string.Join("[l1]", fault == "wrong-h" ? "x" : app.mc.Md5Sum(word + " " + t), t, "1",
            "Anna[l2]1001", fault == "wrong-h2" ? "x" : app.mc.Md5Sum(word + " " + t + " 1"), "0.00"));
        // Each refusal must show its own message and leave the zaloguj form up.
        app.LogIn();
        Assert.Equal(message, app.Text("komunikat"));
        Assert.True(app.Shown("zaloguj"));
    }
}
