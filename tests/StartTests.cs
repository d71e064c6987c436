/*
 * Checks start-up behaviour: a first-start notice that stays closed across a restart, and a busy
 * overlay with a countdown while a prepared downloaded folder is scanned over a few frames.
 */
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

public class StartTests
{
    [Fact]
    public void FirstStartInfoShowsOnceThenTheLoginBox()
    {
        using var app = new App();
        Assert.True(app.Shown("pierwsze_uruchomienie"));
        Assert.True(app.Shown("logowanie"));
        app.Do("click zamknij_info");
        Assert.False(app.Shown("pierwsze_uruchomienie"));
        // A second start must not bring the first-start notice back once it has been closed.
        app.Start();
        Assert.False(app.Shown("pierwsze_uruchomienie"));
        Assert.True(app.Shown("zaloguj"));
        Assert.Empty(Player.exceptions);
    }

    [Fact]
    public void DownloadedFoldersAreScannedBehindTheBusyOverlayAtStart()
    {
        using var app = new App();
        var folder = System.IO.Path.Combine(app.dataPath, "bookdata", "1001", "7_101_0");
        System.IO.Directory.CreateDirectory(folder);
        // One 5000-byte image gives the scan work to do; two frames after the countdown check, the
        // overlay is expected gone and a single .d1 file present in dataPath.
        System.IO.File.WriteAllBytes(System.IO.Path.Combine(folder, "01.png"), new byte[5000]);
        app.Start(1);
        Assert.True(app.Shown("zajety") && app.Shown("skanowanie"));
        Player.Frames(1);
        Assert.Equal("Do końca ładowania plików pozostało: 1s.", app.Text("skanowanie_tekst"));
        Player.Frames(2);
        Assert.False(app.Shown("zajety") || app.Shown("skanowanie"));
        Assert.Single(System.IO.Directory.GetFiles(app.dataPath, "*.d1"));
    }
}
