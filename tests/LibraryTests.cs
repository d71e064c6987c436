/*
 * Tests of the home screen and of title and issue lists. After logging in, they step frames until
 * covers appear and then compare sprite names, where 1x1 is what a cover keeps while its image has
 * not loaded. App.Cover finds a cover as an active okladka_przycisk clone whose przycisk text
 * equals the name given.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Xunit;

public class LibraryTests
{
    [Fact]
    public void LogInShowsTheNameAndTheLibrary()
    {
        using var app = new App();
        app.LogIn();
        // The uzytkownik text shows the account's full name rather than the login typed.
        Assert.Equal("Anna Kowalska", app.Text("uzytkownik"));
        Assert.False(app.Shown("logowanie"));
        Assert.NotNull(app.Cover("Evratia Magazyn"));
        Assert.NotNull(app.Cover("Manga Evratia"));
        Assert.Empty(Player.exceptions);
    }
}

public class HomeTests
{
    /// <summary>
    /// Reads the sprite of the okladka image held by the cover's przycisk.
    /// </summary>
    static Sprite CoverSprite(GameObject cover) => cover.GetComponent<przycisk>().okladka.sprite;

    [Fact]
    public void BannersAndTitlesShowTheirCoversAndABannerOpensItsTitle()
    {
        using var app = new App();
        app.LogIn();
        // Banner images load over HTTP, so the test waits until baner1_okladka has the 96x30
        // sprite.
        app.Until(() => app.Active("baner1_okladka")?.GetComponent<Image>().sprite.name == "96x30");
        Assert.Equal("60x86", CoverSprite(app.Cover("Evratia Magazyn")).name);
        // Clicking the banner must open its title, whose first issue cover then appears.
        app.Do("click baner1");
        app.Until(() => app.Cover("Evratia Magazyn #1") != null);
        Assert.Empty(Player.exceptions);
    }

    [Fact]
    public void ATitleListsItsIssuesUnderGroupHeadersWithCovers()
    {
        using var app = new App();
        app.LogIn();
        app.OpenTitle("Manga Evratia", "Manga Evratia #1");
        // The other title's issue must be absent, so a title lists only its own issues.
        Assert.Null(app.Cover("Evratia Magazyn #1"));
        app.Do("click wstecz");
        app.OpenTitle("Evratia Magazyn", "Evratia Wydanie Specjalne #1");
        // Assert.Equal compares the headers in order, so the two group headers must appear in this
        // order among Player.Objects.
        var headers = Player.Objects.Where(g => g.name == "naglowek(Clone)" && g.activeInHierarchy).Select(g => g.GetComponentInChildren<Text>().text);
        Assert.Equal(new[] { "EVRATIA MAGAZYN", "EVRATIA WYDANIE SPECJALNE" }, headers);
        app.Until(() => CoverSprite(app.Cover("Evratia Magazyn #1")).name == "60x86");
        Assert.Empty(Player.exceptions);
    }

    [Fact]
    public void AnIssuePanelShowsItsDetailsAndTheButtonsOfAnUnownedIssue()
    {
        using var app = new App();
        app.LogIn();
        app.OpenTitle("Evratia Magazyn", "Evratia Magazyn #1");
        app.Do("click Evratia Magazyn #1");
        app.Until(() => app.Shown("ksiazka") && app.Active("okladka_wydania").GetComponent<Image>().sprite.name == "60x86");
        Assert.Equal("Evratia Magazyn #1", app.Text("tytul"));
        Assert.Equal("Pierwszy numer magazynu Evratia.", app.Text("opis"));
        // The price sits on a second line, after a "\r\n" in the button text.
        Assert.Equal("KUP ZA\r\n9.99 zł", app.Text("kup_teraz"));
        Assert.True(app.Shown("pobierz_demo"));
        // The issue is neither owned nor downloaded, so only the demo download is offered.
        Assert.False(app.Shown("czytaj_online") || app.Shown("pobierz_LQ") || app.Shown("czytaj_demo"));
        app.Do("click zamknij");
        Assert.False(app.Shown("ksiazka"));
        // Holding the cover opens the issue panel as a click does.
        app.Do("hold Evratia Magazyn #1");
        Assert.True(app.Shown("ksiazka"));
        Assert.Empty(Player.exceptions);
    }
}

public class CoverRetryTests
{
    [Fact]
    public void ACoverThatFailedToLoadIsFetchedAgain()
    {
        // copyData lets the test delete a cover file without touching the data shared by other
        // tests.
        using var app = new App(copyData: true);
        var cover = System.IO.Path.Combine(app.data, "covers", "tytul8.png");
        var bytes = System.IO.File.ReadAllBytes(cover);
        System.IO.File.Delete(cover);
        app.LogIn();
        Player.Frames(10);
        // After ten frames with the file missing, the cover still has the 1x1 sprite.
        Assert.Equal("1x1", app.Cover("Manga Evratia").GetComponent<przycisk>().okladka.sprite.name);
        System.IO.File.WriteAllBytes(cover, bytes);
        // Once the file is back, a later retry within Until's 500 frames must load the real
        // sprite.
        app.Until(() => app.Cover("Manga Evratia").GetComponent<przycisk>().okladka.sprite.name == "60x86");
    }
}
