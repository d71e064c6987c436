/*
 * Drives one book tile in a scrolling list: it shows the cover, tracks download progress and
 * ownership, and sends taps to the reader or to a details panel. Odpal loads the cover from base64
 * data, while Aktywuj sets the title and starts getImage to fetch the cover over the network. Both
 * attach pointer down/up triggers, and FixedUpdate times each press to tell a tap from a hold.
 * FixedUpdate also polls main_control's download tables to move a progress panel and pick a badge.
 * setBookOwn and ogarnij_posiadane_sciagniete compare the stored folder values in main_control
 * against the expected chk_* values to set the demo/lq/hq "downloaded" flags and posiadane. Start
 * must run before FixedUpdate or getImage's completion, because both read mc.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.IO;
using System;
using System.Text;
using System.Security.Cryptography;

public class przycisk : MonoBehaviour {

    /// <summary>
    /// Badge sprites assigned as overrideSprite of ikona. FixedUpdate shows the download sprite
    /// while downloading, otherwise hq over lq over demo.
    /// </summary>
    public Sprite ikonahq;
    public Sprite ikonalq;
    public Sprite ikonademo;
    public Sprite ikonadownload;

    /// <summary>
    /// tlo_przycisku is the placeholder background. getImage disables it once the cover arrives,
    /// and Odpal leaves it enabled.
    /// </summary>
    public Image okladka;
    public Image tlo_przycisku;
    public Text tekst;

    /// <summary>
    /// ikona carries the download/quality badge. ikona2 is shown by FixedUpdate exactly while
    /// posiadane is true.
    /// </summary>
    public Image ikona;
    public Image ikona2;

    /// <summary>
    /// Prefix for keys in mc.downloadList and mc.total_pages; the suffixes "0", "1" and "2" select
    /// a quality. An empty value turns off all download polling in FixedUpdate.
    /// </summary>
    public string link_s;

    /// <summary>
    /// Hold threshold in seconds: a release before 0.2 s is a tap, and reaching it on panel 2
    /// counts as a hold.
    /// </summary>
    private float countTime = 0.2f;

    public GameObject download_panel;

    /// <summary>
    /// Starts true, so the first FixedUpdate that finds no download-list entry takes the "finished"
    /// branch once. That hides the progress panel and refreshes the ownership/download flags.
    /// </summary>
    public bool downloading = true;

    public GameObject bp;

    /// <summary>
    /// Tile mode: 1 jumps straight to view 1 on any tap, and 2 enables hold timing and the
    /// reader/details choice in Jump.
    /// </summary>
    public int panel;

    /// <summary>
    /// Expected folder values per quality (0 demo, 1 lq, 2 hq). They are compared through Md5Sum
    /// with what main_control stores for each folder.
    /// </summary>
    private string chk_demo = "1";
    private string chk_hq = "1";
    private string chk_lq = "1";

    public string cena_info ;

    /// <summary>
    /// Quality handed to the reader in Jump. Once non-empty it is never overwritten by
    /// ogarnij_posiadane_sciagniete, so a setQuality call or the first match found wins.
    /// </summary>
    private string quality2 = "";

    private int BookOwned;

 

    /// <summary>
    /// Each call adds one more BannerJump listener to the Button, so repeated calls make one click
    /// jump several times.
    /// </summary>
    public void setLink_okladki(string l)
    {
        link_okladki = l;
        gameObject.GetComponent<Button>().onClick.AddListener(BannerJump);
    }
    /// <summary>
    /// setBookOwn overwrites all three expected values, so these setters only matter when called
    /// after it.
    /// </summary>
    public void setCHK_demo(string c)
    {
        chk_demo = c;
    }
    public void setCHK_hq(string c)
    {
        chk_hq = c;
    }
    public void setCHK_lq(string c)
    {
        chk_lq = c;
    }

    /// <summary>
    /// Ownership flag. ogarnij_posiadane_sciagniete only ever raises it, while setBookOwn sets it
    /// from BookOwned.
    /// </summary>
    public bool posiadane;
    private bool sciagniete_demo;
    private bool sciagniete_lq;
    private bool sciagniete_hq;
    private bool isitdown;
    /// <summary>
    /// Seconds the pointer has been held. It only grows on panel 2, so on other panels every
    /// release is treated as a tap.
    /// </summary>
    private float countTime_down;
    private string opis;
    private string cena;

    /// <summary>
    /// Cached in Start and read by FixedUpdate and getImage; other methods look main_control up
    /// again themselves.
    /// </summary>
    private main_control mc;

    void Start()
    {
        mc= gameObject.GetComponentInParent<main_control>();
        // Forces unit scale, so a tile parented under a scaled layout does not inherit a stray
        // scale.
        gameObject.GetComponent<RectTransform>().localScale = new Vector3(1,1,1);

        BookOwned = 0;
    }

    /// <summary>
    /// Points the tile's FixScrollRectWEBGL at the nearest parent ScrollRect. It needs that parent
    /// to exist when called.
    /// </summary>
    public void setMainScroll()
    {
        gameObject.GetComponent<FixScrollRectWEBGL>().MainScroll=gameObject.GetComponentInParent<ScrollRect>();
    }

    /// <summary>
    /// Key into mc.doIneedAnUpdate, which FixedUpdate indexes whenever link_s is non-empty. It is
    /// also passed to jump and BookPanel.
    /// </summary>
    public string link_do_wejscia;
    public string artykul_id;
    private string link_okladki;


    /// <summary>
    /// Banner-style setup. The cover comes from base64 image data, and the thumbnail address is
    /// built from apid and link for later use.
    /// </summary>
    public void Odpal(string base64obrazek,int numer,string link, string apid)
    {
        tlo_przycisku.enabled = true;

        byte[] pngBytes = System.Convert.FromBase64String(base64obrazek);
        // LoadImage resizes the 2x2 placeholder texture to the decoded image's real size.
        Texture2D tex = new Texture2D(2,2, TextureFormat.ARGB32, false);
        tex.LoadImage(pngBytes);
        // Pivot (0,0) puts the sprite's origin at its bottom-left corner and covers the whole
        // texture.
        okladka.sprite = Sprite.Create(tex, new Rect(0,0,tex.width,tex.height),new Vector2(0,0));
        okladka.gameObject.SetActive(true);
        gameObject.GetComponent<Button>().targetGraphic = okladka;

        // A new EventTrigger is added on every call, so calling Odpal or Aktywuj twice doubles the
        // press handling.
        EventTrigger trigger = gameObject.GetComponent<Button>().gameObject.AddComponent<EventTrigger>();
        EventTrigger.Entry entry1 = new EventTrigger.Entry();
        entry1.eventID = EventTriggerType.PointerDown;
        entry1.callback.AddListener((data) => { OnPointerDown((PointerEventData)data); });
        trigger.triggers.Add(entry1);

        EventTrigger.Entry entry2 = new EventTrigger.Entry();
        entry2.eventID = EventTriggerType.PointerUp;
        entry2.callback.AddListener((data) => { OnPointerUp((PointerEventData)data); });
        trigger.triggers.Add(entry2);

        link_okladki = "https://reader.example/thumbnail/" + apid + "/" + link;
        Debug.Log("https://reader.example/thumbnail/" + apid + "/" + link);
        link_do_wejscia = apid;
    }


    /// <summary>
    /// List-tile setup: a is the cover address, b the title, c the entry link, p the panel mode and
    /// cena the price text later shown by BookPanel.
    /// </summary>
    public void Aktywuj(string a, string b, string c, int p ,string cena)
    {
        cena_info = cena;
        link_okladki = a;
        tek = b;
        link_do_wejscia = c;
        panel = p;
        tekst.text = tek;

        tlo_przycisku.enabled = true;
        // The cover stays hidden behind the background until getImage succeeds.
        okladka.gameObject.SetActive(false);

        StartCoroutine(getImage());

        EventTrigger trigger = gameObject.GetComponent<Button>().gameObject.AddComponent<EventTrigger>();
        EventTrigger.Entry entry1 = new EventTrigger.Entry();
        entry1.eventID = EventTriggerType.PointerDown;
        entry1.callback.AddListener((data) => { OnPointerDown((PointerEventData)data); });
        trigger.triggers.Add(entry1);

        EventTrigger.Entry entry2 = new EventTrigger.Entry();
        entry2.eventID = EventTriggerType.PointerUp;
        entry2.callback.AddListener((data) => { OnPointerUp((PointerEventData)data); });
        trigger.triggers.Add(entry2);
        // Builds its keys from artykul_id and numer and compares against the chk_* values, which
        // setBookOwn supplies.
        ogarnij_posiadane_sciagniete();
    }

    /// <summary>
    /// A press only starts timing when the parent drag script has not locked input, so drags do not
    /// become taps.
    /// </summary>
    public void OnPointerDown(PointerEventData data)
    {
        Debug.Log("FAFAFU)");

        if (!GetComponentInParent<DragVsClickScriptWEBGL>().draglock)
        {
            countTime_down = 0;
            isitdown = true;
        }
    }

    public void OnPointerUp(PointerEventData data)
    {
        if (!GetComponentInParent<DragVsClickScriptWEBGL>().draglock)
        {
            // Example: released after 0.1 s, below 0.2, so Jump(true) runs as a tap. A hold on
            // panel 2 has already cleared isitdown, so no second jump happens.
            if (countTime_down < countTime && isitdown)
            {
                Jump(true);
            }
            isitdown = false;
        }
    }

    /// <summary>
    /// Runs hold timing, download polling and badge selection on each fixed step.
    /// </summary>
    private void FixedUpdate()
    {
        if (isitdown)
        {
            // A drag that starts mid-press cancels it, so neither the tap nor the hold fires.
            if (GetComponentInParent<DragVsClickScriptWEBGL>().draglock) { isitdown = false; countTime_down = 0; }

            if (panel == 2)
            {
                // Example: with a fixed step of 0.02 s, ten steps reach 0.2 and Jump(false) opens
                // the details panel while the finger is still down.
                countTime_down += Time.deltaTime;
                if (countTime_down >= countTime)
                {
                    Jump(false);
                    isitdown = false;
                }
            }
        }
        if (link_s.Length > 0)
        {
            bool c = false;
            // Checks whether any quality of this book is still queued in main_control.
            if (mc.downloadList.ContainsKey(link_s + "0") || mc.downloadList.ContainsKey(link_s + "1") || mc.downloadList.ContainsKey(link_s + "2"))
            {
                int wszystkie = 0;
                int pozostale = 0;

                // Setting i to 3 ends the loop, so only the first queued quality in order 0, 1, 2
                // drives the progress bar.
                for (int i = 0; i < 3; i++)
                {
                    if (mc.downloadList.ContainsKey(link_s + i.ToString()))
                    {
                        wszystkie = mc.total_pages[link_s + i.ToString()];
                        // Count plus one keeps the page currently in progress counted as
                        // remaining.
                        pozostale = mc.downloadList[link_s + i.ToString()].Count + 1;
                        i = 3;
                    }
                }
                if (wszystkie == 0 && pozostale == 0)
                {
                    downloading = false;
                    if (download_panel != null)
                    {
                        download_panel.GetComponent<RectTransform>().anchorMin = new Vector2(0, 0);
                        download_panel.SetActive(false);
                    }
                    ogarnij_posiadane_sciagniete();
                }
                else
                {
                    downloading = true;
                    if (download_panel != null)
                    {
                        download_panel.SetActive(true);
                        // Progress is shown by moving the panel's bottom anchor. Example: 10 total
                        // pages and 3 queued give pozostale 4, so anchorMin.y = (10-4)/10 = 0.6.
                        download_panel.GetComponent<RectTransform>().anchorMin = new Vector2(0, (float)(wszystkie - pozostale) / wszystkie);
                    }
                }
            }
            else
            {
                // No queue entry while still marked downloading means a download just ended. The
                // panel is hidden, the flags are refreshed, and c records that the refresh already
                // happened this step.
                if (downloading)
                {
                    if (download_panel != null)
                    {
                        download_panel.GetComponent<RectTransform>().anchorMin = new Vector2(0, 0);
                        download_panel.SetActive(false);
                    }
                    downloading = false;
                    ogarnij_posiadane_sciagniete();
                    c = true;
                }
            }
            // main_control can ask for a refresh through this flag. It is honoured only when not
            // downloading, skips a second refresh if one ran above, and is cleared afterwards.
            if(mc.doIneedAnUpdate[link_do_wejscia] && !downloading)
            {
                Debug.Log("SZAP");
                if (!c)
                {
                    ogarnij_posiadane_sciagniete();
                }
                downloading = false;
                mc.doIneedAnUpdate[link_do_wejscia] = false;
            }
        }

        if (ikona2 != null)
        {
            if (posiadane)
            {
                ikona2.gameObject.SetActive(true);

            }
            else
            {
                ikona2.gameObject.SetActive(false);
            }
        }
        // Badge priority is download in progress, then hq, then lq, then demo; with none of these
        // the badge is hidden. Sprite and active state are only touched when they differ.
        if (ikona != null)
        {
            if (downloading)
            {
                if (!ikona.gameObject.activeSelf) { ikona.gameObject.SetActive(true); }
                if (ikona.gameObject.GetComponent<Image>().overrideSprite != ikonadownload)
                {
                    ikona.gameObject.GetComponent<Image>().overrideSprite = ikonadownload;
                }
            }
            else
            {
                if (sciagniete_hq)
                {
                    if (!ikona.gameObject.activeSelf) { ikona.gameObject.SetActive(true); }
                    if (ikona.gameObject.GetComponent<Image>().overrideSprite != ikonahq)
                    {
                        ikona.gameObject.GetComponent<Image>().overrideSprite = ikonahq;
                    }
                }
                else
                {
                    if (sciagniete_lq)
                    {
                        if (!ikona.gameObject.activeSelf) { ikona.gameObject.SetActive(true); }
                        if (ikona.gameObject.GetComponent<Image>().overrideSprite != ikonalq)
                        {
                            ikona.gameObject.GetComponent<Image>().overrideSprite = ikonalq;
                        }
                    }
                    else
                    {
                        if (sciagniete_demo)
                        {
                            if (!ikona.gameObject.activeSelf) { ikona.gameObject.SetActive(true); }
                            if (ikona.gameObject.GetComponent<Image>().overrideSprite != ikonademo)
                            {
                                ikona.gameObject.GetComponent<Image>().overrideSprite = ikonademo;
                            }
                        }
                        else
                        {
                            ikona.gameObject.SetActive(false);
                        }
                    }

                }
            }
        }
    }

    /// <summary>
    /// Presets the reader quality. Because ogarnij_posiadane_sciagniete fills quality2 only when
    /// empty, this value takes precedence.
    /// </summary>
    public void setQuality(String qq)
    {
        quality2 = qq;
    }

    /// <summary>
    /// Recomputes the three downloaded flags and may raise posiadane. It uses main_control's folder
    /// and ownership tables, keyed by the full folder path.
    /// </summary>
    public void ogarnij_posiadane_sciagniete()
    {
        main_control mc_l = gameObject.GetComponentInParent<main_control>() as main_control;

        // quality is a shared field reused as the suffix for each of the three checks in turn.
        quality = "0";
        // Key form: persistentDataPath/bookdata/<stored id>/<artykul_id>_<numer>_<quality>, where
        // the stored id comes from PlayerPrefs and defaults to an empty string.
        if (mc_l.ksiazki_folders.ContainsKey((object)(Application.persistentDataPath + "/bookdata/" + PlayerPrefs.GetString("LID_" + SystemInfo.deviceUniqueIdentifier + "_id", "") + '/' + artykul_id + '_' + numer + '_' + quality)))
        {
            // A folder counts as downloaded when the Md5Sum of its stored value equals the Md5Sum
            // of the expected chk value.
            if (Md5Sum(mc_l.ksiazki_folders[(object)(Application.persistentDataPath + "/bookdata/" + PlayerPrefs.GetString("LID_" + SystemInfo.deviceUniqueIdentifier + "_id", "") + '/' + artykul_id + '_' + numer + '_' + quality)].ToString()).Equals(Md5Sum(chk_demo)))
            {
                sciagniete_demo = true;
                // Demo sets only its own flag and leaves ownership unchanged.
                if (quality2.Length == 0) { quality2 = "0"; }
            }
            else { sciagniete_demo = false; }
        }
        else { sciagniete_demo = false; }

        // For lq and hq a matching folder means both downloaded and owned. Otherwise ownership
        // falls back to the ownership table, where only the string "1" counts.
        quality = "1";
        if (mc_l.ksiazki_folders.ContainsKey((object)(Application.persistentDataPath + "/bookdata/" + PlayerPrefs.GetString("LID_" + SystemInfo.deviceUniqueIdentifier + "_id", "") + '/' + artykul_id + '_' + numer + '_' + quality)))
        {
            if (Md5Sum(mc_l.ksiazki_folders[(object)(Application.persistentDataPath + "/bookdata/" + PlayerPrefs.GetString("LID_" + SystemInfo.deviceUniqueIdentifier + "_id", "") + '/' + artykul_id + '_' + numer + '_' + quality)].ToString()).Equals(Md5Sum(chk_lq)))
            {
                if (quality2.Length == 0) { quality2 = "1"; }
                sciagniete_lq = true;
                posiadane = true;
            }
            else
            {
                sciagniete_lq = false;
                if (mc_l.ksiazki_ownership.ContainsKey((object)(Application.persistentDataPath + "/bookdata/" + PlayerPrefs.GetString("LID_" + SystemInfo.deviceUniqueIdentifier + "_id", "") + '/' + artykul_id + '_' + numer + '_' + quality)))
                {
                    if (mc_l.ksiazki_ownership[(object)(Application.persistentDataPath + "/bookdata/" + PlayerPrefs.GetString("LID_" + SystemInfo.deviceUniqueIdentifier + "_id", "") + '/' + artykul_id + '_' + numer + '_' + quality)].ToString().Equals("1"))
                    {
                        posiadane = true;
                    }
                    else { if (!posiadane) { posiadane = false; } }
                }
                else { if (!posiadane) { posiadane = false; } }
            }
        }
        else
        {
            sciagniete_lq = false;
            if (mc_l.ksiazki_ownership.ContainsKey((object)(Application.persistentDataPath + "/bookdata/" + PlayerPrefs.GetString("LID_" + SystemInfo.deviceUniqueIdentifier + "_id", "") + '/' + artykul_id + '_' + numer + '_' + quality)))
            {
                if (mc_l.ksiazki_ownership[(object)(Application.persistentDataPath + "/bookdata/" + PlayerPrefs.GetString("LID_" + SystemInfo.deviceUniqueIdentifier + "_id", "") + '/' + artykul_id + '_' + numer + '_' + quality)].ToString().Equals("1"))
                {
                    posiadane = true;
                }
                else { if (!posiadane) { posiadane = false; } }
            }
            else { if (!posiadane) { posiadane = false; } }
        }

        // hq is checked last. Its quality2 candidate "2" is only used if demo and lq did not match
        // and no quality was preset.
        quality = "2";
        if (mc_l.ksiazki_folders.ContainsKey((object)(Application.persistentDataPath + "/bookdata/" + PlayerPrefs.GetString("LID_" + SystemInfo.deviceUniqueIdentifier + "_id", "") + '/' + artykul_id + '_' + numer + '_' + quality)))
        {
            if (Md5Sum(mc_l.ksiazki_folders[(object)(Application.persistentDataPath + "/bookdata/" + PlayerPrefs.GetString("LID_" + SystemInfo.deviceUniqueIdentifier + "_id", "") + '/' + artykul_id + '_' + numer + '_' + quality)].ToString()).Equals(Md5Sum(chk_hq)))
            {
                if (quality2.Length == 0) { quality2 = "2"; }
                sciagniete_hq = true;
                posiadane = true;
            }
            else
            {
                sciagniete_hq = false;
                if (mc_l.ksiazki_ownership.ContainsKey((object)(Application.persistentDataPath + "/bookdata/" + PlayerPrefs.GetString("LID_" + SystemInfo.deviceUniqueIdentifier + "_id", "") + '/' + artykul_id + '_' + numer + '_' + quality)))
                {
                    if (mc_l.ksiazki_ownership[(object)(Application.persistentDataPath + "/bookdata/" + PlayerPrefs.GetString("LID_" + SystemInfo.deviceUniqueIdentifier + "_id", "") + '/' + artykul_id + '_' + numer + '_' + quality)].ToString().Equals("1"))
                    {
                        posiadane = true;
                    }
                    else { if (!posiadane) { posiadane = false; } }
                }
                else { if (!posiadane) { posiadane = false; } }
            }
        }
        else
        {
            sciagniete_hq = false;
            if (mc_l.ksiazki_ownership.ContainsKey((object)(Application.persistentDataPath + "/bookdata/" + PlayerPrefs.GetString("LID_" + SystemInfo.deviceUniqueIdentifier + "_id", "") + '/' + artykul_id + '_' + numer + '_' + quality)))
            {
                if (mc_l.ksiazki_ownership[(object)(Application.persistentDataPath + "/bookdata/" + PlayerPrefs.GetString("LID_" + SystemInfo.deviceUniqueIdentifier + "_id", "") + '/' + artykul_id + '_' + numer + '_' + quality)].ToString().Equals("1"))
                {
                    posiadane = true;
                }
                else { if (!posiadane) { posiadane = false; } }
            }
            else { if (!posiadane) { posiadane = false; } }
        }

    }

    private string tek;
    public string numer;
    private string quality;

    /// <summary>
    /// Click handler added by setLink_okladki. It always opens view 1, whatever the panel mode.
    /// </summary>
    public void BannerJump()
    {
        gameObject.GetComponentInParent<main_control>().jump(1, link_do_wejscia, artykul_id, numer);
    }

    /// <summary>
    /// ignore is true for a tap and false for a hold.
    /// </summary>
    public void Jump(bool ignore)
    {
        if (panel == 1)
        {
            gameObject.GetComponentInParent<main_control>().jump(1, link_do_wejscia, artykul_id, numer);
        }else if (panel == 2)
        {
            // Refreshes flags first, so the decision uses current disk/download state.
            ogarnij_posiadane_sciagniete();

            // A hold always opens the details panel. A tap opens the reader only when some quality
            // is downloaded; otherwise it also opens the details panel, whether or not the book is
            // owned.
            if (!posiadane && !ignore)
            {
                bp.GetComponent<BookPanel>().Setup(tek, opis, link_okladki, link_do_wejscia, artykul_id, numer, gameObject, cena_info);
                bp.GetComponent<BookPanel>().SetupBoole(sciagniete_demo, sciagniete_lq, sciagniete_hq, posiadane);
            }
            else
            {
                if (!ignore || (!sciagniete_lq && !sciagniete_demo && !sciagniete_hq))
                {
                    bp.GetComponent<BookPanel>().Setup(tek, opis, link_okladki, link_do_wejscia, artykul_id, numer, gameObject, cena_info);
                    bp.GetComponent<BookPanel>().SetupBoole(sciagniete_demo, sciagniete_lq, sciagniete_hq, posiadane);
                }
                else
                {
                    // Opens the reader with quality2, which the refresh above may just have set.
                    gameObject.GetComponentInParent<main_control>().jump(2, link_do_wejscia, artykul_id, numer, quality2);
                }
            }
        }
    }

    /// <summary>
    /// Fetches the cover from link_okladki. On error the tile puts itself back into main_control's
    /// thumbnail queue for a retry.
    /// </summary>
    public IEnumerator getImage()
    {
        Debug.Log(link_okladki);

        using (WWW www = new WWW(link_okladki))
        {
            // Suspends until the request ends, so the code below runs in a later frame.
            yield return www;

            if (www.isDone)
            {
                if (www.error != null)
                {
                    mc.kolejka_downloadu_miniatur.Enqueue(this);
                    // NoCurrentDownload is set on both outcomes, which frees main_control to start
                    // the next thumbnail.
                    mc.NoCurrentDownload = true;
                }
                else
                {
                    tlo_przycisku.enabled = false;
                    Texture2D tex = www.texture;
                    okladka.sprite = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0, 0));
                    okladka.gameObject.SetActive(true);
                    this.gameObject.GetComponent<Button>().targetGraphic = okladka;
                    mc.NoCurrentDownload = true;
                }
            }
        }

    }

    /// <summary>
    /// Stores book metadata and the expected values, then derives flags from folders that actually
    /// exist on disk. k of 0 means not owned, and any other value means owned.
    /// </summary>
    public void setBookOwn(int k,string op,string ce,string chs_demo, string nr,string a_id,string chs_lq,string chs_hq,GameObject b)
    {
        opis = op;
        cena = ce;
        BookOwned = k;
        bp = b;
        chk_demo = chs_demo;
        chk_lq = chs_lq;
        chk_hq = chs_hq;
        numer = nr;
        artykul_id= a_id;
        // Flags are cleared first, so a folder that is missing or does not match leaves them
        // false.
        sciagniete_lq = false;
        sciagniete_hq = false;
        sciagniete_demo = false;

        if (System.IO.Directory.Exists(Application.persistentDataPath + "/bookdata/" + PlayerPrefs.GetString("LID_" + SystemInfo.deviceUniqueIdentifier + "_id", "") + '/' + artykul_id + '_' + numer + '_' + "0"))
        {
            string fold = artykul_id + '_' + numer + '_' + "0";
            main_control mc = gameObject.GetComponentInParent<main_control>() as main_control;
            // StartCoroutine runs checkForValidFiles only up to its first yield before the table
            // is read on the next line.
            StartCoroutine(mc.checkForValidFiles(fold, false));
            // A null stored value skips the hash check, leaving the flag false.
            if (mc.ksiazki_folders[(object)(Application.persistentDataPath + "/bookdata/" + PlayerPrefs.GetString("LID_" + SystemInfo.deviceUniqueIdentifier + "_id", "") + '/' + fold)] != null)
            {
                if (Md5Sum(mc.ksiazki_folders[(object)(Application.persistentDataPath + "/bookdata/" + PlayerPrefs.GetString("LID_" + SystemInfo.deviceUniqueIdentifier + "_id", "") + '/' + fold)].ToString()).Equals(Md5Sum(chk_demo)))
                {
                    sciagniete_demo = true;
                }
                else { sciagniete_demo = false; }
            }
        }
        // For a book that is not owned, the lq and hq folders are deleted recursively with all
        // contents, while the demo folder is kept.
        if (BookOwned == 0)
        {
            sciagniete_lq = false;
            sciagniete_hq = false;
            posiadane = false;

            if (System.IO.Directory.Exists(Application.persistentDataPath + "/bookdata/" + PlayerPrefs.GetString("LID_" + SystemInfo.deviceUniqueIdentifier + "_id", "") + '/' + artykul_id + '_' + numer + '_' + "1"))
            {
                System.IO.Directory.Delete(Application.persistentDataPath + "/bookdata/" + PlayerPrefs.GetString("LID_" + SystemInfo.deviceUniqueIdentifier + "_id", "") + '/' + artykul_id + '_' + numer + '_' + "1", true);
            }
            if (System.IO.Directory.Exists(Application.persistentDataPath + "/bookdata/" + PlayerPrefs.GetString("LID_" + SystemInfo.deviceUniqueIdentifier + "_id", "") + '/' + artykul_id + '_' + numer + '_' + "2"))
            {
                System.IO.Directory.Delete(Application.persistentDataPath + "/bookdata/" + PlayerPrefs.GetString("LID_" + SystemInfo.deviceUniqueIdentifier + "_id", "") + '/' + artykul_id + '_' + numer + '_' + "2", true);
            }
        }
        else
        {
            // For an owned book, lq and hq are checked the same way as demo.
            posiadane = true;
            sciagniete_lq = false;
            sciagniete_hq = false;

            if (System.IO.Directory.Exists(Application.persistentDataPath + "/bookdata/" + PlayerPrefs.GetString("LID_" + SystemInfo.deviceUniqueIdentifier + "_id", "") + '/' + artykul_id + '_' + numer + '_' + "1"))
            {
                string fold = artykul_id + '_' + numer + '_' + "1";
                main_control mc = gameObject.GetComponentInParent<main_control>() as main_control;
                StartCoroutine(mc.checkForValidFiles(fold, false));
                if (mc.ksiazki_folders[(object)(Application.persistentDataPath + "/bookdata/" + PlayerPrefs.GetString("LID_" + SystemInfo.deviceUniqueIdentifier + "_id", "") + '/' + fold)] != null)
                {
                    if (Md5Sum(mc.ksiazki_folders[(object)(Application.persistentDataPath + "/bookdata/" + PlayerPrefs.GetString("LID_" + SystemInfo.deviceUniqueIdentifier + "_id", "") + '/' + fold)].ToString()).Equals(Md5Sum(chk_lq)))
                    {
                        sciagniete_lq = true;
                    }
                    else { sciagniete_lq = false; }
                }
            }
            if (System.IO.Directory.Exists(Application.persistentDataPath + "/bookdata/" + PlayerPrefs.GetString("LID_" + SystemInfo.deviceUniqueIdentifier + "_id", "") + '/' + artykul_id + '_' + numer + '_' + "2"))
            {
                string fold = artykul_id + '_' + numer + '_' + "2";
                main_control mc = gameObject.GetComponentInParent<main_control>() as main_control;
                StartCoroutine(mc.checkForValidFiles(fold, false));
                if (mc.ksiazki_folders[(object)(Application.persistentDataPath + "/bookdata/" + PlayerPrefs.GetString("LID_" + SystemInfo.deviceUniqueIdentifier + "_id", "") + '/' + fold)] != null)
                {
                    if (Md5Sum(mc.ksiazki_folders[(object)(Application.persistentDataPath + "/bookdata/" + PlayerPrefs.GetString("LID_" + SystemInfo.deviceUniqueIdentifier + "_id", "") + '/' + fold)].ToString()).Equals(Md5Sum(chk_hq)))
                    {
                        sciagniete_hq = true;
                    }
                    else { sciagniete_hq = false; }
                }
            }
        }

    }

    private void CheckForDownload()
    {
        
    } //CheckForDownload
    /// <summary>
    /// Returns the MD5 of the UTF-8 bytes as 32 lowercase hex characters. A null input returns a
    /// fixed marker string that never matches a real hash.
    /// </summary>
    public string Md5Sum(string strToEncrypt)
    {
        if (strToEncrypt == null) { return "nochybanie :("; }
        System.Text.UTF8Encoding ue = new System.Text.UTF8Encoding();
        byte[] bytes = ue.GetBytes(strToEncrypt);

           // hash bytes
           System.Security.Cryptography.MD5CryptoServiceProvider md5 = new System.Security.Cryptography.MD5CryptoServiceProvider();
        byte[] hashBytes = md5.ComputeHash(bytes);
        md5.Dispose();

            // Convert the hash bytes to a string (base 16)
            string hashString = "";

        for (int i = 0; i < hashBytes.Length; i++)
        {
            // Each byte becomes two hex digits: 10 gives "a", padded to "0a".
            hashString += System.Convert.ToString(hashBytes[i], 16).PadLeft(2, '0');
        }

        // Sixteen bytes already give 32 characters, so this padding changes nothing.
        return hashString.PadLeft(32, '0');
    } //Md5Sum

    public void blurImage()
    {
        // Halves the cover's RGB tint at full alpha; UnblurImage restores the white tint.
        okladka.color = new Color(0.5f, 0.5f, 0.5f, 1);
    }

    public void UnblurImage()
    {
        okladka.color = Color.white;
    }

    /// <summary>
    /// Sets the badge directly: 1 hq, 2 lq, 3 demo, any other value hides it. On the next fixed
    /// step, FixedUpdate derives the badge again from the status flags.
    /// </summary>
    public void setIkona(int i)
    {
        if (i == 1)
        {
            ikona.gameObject.GetComponent<Image>().overrideSprite = ikonahq;
            ikona.gameObject.SetActive(true);
        }
        else
        {
            if (i == 2)
            {
                ikona.gameObject.GetComponent<Image>().overrideSprite = ikonalq;
                ikona.gameObject.SetActive(true);
            }
            else
            {
                if (i == 3)
                {
                    ikona.gameObject.GetComponent<Image>().overrideSprite = ikonademo;
                    ikona.gameObject.SetActive(true);
                }
                else
                {
                    ikona.gameObject.SetActive(false);
                }
            }
        }


        // ikona2 is shown only for 4, so the values 1 to 3 hide it.
        if (i == 4)
        {
            ikona2.gameObject.SetActive(true);
        }
        else
        {
            ikona2.gameObject.SetActive(false);
        }
    }
}
