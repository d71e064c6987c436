/*
 * Drives a checkout form for buying an item. SetValues loads the price and the available amount,
 * fills the payment dropdowns through generateThings and restores the buyer's saved details.
 * FixedUpdate keeps checking the five address fields and refreshes the layout through
 * HideChangeIOS whenever the payment method changes. SendPayment then starts either an in-app
 * purchase or a payment-token request as a coroutine on the parent main_control. Its
 * sprawdz_platnosc collection, keyed by the id in ai, marks a payment in progress, and TurnOn,
 * SendPayment and CancelPayment read or clear it.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Globalization;

public class BuyBookInformationPanel : MonoBehaviour {

    /// <summary>
    /// Last payment-method index seen by FixedUpdate; -1 matches no dropdown index, so setting it
    /// forces HideChangeIOS on the next step.
    /// </summary>
    public int old_value=-1;
    public GameObject[] Obiekty;
    public Button[] Przyciski;
    public Text[] teksty;
    public InputField[] inputy;
    public Dropdown[] dd;

    public float timeout;

    /// <summary>
    /// Offset from the first entry of the tier dropdown dd[2] to its index in the full tier arrays,
    /// set by generateThings; if the first three tiers are dropped it is 3, so dd[2] option 0 means
    /// tier 3.
    /// </summary>
    private int starting_i =-1;
    private float[] tiers = { 1.99f, 4.99f, 8.99f, 13.99f, 18.99f, 23.99f, 27.99f, 32.99f, 37.99f, 42.99f };
    /// <summary>
    /// Amount each point package covers, ascending, compared against the sum still due; index i
    /// lines up with tiers_real2, tiers3 and row i of innappID.
    /// </summary>
    private float[] tiers_real = { 1.00f, 3.00f, 5.00f, 8.00f, 11.00f, 13.50f, 16.00f, 19.00f, 21.50f, 24.50f };
    private string[] tiers_real2 = { "1.00", "3.0", "5.00", "8", "11", "13.5", "16", "19", "21.50", "24.5" };
    private string[] tiers2 = { "1.99", "4.99", "8.99", "13.99", "18.99", "23.99", "27.99", "32.99", "37.99", "42.99" };
    /// <summary>
    /// Labels shown in dd[2] for the tiers that are kept.
    /// </summary>
    private string[] tiers3 = { "100 pkt. za 1.99 zł", "300 pkt. za 4.99 zł", "500 pkt. za 8.99 zł", "800 pkt. za 13.99 zł", "1100 pkt. za 18.99 zł", "1350 pkt. za 23.99 zł", "1600 pkt. za 27.99 zł", "1900 pkt. za 32.99 zł", "2150 pkt. za 37.99 zł", "2450 pkt. za 42.99 zł" };
    private string[,] innappID = new string[10, 2] { { "1468248660", "YR00199" }, { "1468249310", "YR00499" }, { "1468249591", "YR00899" }, { "1468249640", "YR01399" }, { "1468249598", "YR01899" }, { "1468253385", "YR02399" }, { "1468253453", "YR02799" }, { "1468253496", "YR03299" }, { "1468253696", "YR03799" }, { "1468253677", "YR04299" }  };


    public bool waitforurlOpen;
    public Toggle togle_14days;
    void Start()
    {
        waitforurlOpen = false;

        Przyciski[0].onClick.AddListener(SendPayment);
        Przyciski[1].onClick.AddListener(PolitykaPrywatnosci);
        Przyciski[2].onClick.AddListener(Regulamin);
        Przyciski[3].onClick.AddListener(CancelPayment);
    }

    public void PolitykaPrywatnosci()
    {
        Application.OpenURL("https://reader.evratia.example/polityka");
    }
    public void Regulamin()
    {
        Application.OpenURL("https://reader.evratia.example/regulamin");
    }
    /// <summary>
    /// Id of the item being bought, set by SetValues and used as the key into main_control's
    /// sprawdz_platnosc.
    /// </summary>
    private string ai;
    /// <summary>
    /// Drops the pending mark for ai, if any, and switches from Obiekty[9] back to the form
    /// Obiekty[0], so SendPayment accepts a new attempt.
    /// </summary>
    public void CancelPayment()
    {
        if (gameObject.GetComponentInParent<main_control>().sprawdz_platnosc.ContainsKey(ai))
        {
            gameObject.GetComponentInParent<main_control>().sprawdz_platnosc.Remove(ai);
        }
        Obiekty[0].SetActive(true);
        Obiekty[9].SetActive(false);
    }

    public void SendPayment()
    {
        // Nothing happens while a payment for ai is still pending.
        if (!gameObject.GetComponentInParent<main_control>().sprawdz_platnosc.ContainsKey(ai))
        {
            // Each field needs more than three characters; valid ones are saved under the stored
            // login id plus a suffix even when another field fails, so SetValues can restore them
            // next time.
            bool flag = true;
            if (inputy[0].text.Length <= 3)
            {
                flag = false;
            }
            else
            {
                PlayerPrefs.SetString(PlayerPrefs.GetString("Login_" + SystemInfo.deviceUniqueIdentifier + "_id", "") + "_zamawiajacy", inputy[0].text);
            }

            if (inputy[1].text.Length <= 3)
            {
                flag = false;
            }
            else
            {
                PlayerPrefs.SetString(PlayerPrefs.GetString("Login_" + SystemInfo.deviceUniqueIdentifier + "_id", "") + "_adres", inputy[1].text);
            }

            if (inputy[2].text.Length <= 3)
            {
                flag = false;
            }
            else
            {
                PlayerPrefs.SetString(PlayerPrefs.GetString("Login_" + SystemInfo.deviceUniqueIdentifier + "_id", "") + "_miasto", inputy[2].text);
            }

            if (inputy[3].text.Length <= 3)
            {
                flag = false;
            }
            else
            {
                PlayerPrefs.SetString(PlayerPrefs.GetString("Login_" + SystemInfo.deviceUniqueIdentifier + "_id", "") + "_kp", inputy[3].text);
            }

            if (inputy[4].text.Length <= 3)
            {
                flag = false;
            }
            else
            {
                PlayerPrefs.SetString(PlayerPrefs.GetString("Login_" + SystemInfo.deviceUniqueIdentifier + "_id", "") + "_kraj", inputy[4].text);
            }


            // The toggle is checked only here; when it is off, Obiekty[10]'s clear_panel is turned
            // on with an empty string and the payment is blocked.
            if (!togle_14days.isOn)
            {
                Obiekty[10].GetComponent<clear_panel>().turnOn("");
                flag = false;
            }
            if (flag)
            {
                Obiekty[8].GetComponent<RectTransform>().position = new Vector2(Obiekty[8].GetComponent<RectTransform>().position.x, 0);
                // Three payment options means generateThings put the in-app entry first, so index
                // 0 is the in-app purchase.
                if (dd[1].options.ToArray().Length == 3)
                {
                    if (dd[1].value == 0)
                    {
                        // The tier index is dd[2].value + starting_i, e.g. option 0 with
                        // starting_i 3 gives row 3, whose product id comes from innappID column 1
                        // and price from tiers_real2; fixed text fills the address arguments.
                        StartCoroutine(gameObject.GetComponentInParent<main_control>().InAppPayment(innappID[dd[2].value + starting_i, 1], ai, tiers_real2[dd[2].value + starting_i], "zakup w aplikacji", "zakup w aplikacji", "zakup w aplikacji", "zakup w aplikacji", "zakup w aplikacji"));
                        return;
                    }
                    // Subtracting 1 lines the other methods up with the two-option list, so PayU
                    // is 0 and PayPal 1 either way; the top-up is 20 times the dd[0] index, e.g.
                    // option 3 gives 60.
                    StartCoroutine(gameObject.GetComponentInParent<main_control>().GetPaymentToken(ai, dd[1].value - 1, 20 * dd[0].value, inputy[0].text, inputy[1].text, inputy[2].text, inputy[3].text, inputy[4].text));
                }
                else
                {
                    StartCoroutine(gameObject.GetComponentInParent<main_control>().GetPaymentToken(ai, dd[1].value, 20 * dd[0].value, inputy[0].text, inputy[1].text, inputy[2].text, inputy[3].text, inputy[4].text));
                }
            }
            else
            {
                // While the form is incomplete, Obiekty[8] is placed at local y 200.
                Obiekty[8].GetComponent<RectTransform>().localPosition = new Vector2(Obiekty[8].GetComponent<RectTransform>().localPosition.x, 200);
            }
        }
    }




    /// <summary>
    /// Reverses TurnOn: shows Obiekty[4] to [6] and hides Obiekty[3].
    /// </summary>
    public void TurnOff()
    {
        Obiekty[4].SetActive(true);
        Obiekty[5].SetActive(true);
        Obiekty[6].SetActive(true);

        Obiekty[3].SetActive(false);
    }


    /// <summary>
    /// cena is the price and kwota the available amount, both parsed with the invariant culture, so
    /// they need a dot as decimal separator.
    /// </summary>
    public void SetValues(string kwota, string cena, string a_id)
    {
        ai = a_id;
            // On iOS amounts show as points at 100 per unit, e.g. "12.50" becomes "1250 pkt".
            if (gameObject.GetComponentInParent<main_control>().isthisios) {
            teksty[0].text = (Mathf.RoundToInt(float.Parse(cena, CultureInfo.InvariantCulture) * 100) + (" pkt"));
            teksty[1].text = (Mathf.RoundToInt(float.Parse(kwota, CultureInfo.InvariantCulture) * 100) + (" pkt"));
        } else
        {
            teksty[0].text = (cena + (" zł"));
            teksty[1].text = (kwota + (" zł"));
        }

        teksty[2].color = Color.black;
        teksty[3].color = Color.black;
        teksty[4].color = Color.black;
        teksty[5].color = Color.black;
        teksty[6].color = Color.black;


        togle_14days.isOn = false;

        // When the available amount covers the price, dd[0] holds just "brak" and dd[1] a single
        // option, which HideChangeIOS handles by hiding Obiekty[2], [11] and [12].
        if (float.Parse(cena, CultureInfo.InvariantCulture) <= float.Parse(kwota, CultureInfo.InvariantCulture)) // wyłączam dropbox
        {
            Obiekty[2].SetActive(false);
            dd[0].ClearOptions();
            List<string> tl = new List<string>();
            tl.Add("brak");
            dd[0].AddOptions(tl);
            dd[1].ClearOptions();
            List<string> tl2 = new List<string>();
            tl2.Add("saldo konta Evratia");
            dd[1].AddOptions(tl2);
        }
        else
        {
            // Only the shortfall, price minus available amount, picks the tiers.
            generateThings(gameObject.GetComponentInParent<main_control>().isthisios, float.Parse(cena, CultureInfo.InvariantCulture) - float.Parse(kwota, CultureInfo.InvariantCulture));
        }
        // Forces FixedUpdate to rerun HideChangeIOS for the new option list.
        old_value = -1;

        // Saved values are applied only when non-empty, so otherwise the field keeps its text; the
        // country falls back to "Polska".
        string tekst = PlayerPrefs.GetString( PlayerPrefs.GetString("Login_" + SystemInfo.deviceUniqueIdentifier + "_id", "") + "_zamawiajacy", "");
        if (tekst.Length>0)
        {
            inputy[0].text = tekst;
        }

        tekst = PlayerPrefs.GetString(PlayerPrefs.GetString("Login_" + SystemInfo.deviceUniqueIdentifier + "_id", "") + "_adres", "");
        if (tekst.Length > 0)
        {
            inputy[1].text = tekst;
        }

        tekst = PlayerPrefs.GetString(PlayerPrefs.GetString("Login_" + SystemInfo.deviceUniqueIdentifier + "_id", "") + "_miasto", "");
        if (tekst.Length > 0)
        {
            inputy[2].text = tekst;
        }

        tekst = PlayerPrefs.GetString(PlayerPrefs.GetString("Login_" + SystemInfo.deviceUniqueIdentifier + "_id", "") + "_kp", "");
        if (tekst.Length > 0)
        {
            inputy[3].text = tekst;
        }

        tekst = PlayerPrefs.GetString(PlayerPrefs.GetString("Login_" + SystemInfo.deviceUniqueIdentifier + "_id", "") + "_kraj", "");
        if (tekst.Length > 0)
        {
            inputy[4].text = tekst;
        } else
        {
            inputy[4].text = "Polska";
        }
    }

    /// <summary>
    /// Fills dd[2] with the tiers large enough to cover dozaplaty, dd[0] with top-up amounts and
    /// dd[1] with payment methods, putting the in-app entry first when b is true.
    /// </summary>
    public void generateThings( bool b, float dozaplaty)
    {
        dd[0].ClearOptions();
        List<string> mojalista = new List<string>();
        List<string> ogoj = new List<string>();
        List<string> mojepalisty2 = new List<string>();
        if (b)
        {

            Debug.Log("a co to tutaj robi");
            ogoj.Add("Zakup w aplikacji");
            Obiekty[13].SetActive(false);
        }
        // As tiers_real is ascending, the kept tiers form a run at the end and starting_i ends one
        // past the last too-small tier; with dozaplaty 6.00 it is 3, and above 24.50 no tier is
        // kept and it is 10.
        starting_i = 0;
        for (int i=0;i< tiers_real.Length; i++)
        {
            if (tiers_real[i]>= dozaplaty)
            {
                mojepalisty2.Add(tiers3[i]);
            } else
            {
                starting_i = i + 1;
            }
                
                
        }
        // Option index n stands for a top-up of 20 times n, as SendPayment computes it.
        mojalista.Add("brak");
        mojalista.Add("+20.00 zł");
        mojalista.Add("+40.00 zł");
        mojalista.Add("+60.00 zł");
        mojalista.Add("+80.00 zł");
        mojalista.Add("+100.00 zł");
        mojalista.Add("+120.00 zł");
        mojalista.Add("+140.00 zł");
        mojalista.Add("+160.00 zł");
        mojalista.Add("+180.00 zł");
        mojalista.Add("+200.00 zł");

        dd[2].ClearOptions();
        dd[2].AddOptions(mojepalisty2);
        dd[0].AddOptions(mojalista);

        dd[1].ClearOptions();
        // Three methods with the in-app entry or two without: SendPayment and HideChangeIOS tell
        // the cases apart by this count.
        ogoj.Add("PayU");
        ogoj.Add("PayPal");
        dd[1].AddOptions(ogoj);
    }


    /// <summary>
    /// Shows or hides Obiekty[2], [11] and [12] by the number of payment methods and the selected
    /// one.
    /// </summary>
    public void HideChangeIOS()
    {
        if (dd[1].options.ToArray().Length == 3)
        { // kolejnosc jest wazna
            if (dd[1].value == 0) //zakup w aplikacji
            { // wyłaczam dropbox w tym przypadku..
                Obiekty[2].SetActive(false);
                Obiekty[11].SetActive(true);
                Obiekty[12].SetActive(true);
            }
            else
            {
                Obiekty[2].SetActive(true);
                Obiekty[11].SetActive(false);
                Obiekty[12].SetActive(false);
            }
        }
        else if (dd[1].options.ToArray().Length == 2)
        {
            Obiekty[2].SetActive(true);
            Obiekty[11].SetActive(false);
            Obiekty[12].SetActive(false);
        }
        else
        {
            Obiekty[2].SetActive(false);
            Obiekty[11].SetActive(false);
            Obiekty[12].SetActive(false);
        }
        // Obiekty[8] and Obiekty[0] are set to height 300 on every call, keeping their widths.
        RectTransform rt = Obiekty[8].GetComponent<RectTransform>();
        rt.sizeDelta = new Vector2(rt.sizeDelta.x, 300);
        RectTransform rt2 = Obiekty[0].GetComponent<RectTransform>();
        rt2.sizeDelta = new Vector2(rt2.sizeDelta.x, 300);
    }


    /// <summary>
    /// Hides Obiekty[4] to [6] and shows Obiekty[3]; a pending payment for ai shows Obiekty[9]
    /// instead of the form Obiekty[0].
    /// </summary>
    public void TurnOn()
    {
        Obiekty[4].SetActive(false);
        Obiekty[5].SetActive(false);
        Obiekty[6].SetActive(false);

        Obiekty[3].SetActive(true);
        if (gameObject.GetComponentInParent<main_control>().sprawdz_platnosc.ContainsKey(ai))
        {
            Obiekty[0].SetActive(false);
            Obiekty[1].SetActive(false);
            Obiekty[9].SetActive(true);
        }
        else
        {
            Obiekty[0].SetActive(true);
            Obiekty[1].SetActive(false);
            Obiekty[9].SetActive(false);
        }
    }

    /// <summary>
    /// Each physics step while active: updates the layout when the method changes and colours a
    /// label red when its field has three characters or fewer.
    /// </summary>
    void FixedUpdate()
    {
        if (gameObject.activeSelf)
        {
            // Comparing with old_value limits HideChangeIOS to steps where the selection changed.
            if (old_value != dd[1].value)
            {
                HideChangeIOS();
            }
            old_value = dd[1].value;

            bool flag = true;
            if (inputy[0].text.Length <= 3)
            { // warunek nazwa zamawiajacego minimum 3
                teksty[2].color = Color.red;
                flag = false;
            } else
            {
                teksty[2].color = Color.black;
            }

            if (inputy[1].text.Length <= 3)
            { // warunek adresu
                teksty[3].color = Color.red;
                flag = false;
            } else
            {
                teksty[3].color = Color.black;
            }

            if (inputy[2].text.Length <= 3)
            { // warunek miasta
                teksty[4].color = Color.red;
                flag = false;
            } else
            {
                teksty[4].color = Color.black;
            }

            if (inputy[3].text.Length <= 3)
            { // warunek kodu pocztowego
                teksty[5].color = Color.red;
                flag = false;
            }
            else
            {
                teksty[5].color = Color.black;
            }

            if (inputy[4].text.Length <= 3)
            { // warunek kraju
                teksty[6].color = Color.red;
                flag = false;
            }
            else
            {
                teksty[6].color = Color.black;
            }

            // Obiekty[7] is shown whenever any field is too short, by the same rule SendPayment
            // uses.
            if (flag)
            {
                Obiekty[7].SetActive(false);
            } else
            {
                Obiekty[7].SetActive(true);
            }
        }
    }
}
