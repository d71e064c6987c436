// Builds, in code, the objects that the scripts look up (there is no Unity scene file here): only the components and
// children that the code reads, blank placeholder sprites, and the few handlers that no script wires.
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;

/// <summary>
/// Each object the scripts read gets a fixed index in main_control.obiekty or przyciski, or in a
/// component's own fields and arrays, and that index is what ties it to the code reading that slot.
/// </summary>
public static class Scene
{
    /// <summary>
    /// One 1x1 sprite, shared by every Picture and by the four icon sprites of the cover prefab;
    /// its rect covers the whole texture.
    /// </summary>
    static readonly Sprite blank = Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), Vector2.zero);

    /// <summary>
    /// Creates a named node under parent, or a root when parent is null (the canvas and the prefab
    /// roots); the stub's GameObject constructor already adds the RectTransform that Stretch reads.
    /// </summary>
    static GameObject Node(string name, GameObject parent, bool active = true)
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent?.transform);
        go.SetActive(active);
        return go;
    }

    /// <summary>
    /// Anchors 0 to 1 make the stub's rect the parent's size plus sizeDelta: under a 720x1280
    /// parent with sizeDelta zero it is 720x1280, while the default 0.5 anchors give anchorMax -
    /// anchorMin = 0 and a size equal to sizeDelta, (0, 0).
    /// </summary>
    static GameObject Stretch(GameObject go)
    {
        var rt = go.GetComponent<RectTransform>();
        rt.anchorMin = Vector2.zero;
        rt.anchorMax = Vector2.one;
        return go;
    }

    static Text Label(string name, GameObject parent, string text, bool active = true)
    {
        var t = Node(name, parent, active).AddComponent<Text>();
        t.text = text;
        return t;
    }

    static Image Picture(string name, GameObject parent, bool active = true)
    {
        var i = Node(name, parent, active).AddComponent<Image>();
        i.sprite = blank;
        return i;
    }

    /// <summary>
    /// A button is an Image with the blank sprite plus a Button; a caption child named name_tekst
    /// is added only when label is not null, which Banner and Download use to get bare buttons.
    /// </summary>
    static Button Press(string name, GameObject parent, string label, bool active = true)
    {
        var b = Picture(name, parent, active).gameObject.AddComponent<Button>();
        if (label != null) Label(name + "_tekst", b.gameObject, label);
        return b;
    }

    /// <summary>
    /// The caption is a sibling created just before the field and handed back through labelText, so
    /// the buy form can keep it in teksty; the login form discards it.
    /// </summary>
    static InputField Field(string name, GameObject parent, string label, out Text labelText)
    {
        labelText = Label("etykieta_" + name, parent, label);
        return Node(name, parent).AddComponent<InputField>();
    }

    /// <summary>
    /// Every slot starts null, and a slot not assigned below stays null.
    /// </summary>
    static T[] Slots<T>(int n) => new T[n];

    /// <summary>
    /// Only creates and wires objects; no Start runs until the player loop steps a frame, so the
    /// arrays are complete before any script's Start.
    /// </summary>
    public static GameObject Build()
    {
        var canvas = Node("canvas", null);
        canvas.AddComponent<CanvasScaler>();
        var mc = canvas.AddComponent<main_control>();
        // o and p are main_control's own arrays, so each o[i] and p[i] written below fills its
        // slot directly.
        var o = mc.obiekty = Slots<GameObject>(48);
        var p = mc.przyciski = Slots<Button>(22);
        o[32] = Stretch(Node("ekran", canvas));

        // Home: banners, the title list under them.
        o[5] = Stretch(Node("strona_glowna", canvas));
        p[11] = Banner("baner1", o[5]);
        p[12] = Banner("baner2", o[5]);
        o[18] = Stretch(Node("lista_tytulow", o[5]));
        o[4] = Stretch(ScrollList("tytuly_przewijane", o[18]));

        // A title's issues.
        o[6] = Stretch(Node("wydania", canvas, false));
        var a6 = o[6].AddComponent<animate>();
        a6.speed = 3;
        a6.sc1 = Node("wydania_sc1", o[6]);
        a6.sc2 = Node("wydania_sc2", o[6]);
        o[8] = Stretch(ScrollList("wydania_przewijane", o[6]));

        // Prefabs (assets, not in the scene until instantiated).
        o[3] = CoverPrefab();
        // Prefab roots have no parent and are marked as assets, so activeInHierarchy is false and
        // their scripts get no Start or Update; a copy made by Instantiate is not an asset and
        // runs normally.
        o[36] = Stretch(Node("grupa", null));
        o[36].AddComponent<content_middle>();
        o[36].AddComponent<GridLayoutGroup>();
        Player.Asset(o[36]);
        o[37] = Node("naglowek", null);
        Label("naglowek_tekst", o[37], "");
        Player.Asset(o[37]);

        BuildReader(mc);
        BuildBookPanel(mc);

        // Top bar, menu, messages, overlays.
        p[5] = Press("wstecz", canvas, "WSTECZ", false);
        p[4] = Press("uzytkownik", canvas, "");
        p[10] = Press("offline", canvas, "PONÓW POŁĄCZENIE", false);
        p[21] = Press("zamknij_aplikacje", canvas, "ZAMKNIJ");
        o[24] = Node("menu", canvas, false);
        p[6] = Press("zamknij_menu", o[24], "ZAMKNIJ MENU");
        p[7] = Press("biblioteka", o[24], "MOJA BIBLIOTEKA");
        p[8] = Press("pobrane", o[24], "POBRANE");
        p[14] = Press("profil", o[24], "PROFIL");
        p[20] = Press("zglos_blad", o[24], "ZGŁOŚ BŁĄD");
        p[9] = Press("wyloguj", o[24], "WYLOGUJ");
        o[23] = Label("status", canvas, "").gameObject;
        o[1] = Label("komunikat", canvas, "", false).gameObject;
        o[1].AddComponent<clear_me>();

        o[29] = Node("profil_panel", canvas, false);
        var profil = o[29].AddComponent<profil_controls>();
        profil.uzytkownik = Label("profil_uzytkownik", o[29], "");
        profil.saldo = Label("profil_saldo", o[29], "");
        // close_me hides o[29] and clears touchobstructed.
        Press("zamknij_profil", o[29], "ZAMKNIJ").onClick.AddListener(profil.close_me);

        o[28] = Node("dialog", canvas);
        var info = o[28].AddComponent<InfoDynks>();
        info.p0 = Node("dialog_okno", o[28], false);
        // tak and ok are wired here, while b1_2 is only stored: InfoDynks.Start adds Zamknij to it
        // and Odlacz to b1_1.
        Press("tak", info.p0, "ZAMKNIJ APLIKACJĘ").onClick.AddListener(info.Zamknij_Aplikacje);
        Press("ok", info.p0, "OK").onClick.AddListener(info.Udalosie);
        info.b1_2 = Press("zamknij_dialog", info.p0, "ZAMKNIJ");
        // p1 lies inside p0, so it shows only while p0 is active too, as showOdlacz arranges.
        info.p1 = Node("odlaczanie", info.p0, false);
        Label("odlaczanie_tekst", info.p1, "Konto jest używane na zbyt wielu urządzeniach.");
        info.b1_1 = Press("odlacz", info.p1, "ODŁĄCZ URZĄDZENIA");
        // p2 hangs from the dialog node, not from p0, so showUpdateBlock shows it without the
        // window.
        info.p2 = Node("aktualizacja", o[28], false);
        Label("aktualizacja_tekst", info.p2, "Ta wersja aplikacji nie jest już obsługiwana. Zaktualizuj aplikację.");

        o[33] = Node("pierwsze_uruchomienie", canvas, false);
        Label("pierwsze_uruchomienie_tekst", o[33], "Witaj w czytniku Evratia!");
        p[15] = Press("zamknij_info", o[33], "OK");

        // Login box with its register and recovery panels.
        o[0] = Node("logowanie", canvas);
        o[26] = Node("formularz_logowania", o[0]);
        // inputs[0] is the login field and inputs[1] the password; their captions are discarded.
        mc.inputs = new[] { Field("login", o[26], "Login", out _), Field("haslo", o[26], "Hasło", out _) };
        p[1] = Press("zaloguj", o[26], "ZALOGUJ");
        p[2] = Press("zarejestruj", o[26], "ZAŁÓŻ KONTO");
        p[3] = Press("odzyskaj", o[26], "NIE PAMIĘTAM HASŁA");
        o[25] = SidePanel("rejestracja", o, "Załóż konto na stronie reader.evratia.example.");
        o[27] = SidePanel("odzyskiwanie", o, "Hasło odzyskasz na stronie reader.evratia.example.");

        // Busy overlay and the start-up scan.
        o[13] = Picture("zajety", canvas, false).gameObject;
        o[19] = Node("skanowanie", canvas, false);
        o[20] = Label("skanowanie_tekst", o[19], "").gameObject;
        // The bar o[21] is stretched inside its background o[35], so its rect equals the
        // background's until its sizeDelta changes.
        o[34] = Node("skanowanie_ramka", canvas, false);
        o[35] = Node("skanowanie_tlo_paska", canvas, false);
        o[21] = Stretch(Node("skanowanie_pasek", o[35]));
        return canvas;
    }

    /// <summary>
    /// The back button's lambda captures panel and the array o and reads o[26] only when clicked:
    /// it hides this panel and shows the login form again.
    /// </summary>
    static GameObject SidePanel(string name, GameObject[] o, string text)
    {
        var panel = Node(name, o[0], false);
        Label(name + "_tekst", panel, text);
        Press(name + "_powrot", panel, "POWRÓT").onClick.AddListener(() => { panel.SetActive(false); o[26].SetActive(true); });
        return panel;
    }

    /// <summary>
    /// Returns the content node, not the scroll object, so o[4] and o[8] are contents; the scroll
    /// object carries ScrollRect and DragVsClickScriptWEBGL.
    /// </summary>
    static GameObject ScrollList(string name, GameObject parent)
    {
        var scroll = Node(name, parent);
        scroll.AddComponent<ScrollRect>();
        scroll.AddComponent<DragVsClickScriptWEBGL>();
        return Node(name + "_zawartosc", scroll);
    }

    /// <summary>
    /// A bare button whose przycisk gets a hidden cover picture and a visible background.
    /// </summary>
    static Button Banner(string name, GameObject parent)
    {
        var b = Press(name, parent, null);
        var cover = b.gameObject.AddComponent<przycisk>();
        cover.okladka = Picture(name + "_okladka", b.gameObject, false);
        cover.tlo_przycisku = Picture(name + "_tlo", b.gameObject);
        return b;
    }

    /// <summary>
    /// Unlike Picture, the root's Image gets no sprite; the hq, lq, demo and download icon sprites
    /// all share the blank one, and the whole tree is an asset.
    /// </summary>
    static GameObject CoverPrefab()
    {
        var go = Node("okladka_przycisk", null);
        go.AddComponent<Image>();
        go.AddComponent<Button>();
        go.AddComponent<FixScrollRectWEBGL>();
        var cover = go.AddComponent<przycisk>();
        cover.okladka = Picture("okladka", go);
        cover.tlo_przycisku = Picture("tlo_przycisku", go);
        cover.tekst = Label("tekst", go, "");
        cover.ikona = Picture("ikona", go, false);
        cover.ikona2 = Picture("ikona2", go, false);
        cover.download_panel = Stretch(Node("download_panel", go, false));
        cover.ikonahq = cover.ikonalq = cover.ikonademo = cover.ikonadownload = blank;
        Player.Asset(go);
        return go;
    }

    /// <summary>
    /// The reader is a hidden child of the canvas; touch_control gets three page holders, centre
    /// o[47], left o[46] and right o[45], each with three hidden pages, plus the slider, arrows and
    /// bottom panel.
    /// </summary>
    static void BuildReader(main_control mc)
    {
        var o = mc.obiekty;
        o[7] = Stretch(Node("czytnik", mc.gameObject, false));
        var a7 = o[7].AddComponent<animate>();
        a7.speed = 3;
        a7.sc1 = Node("czytnik_sc1", o[7]);
        a7.sc2 = Node("czytnik_sc2", o[7]);
        var strony = Node("strony", o[7]);
        var touch = strony.AddComponent<touch_control>();
        touch.swipe_speed = 1;
        touch.speed_of_jump = 1.2f;
        o[47] = Node("strony_srodek", strony);
        o[46] = Node("strony_lewe", strony);
        o[45] = Node("strony_prawe", strony);
        o[10] = Page("strona", o[47]);
        o[39] = Page("strona_druga", o[47]);
        o[44] = Page("strona_pierwsza", o[47]);
        o[16] = Page("strona_poprzednia", o[46]);
        o[40] = Page("strona_poprzednia_druga", o[46]);
        o[42] = Page("strona_poprzednia_pierwsza", o[46]);
        o[17] = Page("strona_nastepna", o[45]);
        o[41] = Page("strona_nastepna_pierwsza", o[45]);
        o[43] = Page("strona_nastepna_druga", o[45]);
        touch.g = o[47];
        touch.g_left = o[46];
        touch.g_right = o[45];
        o[9] = Node("suwak", o[7]);
        touch.ss = o[9].AddComponent<Slider>();
        o[11] = Node("licznik", o[7], false);
        Label("licznik_tekst", o[11], "");
        touch.leftklik = Press("w_lewo", o[7], "<");
        touch.rightklik = Press("w_prawo", o[7], ">");
        touch.bottom_panel = Node("dolny_panel", o[7]);
        touch.bottom_panel.AddComponent<clear_panel>();
        touch.bottom_panel.AddComponent<CanvasGroup>();
        touch.test = Label("test", o[7], "");
    }

    /// <summary>
    /// Pages start hidden and carry control_aspect on top of the blank Image.
    /// </summary>
    static GameObject Page(string name, GameObject holder)
    {
        var page = Picture(name, holder, false).gameObject;
        page.AddComponent<control_aspect>();
        return page;
    }

    /// <summary>
    /// The issue panel o[12] is a hidden child of the canvas; BookPanel gets a background, cover
    /// and description panels, a close button and a row bp.pa of action buttons, three of them
    /// download buttons.
    /// </summary>
    static void BuildBookPanel(main_control mc)
    {
        var o = mc.obiekty;
        o[12] = Node("ksiazka", mc.gameObject, false);
        var bp = o[12].AddComponent<BookPanel>();
        bp.bp = Picture("tlo_ksiazki", o[12]).gameObject;
        var okladkaPanel = Node("okladka_ksiazki", o[12]);
        bp.okladka = Picture("okladka_wydania", okladkaPanel);
        var opisPanel = Node("opis_ksiazki", o[12]);
        bp.tytul = Label("tytul", opisPanel, "");
        bp.scroll = Node("opis_scroll", opisPanel);
        bp.opis = Label("opis", bp.scroll, "");
        bp.sc = Node("opis_pasek", bp.scroll).AddComponent<Scrollbar>();
        bp.opis_zapasowy = Label("opis_zapasowy", opisPanel, "");
        bp.pa = Node("przyciski_ksiazki", o[12]);
        bp.zamknij = Press("zamknij", o[12], "ZAMKNIJ");
        bp.czytaj_online = Press("czytaj_online", bp.pa, "CZYTAJ ONLINE");
        bp.anuluj_download = Press("anuluj_download", bp.pa, "ANULUJ POBIERANIE");
        bp.czytaj_demo = Press("czytaj_demo", bp.pa, "CZYTAJ DEMO");
        bp.usun_demo = Press("usun_demo", bp.pa, "USUŃ DEMO");
        bp.czytaj_lq = Press("czytaj_lq", bp.pa, "CZYTAJ LQ");
        bp.czytaj_hq = Press("czytaj_hq", bp.pa, "CZYTAJ HQ");
        bp.kup_teraz = Press("kup_teraz", bp.pa, "KUP");
        bp.usun = Press("usun", bp.pa, "USUŃ");
        bp.pobierz_demo = Download("pobierz_demo", bp.pa, "POBIERZ DEMO");
        bp.pobierz_LQ = Download("pobierz_LQ", bp.pa, "POBIERZ LQ");
        bp.pobierz_hq = Download("pobierz_hq", bp.pa, "POBIERZ HQ");

        // The buy panel, inside the issue panel.
        o[22] = Node("kupno", o[12], false);
        bp.buybookpanel = o[22];
        var buy = o[22].AddComponent<BuyBookInformationPanel>();
        // Slots 4, 5 and 6 point at the issue panel's own cover panel, description panel and
        // button row rather than at new objects.
        var b = buy.Obiekty = Slots<GameObject>(14);
        b[4] = okladkaPanel;
        b[5] = opisPanel;
        b[6] = bp.pa;
        b[3] = Node("widok_kupna", o[22], false);
        b[0] = Node("formularz", b[3]);
        b[1] = Label("formularz_naglowek", b[3], "Dane do zamówienia").gameObject;
        b[8] = Node("formularz_zawartosc", b[0]);
        // teksty holds the price at 0, the balance at 1 and, through the out arguments, the
        // captions of the five fields at 2 to 6 in the same order as inputy.
        var t = buy.teksty = Slots<Text>(7);
        t[0] = Label("cena", b[8], "");
        t[1] = Label("saldo", b[8], "");
        buy.inputy = new[]
        {
            Field("imie_nazwisko", b[8], "Imię i nazwisko", out t[2]),
            Field("adres", b[8], "Adres", out t[3]),
            Field("miasto", b[8], "Miasto", out t[4]),
            Field("kod_pocztowy", b[8], "Kod pocztowy", out t[5]),
            Field("kraj", b[8], "Kraj", out t[6]),
        };
        b[13] = Node("dane_platnosci", b[8]);
        // dd[0] sits in row b[2] inside b[13], dd[1] directly in b[13], and dd[2] in row b[11],
        // which starts hidden.
        buy.dd = Slots<Dropdown>(3);
        b[2] = Node("wiersz_doplaty", b[13]);
        buy.dd[0] = Node("doplata", b[2]).AddComponent<Dropdown>();
        buy.dd[1] = Node("metoda_platnosci", b[13]).AddComponent<Dropdown>();
        b[11] = Node("wiersz_pakietu", b[8], false);
        b[12] = Node("wiersz_pakietu_opis", b[8], false);
        buy.dd[2] = Node("pakiet", b[11]).AddComponent<Dropdown>();
        buy.togle_14days = Node("zgoda_14dni", b[8]).AddComponent<Toggle>();
        Label("zgoda_14dni_tekst", buy.togle_14days.gameObject, "Zgadzam się na dostarczenie treści przed upływem 14 dni od zawarcia umowy.");
        // The fourth button stays null here because its parent b[9] is built below; it is filled
        // in after that.
        buy.Przyciski = new[]
        {
            Press("wyslij", b[8], "ZAPŁAĆ"),
            Press("polityka", b[8], "POLITYKA PRYWATNOŚCI"),
            Press("regulamin", b[8], "REGULAMIN"),
            null,
        };
        b[7] = Label("uzupelnij_pola", b[3], "Uzupełnij wszystkie pola.").gameObject;
        b[10] = Label("ostrzezenie_14dni", b[3], "Zaznacz zgodę na dostarczenie treści.", false).gameObject;
        b[10].AddComponent<clear_panel>();
        b[10].AddComponent<CanvasGroup>();
        b[9] = Node("oczekiwanie_na_platnosc", b[3], false);
        Label("oczekiwanie_tekst", b[9], "Oczekiwanie na potwierdzenie płatności...");
        buy.Przyciski[3] = Press("anuluj_platnosc", b[9], "ANULUJ");
    }

    /// <summary>
    /// The outer button, which BookPanel stores, has no caption; a child node carries a second
    /// Button and the download_button with its texts, icon, bar and animation images.
    /// </summary>
    static Button Download(string name, GameObject parent, string label)
    {
        var outer = Press(name, parent, null);
        var inner = Node(name + "_przycisk", outer.gameObject);
        inner.AddComponent<Button>();
        var d = inner.AddComponent<download_button>();
        d.Pobierz_text = Label(name + "_pobierz", inner, label);
        d.Pobieram_text = Label(name + "_pobieram", inner, "");
        d.Pobierz_icon = Picture(name + "_ikona", inner);
        d.Pobieram_pasek = Picture(name + "_pasek", inner);
        d.pobieram_animejszyn = Picture(name + "_animacja", inner);
        return outer;
    }
}
