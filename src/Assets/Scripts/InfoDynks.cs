/*
 * Controls a dialog overlay made of three panels, p0, p1 and p2. The closing handlers (Zamknij,
 * Zamknij_z_bzikiem, Odlacz, Udalosie) hide p0 and p1 and clear touchobstructed on the
 * main_control found up the parent chain, so touch input resumes; showScreenBlock sets that flag
 * instead. showOdlacz keeps the token in tt for Odlacz, which puts it in the URL it opens, and
 * showUdalosie empties tt. Start wires b1_1 to Odlacz and b1_2 to Zamknij.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

public class InfoDynks : MonoBehaviour
{
    public Queue<string> kolejka_zakupow=new Queue<string>();
    public GameObject p1;
    public GameObject p0;
    public GameObject p2;
    public Button b1_1;
    public Button b1_2;
    public string tt;
    // Use this for initialization
    void Start ()
    {
        b1_1.onClick.AddListener(Odlacz);
        b1_2.onClick.AddListener(Zamknij);
    }
    public void Zamknij_Aplikacje()
    {
        Application.Quit();
    }
    public void Zamknij()
    {
        gameObject.GetComponentInParent<main_control>().touchobstructed=false;
        p0.SetActive(false);
        p1.SetActive(false);
    }
    public void Zamknij_z_bzikiem()
    {
        gameObject.GetComponentInParent<main_control>().touchobstructed=false;
        p0.SetActive(false);
        p1.SetActive(false);
    }
    public void ZAplikacja()
    {
        p0.SetActive(true);
        p1.SetActive(false);
    }
    public void Odlacz()
    {
        gameObject.GetComponentInParent<main_control>().touchobstructed=false;
        Application.OpenURL(("https://reader.example/odlacz.php?token="+tt+"&hash="+gameObject.GetComponentInParent<main_control>().Md5Sum(tt)));
        p0.SetActive(false);
        p1.SetActive(false);
    }
    public void Udalosie()
    {
        gameObject.GetComponentInParent<main_control>().touchobstructed=false;
        gameObject.GetComponentInParent<main_control>().getBought();
        p0.SetActive(false);
        p1.SetActive(false);
    }
    public void showOdlacz(string token)
    {
        tt = token;
        p0.SetActive(true);
        p1.SetActive(true);
    }
    public void showUpdateBlock()
    {
        // Activates this object as well, so p2 shows even when the dialog's own object was hidden;
        // touchobstructed is left unchanged here.
        gameObject.SetActive(true);
        p2.SetActive(true);
    }
    public void showScreenBlock()
    {
        gameObject.GetComponentInParent<main_control>().touchobstructed=true;
        p0.SetActive(true);
        p1.SetActive(false);
    }
    public void showUdalosie()
    {
        tt = "";
        p0.SetActive(true);
        p1.SetActive(false);
    }
    // Update is called once per frame
    void Update ()
    {
    }
}
