/*
 * Fills the profile texts from this device's stored login and main_control.kwota, and on close
 * hides itself and re-enables touch.
 */
using UnityEngine;
using UnityEngine.UI;

public class profil_controls : MonoBehaviour {
	public Text uzytkownik;
	public Text saldo;

	public void getInfo()
	{
		uzytkownik.text = PlayerPrefs.GetString("Login_" + SystemInfo.deviceUniqueIdentifier + "_log", "");
		saldo.text = GetComponentInParent<main_control>().kwota + " zł";
	}

	public void close_me()
	{
		GetComponentInParent<main_control>().touchobstructed = false;
		gameObject.SetActive(false);
	}
}
