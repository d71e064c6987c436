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
        app.Start();
        Assert.False(app.Shown("pierwsze_uruchomienie"));
        Assert.True(app.Shown("zaloguj"));
        Assert.Empty(Player.exceptions);
    }
}
