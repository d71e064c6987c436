/*
 * Tests of downloads, stored-file checks and the reader. Downloaded pages land under
 * dataPath/bookdata/1001 in folders such as 7_101_0, 7_101_1 and 8_103_2, which the tests pair
 * with the demo, LQ and HQ buttons; App.Pages lists them. An unfinished download keeps a .dwnl
 * file beside its folder. FileCheckTests alter a stored page, or the page the server sends, and
 * expect a hash mismatch to delete or fetch it again. ReaderTests download and open an issue, then
 * check the page sprite's name and the licznik text as pages turn.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

public class DownloadTests
{
    [Fact]
    public void TheDemoDownloadsWithProgressPausesResumesAndEndsWithTheReadButton()
    {
        using var app = new App();
        app.LogIn();
        app.OpenIssue("Evratia Magazyn", "Evratia Magazyn #1");
        app.Do("click pobierz_demo");
        // The first click starts the demo download and shows its bar and cancel button.
        Assert.Equal("POBIERAM DEMO", app.Text("pobierz_demo_pobieram"));
        Assert.True(app.Shown("pobierz_demo_pasek") && app.Shown("anuluj_download"));
        // A second click on the same button pauses it.
        app.Do("click pobierz_demo");
        Assert.Equal("PAUZA", app.Text("pobierz_demo_pobieram"));
        // Twenty paused frames must write no page.
        Player.Frames(20);
        Assert.Empty(app.Pages("7_101_0"));
        // A third click resumes, and both demo pages are written.
        app.Do("click pobierz_demo");
        app.Until(() => app.Shown("czytaj_demo"));
        Assert.Equal(2, app.Pages("7_101_0").Length);
        Assert.True(app.Shown("usun_demo") && !app.Shown("pobierz_demo") && !app.Shown("anuluj_download"));
        app.Do("click zamknij");
        app.Do("click uzytkownik");
        // pobrane lists only issues with something downloaded, so the special issue is absent.
        app.Do("click pobrane");
        app.Until(() => app.Cover("Evratia Magazyn #1") != null && app.Cover("Evratia Wydanie Specjalne #1") == null);
        Assert.Empty(Player.exceptions);
    }

    [Fact]
    public void APausedDownloadStillFinishesAfterAnotherEndsOnAPageAlreadyOnDisk()
    {
        using var app = new App();
        app.server.Pay("anna", "103");
        app.LogIn();
        app.OpenIssue("Evratia Magazyn", "Evratia Magazyn #1");
        app.Do("click pobierz_demo");
        app.Until(() => app.Shown("czytaj_demo"));
        // The first demo page is damaged and deleted on restart, so the demo folder lacks one
        // page.
        FileCheckTests.DamageAndRestart(app, app.Pages("7_101_0").OrderBy(p => p).First());
        app.Do("click zamknij");
        app.Do("click wstecz");
        app.OpenIssue("Manga Evratia", "Manga Evratia #1");
        // The HQ download of 103 is started and then paused at once.
        app.Do("click pobierz_hq");
        app.Do("click pobierz_hq");
        Assert.Equal("PAUZA", app.Text("pobierz_hq_pobieram"));
        app.Do("click zamknij");
        app.Do("click wstecz");
        app.OpenIssue("Evratia Magazyn", "Evratia Magazyn #1");
        // The demo download runs again; only the deleted page is missing, so it ends on pages
        // already on disk.
        app.Do("click pobierz_demo");
        app.Until(() => app.Shown("czytaj_demo"));
        app.Do("click zamknij");
        app.Do("click wstecz");
        app.OpenIssue("Manga Evratia", "Manga Evratia #1");
        // Resuming the paused HQ download must still finish, with all four pages.
        app.Do("click pobierz_hq");
        app.Until(() => app.Shown("czytaj_hq"));
        Assert.Equal(4, app.Pages("8_103_2").Length);
        Assert.Empty(Player.exceptions);
    }

    [Fact]
    public void CancelRemovesTheDownload()
    {
        using var app = new App();
        app.LogIn();
        app.OpenIssue("Evratia Magazyn", "Evratia Magazyn #1");
        app.Do("click pobierz_demo");
        // Cancelling must remove the folder, not just stop writing to it.
        app.Do("click anuluj_download");
        Player.Frames(20);
        Assert.False(Directory.Exists(Path.Combine(app.dataPath, "bookdata", "1001", "7_101_0")));
        Assert.False(app.Shown("czytaj_demo"));
    }

    [Fact]
    public void CancellingAnIssueKeepsTheQueuedDownloadOfAnIssueWhoseNumberBeginsWithIt()
    {
        using var app = new App(copyData: true);
        var catalog = Path.Combine(app.data, "catalog.json");
        // An issue "10" is added first to title 7 with a two-page demo copied from 101. Its number
        // is a prefix of 101, so cancelling it must not drop the queued 101 demo.
        File.WriteAllText(catalog, File.ReadAllText(catalog).Replace("\"issues\": [", "\"issues\": [{\"nr\": \"10\", \"title\": \"7\", \"name\": \"Evratia Magazyn #0\", \"description\": \"\", \"price\": \"9.99\", \"rtl\": false, \"demo\": 2}, "));
        Directory.CreateDirectory(Path.Combine(app.data, "pages", "10"));
        foreach (var page in Directory.GetFiles(Path.Combine(app.data, "pages", "101"))) File.Copy(page, Path.Combine(app.data, "pages", "10", Path.GetFileName(page)));
        File.Copy(Path.Combine(app.data, "covers", "101.png"), Path.Combine(app.data, "covers", "10.png"));
        // The server is restarted so that it reads the changed catalog.
        app.server.Stop();
        var again = app.NewServer();
        again.Start();
        app.LogIn();
        app.OpenIssue("Evratia Magazyn", "Evratia Magazyn #1");
        // The 101 demo is started and paused, leaving it queued.
        app.Do("click pobierz_demo");
        app.Do("click pobierz_demo");
        app.Do("click zamknij");
        app.Do("click Evratia Magazyn #0");
        app.Do("click pobierz_demo");
        // Cancelling issue 10 here must leave the 101 entry in place.
        app.Do("click anuluj_download");
        app.Do("click zamknij");
        app.Do("click Evratia Magazyn #1");
        // Resuming 101 must still complete its demo.
        app.Do("click pobierz_demo");
        app.Until(() => app.Shown("czytaj_demo"));
        Player.Frames(5);
        again.Stop();
    }

    [Fact]
    public void AnUnfinishedDownloadResumesAfterTheNextLogin()
    {
        using var app = new App();
        app.LogIn();
        app.OpenIssue("Evratia Magazyn", "Evratia Magazyn #1");
        app.Do("click pobierz_demo");
        // A restart after one page of two leaves the download unfinished.
        app.Until(() => app.Pages("7_101_0").Length == 1);
        app.Start();
        // The remaining page must arrive without any click, and the .dwnl marker must be removed
        // once it has.
        app.Until(() => app.Pages("7_101_0").Length == 2);
        app.Until(() => !File.Exists(Path.Combine(app.dataPath, "bookdata", "1001", "7_101_0.dwnl")));
        Assert.Empty(Player.exceptions);
    }

    [Fact]
    public void ADownloadLeftQueuedAtLogOffGoesOnAfterLoggingInAgain()
    {
        using var app = new App();
        app.server.Pay("anna", "101");
        app.LogIn();
        app.OpenIssue("Evratia Magazyn", "Evratia Magazyn #1");
        app.Do("click pobierz_LQ");
        app.Do("click zamknij");
        app.Do("click uzytkownik");
        // The LQ download has written one of its four pages when the user logs off.
        app.Until(() => app.Pages("7_101_1").Length == 1);
        app.Do("click wyloguj");
        Player.Frames(50);
        app.LogIn();
        // After logging in again, the same download must reach all four pages.
        app.Until(() => app.Pages("7_101_1").Length == 4);
        Player.Frames(5);
    }

    [Fact]
    public void AnOwnedIssueDownloadsLqAndDeletingRemovesItsFilesAndReadButtons()
    {
        using var app = new App();
        app.server.Pay("anna", "101");
        app.LogIn();
        app.OpenIssue("Evratia Magazyn", "Evratia Magazyn #1");
        // An owned issue offers LQ and HQ downloads and online reading.
        Assert.True(app.Shown("pobierz_LQ") && app.Shown("pobierz_hq") && app.Shown("czytaj_online"));
        app.Do("click pobierz_LQ");
        app.Until(() => app.Shown("czytaj_lq"));
        Assert.Equal(4, app.Pages("7_101_1").Length);
        // Deleting removes every page of the LQ folder and restores the download button.
        app.Do("click usun");
        Assert.Empty(app.Pages("7_101_1"));
        Assert.False(app.Shown("czytaj_lq"));
        Assert.True(app.Shown("pobierz_LQ"));
        Assert.Empty(Player.exceptions);
    }

    [Fact]
    public void DeletingTheDemoRemovesItsFiles()
    {
        using var app = new App();
        app.LogIn();
        app.OpenIssue("Evratia Magazyn", "Evratia Magazyn #1");
        app.Do("click pobierz_demo");
        app.Until(() => app.Shown("czytaj_demo"));
        // Deleting the demo empties its folder and brings back the download button.
        app.Do("click usun_demo");
        Assert.Empty(app.Pages("7_101_0"));
        Assert.True(app.Shown("pobierz_demo") && !app.Shown("czytaj_demo"));
    }
}

public class FileCheckTests
{
    // Changes a byte of a stored page of 101, restarts the app and opens 101, whose check deletes the page.
    public static void DamageAndRestart(App app, string page)
    {
        var bytes = File.ReadAllBytes(page);
        // XOR with 0xFF inverts every bit of the byte at index 10, so the page needs at least 11
        // bytes.
        bytes[10] ^= 0xFF;
        File.WriteAllBytes(page, bytes);
        // The restart and the opening of 101 run its check, which must delete the altered page.
        app.Start();
        app.OpenIssue("Evratia Magazyn", "Evratia Magazyn #1");
        app.Until(() => !File.Exists(page));
    }

    [Fact]
    public void APageWithAWrongHashIsFetchedAgainOnceTheServerServesItRight()
    {
        using var app = new App(copyData: true);
        app.LogIn();
        app.OpenIssue("Evratia Magazyn", "Evratia Magazyn #1");
        app.Do("click pobierz_demo");
        // The served 02.png is overwritten with 03.png, so the second demo page arrives with the
        // wrong hash.
        var page = Path.Combine(app.data, "pages", "101", "02.png");
        var bytes = File.ReadAllBytes(page);
        File.Copy(Path.Combine(app.data, "pages", "101", "03.png"), page, true);
        // The bad page is refused and the download stops on the first page, with offline shown.
        app.Until(() => app.Shown("offline"));
        Assert.Single(app.Pages("7_101_0"));
        // With the right bytes served again, clicking offline retries, and both pages are stored.
        File.WriteAllBytes(page, bytes);
        app.Do("click offline");
        app.Until(() => app.Shown("czytaj_demo"));
        Assert.Equal(2, app.Pages("7_101_0").Length);
    }

    [Fact]
    public void ADownloadedFileThatNoLongerMatchesIsDeletedAndItsReadButtonGone()
    {
        using var app = new App();
        app.LogIn();
        app.OpenIssue("Evratia Magazyn", "Evratia Magazyn #1");
        app.Do("click pobierz_demo");
        app.Until(() => app.Shown("czytaj_demo"));
        // The last demo page is damaged; after its deletion the read button must go and the
        // download button return.
        DamageAndRestart(app, app.Pages("7_101_0").OrderBy(p => p).Last());
        Player.Frames(5);
        Assert.False(app.Shown("czytaj_demo"));
        Assert.True(app.Shown("pobierz_demo"));
    }
}

public class ReaderTests
{
    /// <summary>
    /// nr is given to server.Pay before login; the demo cases pass "0".
    /// </summary>
    static App Reading(string title, string issue, string nr, string read = "czytaj_demo", string download = "pobierz_demo")
    {
        var app = new App();
        app.server.Pay("anna", nr);
        app.LogIn();
        app.OpenIssue(title, issue);
        app.Do("click " + download);
        app.Until(() => app.Shown(read));
        app.Do("click " + read);
        // The reader first shows a 1x1 sprite, so the test waits until the real page has loaded.
        app.Until(() => app.Shown("czytnik") && app.Sprite("strona") != "1x1");
        return app;
    }

    [Fact]
    public void ADownloadedIssueShowsItsDecryptedPagesAndRemembersTheLastOne()
    {
        using var app = Reading("Evratia Magazyn", "Evratia Magazyn #1", "0");
        // The first page is 140x200; slider value 1 selects the second page, which reads "2 / 2".
        Assert.Equal("140x200", app.Sprite("strona"));
        app.Do("slide suwak 1");
        app.Until(() => app.Text("licznik") == "2 / 2");
        Assert.Equal("80x114", app.Sprite("strona"));
        // After a restart the demo is still on disk, so holding the cover shows its read button.
        app.Start();
        app.OpenTitle("Evratia Magazyn", "Evratia Magazyn #1");
        app.Do("hold Evratia Magazyn #1");
        Assert.True(app.Shown("czytaj_demo"));
        app.Do("click zamknij");
        // Clicking the cover opens the reader again at the remembered second page.
        app.Do("click Evratia Magazyn #1");
        app.Until(() => app.Text("licznik") == "2 / 2");
        Assert.Empty(Player.exceptions);
    }

    [Fact]
    public void ArrowsSwipeAndPinchTurnAndZoomPages()
    {
        using var app = Reading("Evratia Magazyn", "Evratia Wydanie Specjalne #1", "102", "czytaj_lq", "pobierz_LQ");
        // The right arrow, a swipe of -400 and the left arrow move through pages 2, 3 and 2 of 6.
        app.Do("click w_prawo");
        app.Until(() => app.Text("licznik") == "2 / 6");
        app.Do("swipe -400");
        app.Until(() => app.Text("licznik") == "3 / 6");
        app.Do("click w_lewo");
        app.Until(() => app.Text("licznik") == "2 / 6");
        // A pinch of 200 must raise touch_control's skala2 above 1.
        app.Do("pinch 200");
        Assert.True(app.mc.GetComponentInChildren<touch_control>().skala2 > 1);
        Assert.Empty(Player.exceptions);
    }

    [Fact]
    public void AWideScreenShowsTwoPagesSideBySide()
    {
        using var app = Reading("Evratia Magazyn", "Evratia Wydanie Specjalne #1", "102", "czytaj_lq", "pobierz_LQ");
        // At 1280×720 the width exceeds the height, and two page images replace the single strona.
        app.Do("screen 1280 720");
        // Slider value 3 gives "4 / 6", since value 1 gave page 2 above.
        app.Do("slide suwak 3");
        app.Until(() => app.Shown("strona_pierwsza") && app.Shown("strona_druga"));
        Assert.False(app.Shown("strona"));
        Assert.Equal("4 / 6", app.Text("licznik"));
        Assert.Empty(Player.exceptions);
    }

    [Fact]
    public void ARightToLeftIssueTurnsTheOtherWay()
    {
        using var app = Reading("Manga Evratia", "Manga Evratia #1", "0");
        // A right-to-left issue turns its slider around.
        Assert.Equal(UnityEngine.UI.Slider.Direction.RightToLeft, app.Active("suwak").GetComponent<UnityEngine.UI.Slider>().direction);
        // On this issue the left arrow moves forward, to page 2 of 2.
        app.Do("click w_lewo");
        app.Until(() => app.Text("licznik") == "2 / 2");
        Assert.Empty(Player.exceptions);
    }

    [Fact]
    public void AnOwnedIssueReadsOnlineThumbnailFirstThenTheDecryptedPage()
    {
        using var app = new App();
        app.server.Pay("anna", "101");
        app.LogIn();
        app.OpenIssue("Evratia Magazyn", "Evratia Magazyn #1");
        app.Do("click czytaj_online");
        // Online reading first shows the 10x14 thumbnail and then the full 140x200 page.
        app.Until(() => app.Sprite("strona") == "10x14");
        app.Until(() => app.Sprite("strona") == "140x200");
        app.Do("click w_prawo");
        // Turning the page loads the second page in the same way, at 80x114.
        app.Until(() => app.Text("licznik") == "2 / 4" && app.Sprite("strona") == "80x114");
        // Reading online writes nothing to the LQ folder.
        Assert.Empty(app.Pages("7_101_1"));
        Assert.Empty(Player.exceptions);
    }
}
