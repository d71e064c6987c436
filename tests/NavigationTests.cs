/*
 * Tests of offline start, the back and escape keys, the close dialog, printed page links and deep
 * links. The offline cases log in once, stop the server and restart the scene over the same data
 * folder, so the app has only what that login stored. NewServer builds a server on the same port,
 * which lets the offline button log in again. Deep links are accepted only when their h parameter
 * matches an Md5Sum.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

public class OfflineTests
{
    [Fact]
    public void OfflineTheLastLoginCachedListsAndDimmedCoversServeAndRetryLogsInAgain()
    {
        using var app = new App();
        app.LogIn();
        // The title opened here is expected to be served again offline, while the title never
        // opened has a dimmed cover.
        app.OpenTitle("Evratia Magazyn", "Evratia Magazyn #1");
        app.server.Stop();
        app.Start();
        app.Until(() => app.Cover("Manga Evratia") != null);
        Player.Frames(2);
        Assert.True(app.Shown("offline"));
        Assert.False(app.Shown("logowanie"));
        // The visited title's cover stays white and the unvisited one is tinted.
        Assert.Equal(Color.white, app.Cover("Evratia Magazyn").GetComponent<przycisk>().okladka.color);
        Assert.NotEqual(Color.white, app.Cover("Manga Evratia").GetComponent<przycisk>().okladka.color);
        app.OpenTitle("Evratia Magazyn", "Evratia Magazyn #1");

        // A new server on the same port and data, because the first one was stopped.
        var again = app.NewServer();
        again.Start();
        // Clicking offline retries the login; once it succeeds, the dimmed cover turns white.
        app.Do("click offline");
        app.Until(() => !app.Shown("offline"));
        Player.Frames(2);
        Assert.Equal(Color.white, app.Cover("Manga Evratia").GetComponent<przycisk>().okladka.color);
        again.Stop();
        Assert.Empty(Player.exceptions);
    }

    [Fact]
    public void OfflineALoginOlderThanSevenDaysKeepsTheLoginBox()
    {
        using var app = new App();
        app.LogIn();
        // The stored login is dated eight days back, 8 × 24 × 3600 = 691200 seconds before now.
        int old = main_control.timestamp() - 8 * 24 * 3600;
        PlayerPrefs.SetInt("lastlogintest-device", old);
        // The hash is Md5Sum of the time, the device id and spaces, so it matches and only the age
        // can refuse it; past seven days the login box stays and no cover shows.
        PlayerPrefs.SetString("securityhashtest-device", app.mc.Md5Sum(old + " test-device "));
        app.server.Stop();
        app.Start();
        Player.Frames(5);
        Assert.True(app.Shown("zaloguj"));
        Assert.Null(app.Cover("Manga Evratia"));
    }
}

public class BackTests
{
    [Fact]
    public void BackAndEscapeCloseProfileThenIssuePanelThenListThenAskToClose()
    {
        using var app = new App();
        app.LogIn();
        app.OpenTitle("Evratia Magazyn", "Evratia Magazyn #1");
        app.Do("click wstecz");
        app.Until(() => !app.Shown("wydania"));
        app.OpenTitle("Evratia Magazyn", "Evratia Magazyn #1");
        app.Do("click Evratia Magazyn #1");
        app.Do("click uzytkownik");
        app.Do("click profil");
        // Each escape closes only the innermost layer: first the profile, then the issue panel,
        // then the issue list.
        app.Do("key escape");
        Assert.False(app.Shown("profil_panel"));
        Assert.True(app.Shown("ksiazka"));
        app.Do("key escape");
        Assert.False(app.Shown("ksiazka"));
        app.Do("key escape");
        app.Until(() => !app.Shown("wydania"));
        Assert.False(app.Shown("dialog_okno"));
        // With nothing left open, escape asks before closing, through dialog_okno.
        app.Do("key escape");
        Assert.True(app.Shown("dialog_okno"));
        Assert.Empty(Player.exceptions);
    }

    [Fact]
    public void TheCloseDialogQuitsOnConfirmAndClosesOnCancel()
    {
        using var app = new App();
        app.LogIn();
        app.Do("click zamknij_aplikacje");
        app.Do("click zamknij_dialog");
        Assert.False(app.Shown("dialog_okno"));
        app.Do("click zamknij_aplikacje");
        // Confirming sets Player.quit.
        app.Do("click tak");
        Assert.True(Player.quit);
    }
}

public class PagesTests
{
    [Fact]
    public void ReportMistakesOpensTheContactPage()
    {
        using var app = new App();
        app.LogIn();
        app.Do("click uzytkownik");
        app.Do("click zglos_blad");
        Assert.True(app.Printed("https://reader.evratia.example/#contact"));
    }

    [Fact]
    public void RegisterAndRecoverPanelsOpenAndGoBack()
    {
        using var app = new App();
        // Without a login, the info panel must be closed before the form's buttons can be used.
        app.Do("click zamknij_info");
        app.Do("click zarejestruj");
        Assert.True(app.Shown("rejestracja") && !app.Shown("formularz_logowania"));
        app.Do("click rejestracja_powrot");
        app.Do("click odzyskaj");
        Assert.True(app.Shown("odzyskiwanie") && !app.Shown("rejestracja"));
        app.Do("click odzyskiwanie_powrot");
        Assert.True(app.Shown("formularz_logowania") && !app.Shown("odzyskiwanie"));
    }

    [Fact]
    public void ADeepLinkWithTheRightHashOpensTheTitleAndIssueAndAWrongOneDoesNothing()
    {
        using var app = new App();
        app.LogIn();
        // A link whose h does not match is ignored, and the issue list stays closed.
        app.Do("link https://reader.evratia.example/?id=7&a=101&h=00000000");
        Player.Frames(5);
        Assert.False(app.Shown("wydania"));
        // A valid h is the first eight characters of Md5Sum over a fixed string holding the link's
        // id 7 and a value 101.
        var hash = app.mc.Md5Sum("@#$%^&*7 101 ABCD").Substring(0, 8);
        app.Do("link https://reader.evratia.example/?id=7&a=101&h=" + hash);
        app.Until(() => app.Shown("ksiazka"));
        Assert.Equal("Evratia Magazyn #1", app.Text("tytul"));
        Assert.Empty(Player.exceptions);
    }
}
