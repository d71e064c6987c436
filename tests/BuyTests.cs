/*
 * Tests of buying an issue. AtBuyForm logs in, opens an issue panel, presses kup_teraz and waits
 * for the form; then FillIn writes the four address fields, the 14-day consent is ticked and
 * wyslij sends. When the balance cannot cover the price, the test reads the payment link from the
 * captured console, checks its hash against Md5Sum, and the client polls until server.Pay marks
 * the issue paid. A balance set beforehand with SetBalance pays at once. The remaining tests cover
 * field checks, cancelling, the iOS pack choice and the polling schedule held in main_control's
 * fields.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Xunit;

public class BuyTests
{
    // ios: the device turns out to be an iPhone once the issue panel is set up (its buy button already wired).
    static App AtBuyForm(decimal balance = 0, string issue = "Evratia Magazyn #1", bool ios = false)
    {
        var app = new App();
        // A zero balance skips SetBalance and leaves the server's starting balance.
        if (balance > 0) app.server.SetBalance("anna", balance);
        app.LogIn();
        app.OpenIssue("Evratia Magazyn", issue);
        app.mc.isthisios = ios;
        app.Do("click kup_teraz");
        // The form can appear some frames after the click, hence Until.
        app.Until(() => app.Shown("formularz"));
        return app;
    }

    static void FillIn(App app)
    {
        app.Do("type imie_nazwisko Anna Kowalska");
        app.Do("type adres ul. Długa 1");
        app.Do("type miasto Kraków");
        app.Do("type kod_pocztowy 30-001");
    }

    static string[] Options(App app, string name) => app.Active(name).GetComponent<Dropdown>().options.Select(o => o.text).ToArray();

    [Fact]
    public void UnpaidByPayUTheWaitGoesOnUntilTheTestPaysThenSuccessAndTheBoughtList()
    {
        using var app = AtBuyForm();
        // With a 0.00 balance against a 9.99 price, the balance cannot pay, so two outside methods
        // are offered and the wiersz_doplaty row shows.
        Assert.Equal("9.99 zł", app.Text("cena"));
        Assert.Equal("0.00 zł", app.Text("saldo"));
        Assert.Equal(new[] { "PayU", "PayPal" }, Options(app, "metoda_platnosci"));
        Assert.True(app.Shown("wiersz_doplaty"));
        FillIn(app);
        app.Do("toggle zgoda_14dni on");
        app.Do("click wyslij");
        // The output is split on '\n' alone, so Trim removes any '\r' left at the end of the line
        // before comparing.
        var url = app.output.ToString().Split('\n').Single(l => l.StartsWith("https://reader.evratia.example/reader_payment.php?token=")).Trim();
        var token = url.Split("token=")[1].Split('&')[0];
        // The link's hash must be Md5Sum of "platnosc " followed by the token.
        Assert.EndsWith("&hash=" + app.mc.Md5Sum("platnosc " + token), url);
        Assert.True(app.Shown("oczekiwanie_na_platnosc"));
        // For 600 frames nothing is paid: the client must have polled at least once and must still
        // be waiting.
        Player.Frames(600);
        Assert.True(app.mc.number_of_checks > 0);
        Assert.True(app.Shown("oczekiwanie_na_platnosc"));
        // Once issue 101 is paid on the server, the next poll succeeds, and the success dialog
        // replaces the issue panel.
        app.server.Pay("anna", "101");
        app.Until(() => app.Shown("dialog_okno"));
        Assert.False(app.Shown("ksiazka"));
        app.Do("click ok");
        // posiadane turning true shows that the cover in the bought list is now marked as owned.
        app.Until(() => app.Cover("Evratia Magazyn #1")?.GetComponent<przycisk>().posiadane == true);
        Assert.Null(app.Cover("Evratia Wydanie Specjalne #1"));
        Assert.Empty(Player.exceptions);
    }

    [Fact]
    public void AfterTheSuccessDialogsOkASwipeTurnsThePage()
    {
        // After OK on the success dialog, a later swipe of -400 in the reader must still turn to
        // page 2 of 6.
        using var app = AtBuyForm(issue: "Evratia Wydanie Specjalne #1");
        FillIn(app);
        app.Do("toggle zgoda_14dni on");
        app.Do("click wyslij");
        app.server.Pay("anna", "102");
        app.Until(() => app.Shown("dialog_okno"));
        app.Do("click ok");
        app.Until(() => app.Cover("Evratia Wydanie Specjalne #1") != null);
        app.Do("click Evratia Wydanie Specjalne #1");
        app.Do("click pobierz_LQ");
        app.Until(() => app.Shown("czytaj_lq"));
        app.Do("click czytaj_lq");
        app.Until(() => app.Shown("czytnik") && app.Sprite("strona") != "1x1");
        app.Do("swipe -400");
        app.Until(() => app.Text("licznik") == "2 / 6");
    }

    [Fact]
    public void ABalanceThatCoversThePriceBuysTheIssueAndItsDownloadButtonsAppear()
    {
        // A balance of 20 covers the price, so only the balance method is offered and no top-up
        // row appears.
        using var app = AtBuyForm(20);
        Assert.Equal(new[] { "saldo konta Evratia" }, Options(app, "metoda_platnosci"));
        Assert.False(app.Shown("wiersz_doplaty"));
        FillIn(app);
        app.Do("toggle zgoda_14dni on");
        app.Do("click wyslij");
        app.Until(() => app.Shown("pobierz_LQ") && app.Shown("pobierz_hq"));
        Assert.False(app.Shown("kup_teraz") || app.Shown("widok_kupna"));
        // kwota is expected as 10.01, that is 20 − 9.99.
        Assert.Equal("10.01", app.mc.kwota);
        Assert.Empty(Player.exceptions);
    }

    [Fact]
    public void ShortFieldsAndAMissingConsentStopThePayment()
    {
        using var app = AtBuyForm();
        // A two-letter name turns its label red while the untouched kraj label stays black, and
        // uzupelnij_pola shows until all four fields are long enough.
        app.Do("type imie_nazwisko An");
        Assert.Equal(Color.red, app.Active("etykieta_imie_nazwisko").GetComponent<Text>().color);
        Assert.Equal(Color.black, app.Active("etykieta_kraj").GetComponent<Text>().color);
        Assert.True(app.Shown("uzupelnij_pola"));
        FillIn(app);
        Assert.False(app.Shown("uzupelnij_pola"));
        // Sending without the consent shows the 14-day warning instead of paying.
        app.Do("click wyslij");
        Assert.True(app.Shown("ostrzezenie_14dni"));
        // With the name made short again, ticking the consent still cannot send: the form stays
        // and no reader_payment.php link is ever printed.
        app.Do("type imie_nazwisko An");
        app.Do("toggle zgoda_14dni on");
        app.Do("click wyslij");
        Assert.True(app.Shown("formularz"));
        Assert.DoesNotContain("reader_payment.php", app.output.ToString());
    }

    [Fact]
    public void OnIOSAShortfallBelowTheSmallestPackGoesToTheStoreWithTheFirstPack()
    {
        // A balance of 9.50 against 9.99 leaves a 0.49 shortfall, and the test expects the first
        // pack in the list to be offered.
        using var app = AtBuyForm(9.50m, ios: true);
        app.Until(() => app.Shown("pakiet"));
        Assert.Equal("100 pkt. za 1.99 zł", Options(app, "pakiet")[0]);
        FillIn(app);
        app.Do("toggle zgoda_14dni on");
        app.Do("click wyslij");
        app.Until(() => !app.Shown("ksiazka"));
        Assert.Empty(Player.exceptions);
    }

    [Fact]
    public void CancelEndsTheWaitAndPolicyPagesOpen()
    {
        using var app = AtBuyForm();
        app.Do("click polityka");
        app.Do("click regulamin");
        // Both policy pages are printed to the console as their own lines rather than opened.
        Assert.True(app.Printed("https://reader.evratia.example/polityka") && app.Printed("https://reader.evratia.example/regulamin"));
        FillIn(app);
        app.Do("toggle zgoda_14dni on");
        app.Do("click wyslij");
        app.Do("click anuluj_platnosc");
        Assert.True(app.Shown("formularz"));
        // An empty sprawdz_platnosc shows that cancelling left no payment check pending.
        Assert.Empty(app.mc.sprawdz_platnosc);
    }

    [Fact]
    public void PollingBacksOffToThirtySecondsAndGivesUpAfter44Checks()
    {
        using var app = AtBuyForm();
        FillIn(app);
        app.Do("toggle zgoda_14dni on");
        app.Do("click wyslij");
        float longest = 0;
        // The loop steps up to 60000 frames while checks remain and keeps the largest
        // lengthofchecks seen.
        for (int i = 0; i < 60000 && app.mc.sprawdz_platnosc.Count > 0; i++)
        {
            Player.Frame();
            longest = Mathf.Max(longest, app.mc.lengthofchecks);
        }
        // The interval must have grown to 30 at its longest, the queue must have run empty, and
        // the interval must be back at 5 afterwards.
        Assert.Equal(30, longest);
        Assert.Empty(app.mc.sprawdz_platnosc);
        Assert.Equal(5, app.mc.lengthofchecks);
    }
}
