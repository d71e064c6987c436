/*
 * Drives a detail panel for one title. Setup fills in the title, description, cover and price, and
 * binds the panel to a przycisk object and its artykul_id/numer pair. From then on, every folder
 * path and download key is artykul_id_numer_slot, where slot 0 goes with the demo buttons, 1 with
 * the LQ buttons and 2 with the HQ buttons. Button handlers start, pause, resume or cancel
 * downloads through the parent main_control's downloadList, pause_list and kolejka_sciagniec,
 * delete local folders, or hand off to przycisk and main_control for reading and buying.
 * CheckFiles and SetupBoole set the pob_* and posiadane flags and raise odswiez. FixedUpdate then
 * rebuilds button visibility once per raise, tracks per-slot progress against main_control's page
 * counts, and switches description layouts when text heights change.
 */
using UnityEngine;
using UnityEngine.UI;
using System.IO;
using System.Collections;
using System.Globalization;
using System;
using UnityEngine.EventSystems;

using System.Security.Cryptography;
using System.Collections.Generic;
/// <summary>
/// Expects to sit under a main_control in the hierarchy. Nearly every method looks it up with
/// GetComponentInParent at call time instead of caching it.
/// </summary>
public class BookPanel : MonoBehaviour
{




	public Button czytaj_online;//przycisk czytaj
	public Button anuluj_download;
	public Button zamknij;//przycisk zamknij
	public Button czytaj_demo;
	public Button usun_demo;
	public Button pobierz_hq;//przycisk pobierz
	public Button czytaj_lq;
	public Button czytaj_hq;
	public Button kup_teraz;
	public Button pobierz_LQ;
	public Button pobierz_demo;
	public Button usun;
	public Text opis;
	public Text tytul;
	public Text opis_zapasowy;
	public Image okladka;
	/// <summary>
	/// Set by Setup. Together with numer and a slot digit it forms the download key, e.g.
	/// artykul_id "12", numer "3" and slot 2 give "12_3_2", which is also the folder name under
	/// bookdata.
	/// </summary>
	string artykul_id;
	string numer;
	public Scrollbar sc;
	public GameObject pa;
	public GameObject bp;
	/// <summary>
	/// Shown with the normal description and hidden when FixedUpdate switches to opis_zapasowy.
	/// </summary>
	public GameObject scroll;

	/// <summary>
	/// Whether each slot has verified local files. Written by CheckFiles, SetupBoole and the delete
	/// handlers, and read only when FixedUpdate handles odswiez.
	/// </summary>
	bool pob_demo = false;
	bool pob_hq = false;
	bool pob_lq = false;
	/// <summary>
	/// True when the title counts as owned. It gates whether LQ and HQ controls can appear at all,
	/// and whether CheckFiles checks or deletes the slot 1 and 2 folders.
	/// </summary>
	bool posiadane = false;
	/// <summary>
	/// Last seen heights of opis and opis_zapasowy. FixedUpdate repositions the texts only when
	/// either height differs from these.
	/// </summary>
	float old_size_delta = 0;
	float old_size_delta2 = 0;
	/// <summary>
	/// Raised by any state change. FixedUpdate clears it and redraws all buttons once, so several
	/// changes made between physics steps produce a single redraw.
	/// </summary>
	bool odswiez = false;
	/// <summary>
	/// Progress counters indexed by slot (0 demo, 1 LQ, 2 HQ). They start at 1 when a download
	/// begins and are refreshed from main_control in FixedUpdate.
	/// </summary>
	int[] total_pages = new int[3];
	int[] pages_left = new int[3];
	int[] last_pages_left = new int[3];
	/// <summary>
	/// The list entry this panel was opened for. Most handlers dereference it, so Setup must run
	/// before any button is pressed.
	/// </summary>
	GameObject base_game_button;
	RectTransform rekt;
	RectTransform rekt2;
	public GameObject buybookpanel;
	/// <summary>
	/// Per-slot flags saying a download of that slot is being tracked. They drive the cancel button
	/// and the hiding of the other download buttons.
	/// </summary>
	bool[] downloading = new bool[3];
	public bool download_off = true;
	string co_pobieram = "";
	// Use this for initialization
	void Start()
	{
		// Setup clears these flags again for every title it shows.
		downloading[0] = false;
		downloading[1] = false;
		downloading[2] = false;

		// Setup fetches both RectTransforms again as well.
		rekt = opis.gameObject.GetComponent<RectTransform>();
		rekt2 = opis_zapasowy.gameObject.GetComponent<RectTransform>();
		zamknij.onClick.AddListener(close_me);
		pobierz_hq.onClick.AddListener(pobierz_hqq);
		pobierz_LQ.onClick.AddListener(pobierz_lqq);
		pobierz_demo.onClick.AddListener(pobierz_probke);
		anuluj_download.onClick.AddListener(anuluj_pobieranie);
		czytaj_hq.onClick.AddListener(goandjump2);
		czytaj_lq.onClick.AddListener(goandjump1);
		czytaj_demo.onClick.AddListener(goandjump0);
		czytaj_online.onClick.AddListener(readOnline);
		usun.onClick.AddListener(usun_pliki);
		usun_demo.onClick.AddListener(usun_pliki_demo);

		// On iOS the kup_teraz button gets no listener and is hidden. FixedUpdate and ShowBuy also
		// check isthisios before showing it again.
		if (!(GetComponentInParent<main_control>().isthisios))
		{
			kup_teraz.onClick.AddListener(kup);
		}
		else
		{
			kup_teraz.gameObject.SetActive(false);
		}
		opis_zapasowy.gameObject.SetActive(false);
	}
	/// <summary>
	/// Passes the ids stored on the przycisk component, not this panel's own artykul_id and numer,
	/// to main_control.ro, then hides the panel.
	/// </summary>
	void readOnline()
	{
		GetComponentInParent<main_control>().ro(base_game_button.GetComponent<przycisk>().artykul_id, base_game_button.GetComponent<przycisk>().numer);
		gameObject.SetActive(false);
	}

	/// <summary>
	/// Cancels every slot of the current title at once, not only the one the user started. All
	/// three buttons return to their idle text and all downloading flags drop. For each slot still
	/// in downloadList, the entry is removed and its folder plus its .dwnl and .dwnl2 files are
	/// deleted. Slots absent from downloadList keep their files on disk.
	/// </summary>
	void anuluj_pobieranie()
	{
		main_control mc = gameObject.GetComponentInParent<main_control>();
		base_game_button.GetComponent<przycisk>().downloading = false;
		download_button dp = pobierz_demo.GetComponentInChildren<download_button>();
		dp.downloading_anim = false;
		dp.Pobieram_text.text = "POBIERZ DEMO";
		dp.clean();
		download_button dh = pobierz_hq.GetComponentInChildren<download_button>();
		dh.downloading_anim = false;
		dh.Pobieram_text.text = "POBIERZ HQ";
		dh.clean();
		download_button dl = pobierz_LQ.GetComponentInChildren<download_button>();
		dl.downloading_anim = false;
		dl.Pobieram_text.text = "POBIERZ LQ";
		dl.clean();
		// Hidden at once. FixedUpdate would also hide it on the next step, because no downloading
		// flag remains set.
		anuluj_download.gameObject.SetActive(false);
		downloading[0] = false;
		downloading[1] = false;
		downloading[2] = false;
		odswiez = true;

		// The same three-step removal repeats for slots 1 and 2. Directory.Delete is recursive, so
		// any partial content inside the folder goes too.
		if (mc.downloadList.ContainsKey(artykul_id + "_" + numer + "_0"))
		{
			mc.downloadList.Remove(artykul_id + "_" + numer + "_0");
			if (System.IO.Directory.Exists(Application.persistentDataPath + "/bookdata/" + PlayerPrefs.GetString("LID_" + SystemInfo.deviceUniqueIdentifier + "_id", "") + "/" + artykul_id + "_" + numer + "_0"))
			{
				System.IO.Directory.Delete(Application.persistentDataPath + "/bookdata/" + PlayerPrefs.GetString("LID_" + SystemInfo.deviceUniqueIdentifier + "_id", "") + "/" + artykul_id + "_" + numer + "_0", true);
			}
			if (System.IO.File.Exists(Application.persistentDataPath + "/bookdata/" + PlayerPrefs.GetString("LID_" + SystemInfo.deviceUniqueIdentifier + "_id", "") + "/" + artykul_id + "_" + numer + "_0.dwnl"))
			{
				System.IO.File.Delete(Application.persistentDataPath + "/bookdata/" + PlayerPrefs.GetString("LID_" + SystemInfo.deviceUniqueIdentifier + "_id", "") + "/" + artykul_id + "_" + numer + "_0.dwnl");
			}
			if (System.IO.File.Exists(Application.persistentDataPath + "/bookdata/" + PlayerPrefs.GetString("LID_" + SystemInfo.deviceUniqueIdentifier + "_id", "") + "/" + artykul_id + "_" + numer + "_0.dwnl2"))
			{
				System.IO.File.Delete(Application.persistentDataPath + "/bookdata/" + PlayerPrefs.GetString("LID_" + SystemInfo.deviceUniqueIdentifier + "_id", "") + "/" + artykul_id + "_" + numer + "_0.dwnl2");
			}
		}
		if (mc.downloadList.ContainsKey(artykul_id + "_" + numer + "_1"))
		{
			mc.downloadList.Remove(artykul_id + "_" + numer + "_1");
			if (System.IO.Directory.Exists(Application.persistentDataPath + "/bookdata/" + PlayerPrefs.GetString("LID_" + SystemInfo.deviceUniqueIdentifier + "_id", "") + "/" + artykul_id + "_" + numer + "_1"))
			{
				System.IO.Directory.Delete(Application.persistentDataPath + "/bookdata/" + PlayerPrefs.GetString("LID_" + SystemInfo.deviceUniqueIdentifier + "_id", "") + "/" + artykul_id + "_" + numer + "_1", true);
			}
			if (System.IO.File.Exists(Application.persistentDataPath + "/bookdata/" + PlayerPrefs.GetString("LID_" + SystemInfo.deviceUniqueIdentifier + "_id", "") + "/" + artykul_id + "_" + numer + "_1.dwnl"))
			{
				System.IO.File.Delete(Application.persistentDataPath + "/bookdata/" + PlayerPrefs.GetString("LID_" + SystemInfo.deviceUniqueIdentifier + "_id", "") + "/" + artykul_id + "_" + numer + "_1.dwnl");
			}
			if (System.IO.File.Exists(Application.persistentDataPath + "/bookdata/" + PlayerPrefs.GetString("LID_" + SystemInfo.deviceUniqueIdentifier + "_id", "") + "/" + artykul_id + "_" + numer + "_1.dwnl2"))
			{
				System.IO.File.Delete(Application.persistentDataPath + "/bookdata/" + PlayerPrefs.GetString("LID_" + SystemInfo.deviceUniqueIdentifier + "_id", "") + "/" + artykul_id + "_" + numer + "_1.dwnl2");
			}
		}
		if (mc.downloadList.ContainsKey(artykul_id + "_" + numer + "_2"))
		{
			mc.downloadList.Remove(artykul_id + "_" + numer + "_2");
			if (System.IO.Directory.Exists(Application.persistentDataPath + "/bookdata/" + PlayerPrefs.GetString("LID_" + SystemInfo.deviceUniqueIdentifier + "_id", "") + "/" + artykul_id + "_" + numer + "_2"))
			{
				System.IO.Directory.Delete(Application.persistentDataPath + "/bookdata/" + PlayerPrefs.GetString("LID_" + SystemInfo.deviceUniqueIdentifier + "_id", "") + "/" + artykul_id + "_" + numer + "_2", true);
			}
			if (System.IO.File.Exists(Application.persistentDataPath + "/bookdata/" + PlayerPrefs.GetString("LID_" + SystemInfo.deviceUniqueIdentifier + "_id", "") + "/" + artykul_id + "_" + numer + "_2.dwnl"))
			{
				System.IO.File.Delete(Application.persistentDataPath + "/bookdata/" + PlayerPrefs.GetString("LID_" + SystemInfo.deviceUniqueIdentifier + "_id", "") + "/" + artykul_id + "_" + numer + "_2.dwnl");
			}
			if (System.IO.File.Exists(Application.persistentDataPath + "/bookdata/" + PlayerPrefs.GetString("LID_" + SystemInfo.deviceUniqueIdentifier + "_id", "") + "/" + artykul_id + "_" + numer + "_2.dwnl2"))
			{
				System.IO.File.Delete(Application.persistentDataPath + "/bookdata/" + PlayerPrefs.GetString("LID_" + SystemInfo.deviceUniqueIdentifier + "_id", "") + "/" + artykul_id + "_" + numer + "_2.dwnl2");
			}
		}
		// Rebuilds the queue without this title's entries while keeping the order of the rest.
		// With artykul_id "12" and numer "3" the prefix is "12_3_", so "12_3_1" is dropped but
		// "12_30_1" is kept because of the trailing underscore.
		if (mc.kolejka_sciagniec.Count > 0)
		{
			string[] pozycje = mc.kolejka_sciagniec.ToArray();
			mc.kolejka_sciagniec.Clear();
			for (int i = 0; i < pozycje.Length; i++)
			{
				if (!(pozycje[i].StartsWith(artykul_id + "_" + numer + "_")))
				{
					mc.kolejka_sciagniec.Enqueue(pozycje[i]);
				}
			}
		}
		// Only the slot 0 path is removed from ksiazki_folders here. The slot 1 and 2 entries stay
		// as they are.
		gameObject.GetComponentInParent<main_control>().ksiazki_folders.Remove(Application.persistentDataPath + "/bookdata/" + PlayerPrefs.GetString("LID_" + SystemInfo.deviceUniqueIdentifier + "_id", "") + "/" + artykul_id + "_" + numer + "_0");
		odswiez = true;
		// Hides the progress panel on the list entry as well, so it matches this panel.
		base_game_button.GetComponent<przycisk>().download_panel.SetActive(false);
		base_game_button.GetComponent<przycisk>().downloading = false;
	}


	/// <summary>
	/// Handles the HQ button for slot 2. If the key is already in downloadList, the click toggles
	/// pause: a key found in pause_list is removed and the button shows active progress, otherwise
	/// the key is added and the button shows PAUZA. If the key is not yet queued, any stale pause
	/// entry is cleared and a new download starts through main_control.addDownload.
	/// </summary>
	void pobierz_hqq()
	{
		// Reading online is hidden as soon as any download action is pressed, whether it starts a
		// download or pauses one.
		czytaj_online.gameObject.SetActive(false);
		main_control mc = gameObject.GetComponentInParent<main_control>();
		if (gameObject.GetComponentInParent<main_control>().downloadList.ContainsKey(artykul_id + "_" + numer + "_2"))
		{
			download_button dh = pobierz_hq.GetComponentInChildren<download_button>();
			if (mc.pause_list.ContainsKey(artykul_id + "_" + numer + "_2"))
			{
				dh.downloading_anim = true;
				dh.Pobieram_text.text = "POBIERAM HQ";
				mc.pause_list.Remove(artykul_id + "_" + numer + "_2");
			}
			else
			{
				dh.Pobieram_text.text = "PAUZA";
				dh.downloading_anim = false;
				mc.pause_list.Add(artykul_id + "_" + numer + "_2", true);
			}
		}
		else
		{
			if (mc.pause_list.ContainsKey(artykul_id + "_" + numer + "_2"))
			{
				mc.pause_list.Remove(artykul_id + "_" + numer + "_2");
			}
			// While downloading[2] is the lowest tracked slot, the last block of FixedUpdate keeps
			// hiding the demo and LQ buttons each step.
			pobierz_demo.gameObject.SetActive(false);
			download_button d = pobierz_hq.GetComponentInChildren<download_button>();
			d.Pobieram_text.text = "POBIERAM HQ";
			// d is already the download_button, and GetComponentInChildren checks its own
			// GameObject first, so StartDownload runs on that same button.
			d.GetComponentInChildren<download_button>().StartDownload();
			base_game_button.GetComponent<przycisk>().downloading = true;
			downloading[2] = true;
			// StartCoroutine is called on this component, so the coroutine belongs to the panel,
			// and Unity stops it when the panel's GameObject is deactivated.
			StartCoroutine(gameObject.GetComponentInParent<main_control>().addDownload(artykul_id, numer, "2"));
			// A placeholder of 1 page so the three counters start equal. FixedUpdate replaces
			// total_pages with main_control's value once wait_for_finish_addDownload is false.
			total_pages[2] = 1;
			co_pobieram = "2";
			pages_left[2] = total_pages[2];
			last_pages_left[2] = total_pages[2];
		}
	}

	/// <summary>
	/// Loads the cover into okladka and caches it on disk under covers/. The file name is the hex
	/// MD5 of the URL plus .jpg, so the same URL always maps to the same file. A cached file is
	/// decoded and used with no network request. Otherwise the URL is fetched with WWW, and only
	/// when no error is reported is the texture shown and re-encoded as JPEG at quality 75 for next
	/// time.
	/// </summary>
	private IEnumerator getImage(string url)
	{
		string folder = "covers";
		string new_name = Md5Sum(url) + ".jpg";
		if (!Directory.Exists(Application.persistentDataPath + "/" + folder))
		{
			Directory.CreateDirectory(Application.persistentDataPath + "/" + folder);
		}
		if (System.IO.File.Exists(Application.persistentDataPath + "/" + folder + "/" + new_name))
		{
			byte[] result;
			result = System.IO.File.ReadAllBytes(Application.persistentDataPath + "/" + folder + "/" + new_name);
			// The 2x2 size is only a starting value; LoadImage resizes the texture to the decoded
			// image.
			Texture2D tekstura = new Texture2D(2, 2, TextureFormat.RGB24, false);
			tekstura.LoadImage(result);
			// The rect covers the whole texture, and the pivot (0,0) puts the sprite origin at its
			// bottom-left corner.
			okladka.sprite = Sprite.Create(tekstura, new Rect(0, 0, tekstura.width, tekstura.height), new Vector2(0, 0));
			yield break;
		}
		using (WWW www = new WWW(url))
		{
			// Suspends the coroutine until the request completes; the using block then disposes
			// the WWW object.
			yield return www;
			if (www.error == null)
			{
				Texture2D tekstura = www.texture;
				okladka.sprite = Sprite.Create(tekstura, new Rect(0, 0, tekstura.width, tekstura.height), new Vector2(0, 0));
				System.IO.File.WriteAllBytes(Application.persistentDataPath + "/" + folder + "/" + new_name, tekstura.EncodeToJPG(75));

			}

		}

	}
	/// <summary>
	/// Deletes only the slot 0 folder and its ksiazki_folders entry, and switches the demo controls
	/// back to the download state directly. It raises odswiez so FixedUpdate redraws the rest, and
	/// asks the list entry to recompute its own state through ogarnij_posiadane_sciagniete.
	/// </summary>
	void usun_pliki_demo()
	{
		if (System.IO.Directory.Exists(Application.persistentDataPath + "/bookdata/" + PlayerPrefs.GetString("LID_" + SystemInfo.deviceUniqueIdentifier + "_id", "") + "/" + artykul_id + "_" + numer + "_0"))
		{
			System.IO.Directory.Delete(Application.persistentDataPath + "/bookdata/" + PlayerPrefs.GetString("LID_" + SystemInfo.deviceUniqueIdentifier + "_id", "") + "/" + artykul_id + "_" + numer + "_0", true);
		}
		gameObject.GetComponentInParent<main_control>().ksiazki_folders.Remove(Application.persistentDataPath + "/bookdata/" + PlayerPrefs.GetString("LID_" + SystemInfo.deviceUniqueIdentifier + "_id", "") + "/" + artykul_id + "_" + numer + "_0");
		odswiez = true;
		pob_demo = false;
		czytaj_demo.gameObject.SetActive(false);
		usun_demo.gameObject.SetActive(false);
		pobierz_demo.gameObject.SetActive(true);
		base_game_button.GetComponent<przycisk>().ogarnij_posiadane_sciagniete();
	}
	/// <summary>
	/// Removes both quality folders (slots 1 and 2) together and leaves the demo folder in place.
	/// Both download buttons are cleaned so they show no leftover progress.
	/// </summary>
	void usun_pliki()
	{
		if (System.IO.Directory.Exists(Application.persistentDataPath + "/bookdata/" + PlayerPrefs.GetString("LID_" + SystemInfo.deviceUniqueIdentifier + "_id", "") + "/" + artykul_id + "_" + numer + "_1"))
		{
			System.IO.Directory.Delete(Application.persistentDataPath + "/bookdata/" + PlayerPrefs.GetString("LID_" + SystemInfo.deviceUniqueIdentifier + "_id", "") + "/" + artykul_id + "_" + numer + "_1", true);
		}
		if (System.IO.Directory.Exists(Application.persistentDataPath + "/bookdata/" + PlayerPrefs.GetString("LID_" + SystemInfo.deviceUniqueIdentifier + "_id", "") + "/" + artykul_id + "_" + numer + "_2"))
		{
			System.IO.Directory.Delete(Application.persistentDataPath + "/bookdata/" + PlayerPrefs.GetString("LID_" + SystemInfo.deviceUniqueIdentifier + "_id", "") + "/" + artykul_id + "_" + numer + "_2", true);
		}
		gameObject.GetComponentInParent<main_control>().ksiazki_folders.Remove(Application.persistentDataPath + "/bookdata/" + PlayerPrefs.GetString("LID_" + SystemInfo.deviceUniqueIdentifier + "_id", "") + "/" + artykul_id + "_" + numer + "_1");
		gameObject.GetComponentInParent<main_control>().ksiazki_folders.Remove(Application.persistentDataPath + "/bookdata/" + PlayerPrefs.GetString("LID_" + SystemInfo.deviceUniqueIdentifier + "_id", "") + "/" + artykul_id + "_" + numer + "_2");
		odswiez = true;
		pob_lq = false;
		pob_hq = false;
		usun.gameObject.SetActive(false);
		czytaj_hq.gameObject.SetActive(false);
		pobierz_hq.GetComponentInChildren<download_button>().clean();
		pobierz_hq.gameObject.SetActive(true);
		czytaj_lq.gameObject.SetActive(false);
		pobierz_LQ.GetComponentInChildren<download_button>().clean();
		pobierz_LQ.gameObject.SetActive(true);
		czytaj_online.gameObject.SetActive(true);

		base_game_button.GetComponent<przycisk>().ogarnij_posiadane_sciagniete();
	}

	/// <summary>
	/// Recomputes the pob_* flags from disk, then sets the list entry's icon. A slot counts as
	/// present only when three things hold: its folder exists, ksiazki_folders holds a non-null
	/// value for that folder path, and the MD5 of that value's string equals the MD5 of a
	/// PlayerPrefs string. That PlayerPrefs key joins the Login_ preference, "bookHash_", the slot
	/// key and the device identifier. Every flag starts false, so any failed check leaves the slot
	/// absent.
	/// </summary>
	public void CheckFiles()
	{

		pob_demo = false;
		pob_hq = false;
		pob_lq = false;
		if (System.IO.Directory.Exists(Application.persistentDataPath + "/bookdata/" + PlayerPrefs.GetString("LID_" + SystemInfo.deviceUniqueIdentifier + "_id", "") + "/" + artykul_id + "_" + numer + "_0"))
		{
			string folder_name = artykul_id + "_" + numer + "_0";
			main_control gameObject2 = gameObject.GetComponentInParent<main_control>();
			string sprawdzenie = PlayerPrefs.GetString(PlayerPrefs.GetString("Login_" + SystemInfo.deviceUniqueIdentifier + "_id", "") + "bookHash_" + artykul_id + "_" + numer + "_0" + "_" + SystemInfo.deviceUniqueIdentifier);
			// A null entry falls into this empty branch, leaving pob_demo at the false set above.
			if (gameObject2.ksiazki_folders[Application.persistentDataPath + "/bookdata/" + PlayerPrefs.GetString("LID_" + SystemInfo.deviceUniqueIdentifier + "_id", "") + "/" + folder_name] == null)
			{
			}
			else if (Md5Sum(gameObject2.ksiazki_folders[Application.persistentDataPath + "/bookdata/" + PlayerPrefs.GetString("LID_" + SystemInfo.deviceUniqueIdentifier + "_id", "") + "/" + folder_name].ToString()).Equals(Md5Sum(sprawdzenie)))
			{
				pob_demo = true;
			}
			else
			{
				pob_demo = false;
			}
		}
		// For a title not owned, the slot 1 and 2 folders are deleted outright rather than
		// checked, so those flags stay false.
		if (!posiadane)
		{
			if (System.IO.Directory.Exists(Application.persistentDataPath + "/bookdata/" + PlayerPrefs.GetString("LID_" + SystemInfo.deviceUniqueIdentifier + "_id", "") + "/" + artykul_id + "_" + numer + "_1"))
			{
				System.IO.Directory.Delete(Application.persistentDataPath + "/bookdata/" + PlayerPrefs.GetString("LID_" + SystemInfo.deviceUniqueIdentifier + "_id", "") + "/" + artykul_id + "_" + numer + "_1", true);
			}
			if (System.IO.Directory.Exists(Application.persistentDataPath + "/bookdata/" + PlayerPrefs.GetString("LID_" + SystemInfo.deviceUniqueIdentifier + "_id", "") + "/" + artykul_id + "_" + numer + "_2"))
			{
				System.IO.Directory.Delete(Application.persistentDataPath + "/bookdata/" + PlayerPrefs.GetString("LID_" + SystemInfo.deviceUniqueIdentifier + "_id", "") + "/" + artykul_id + "_" + numer + "_2", true);
			}
		}
		else
		{
			pob_lq = false;
			pob_hq = false;
			if (System.IO.Directory.Exists(Application.persistentDataPath + "/bookdata/" + PlayerPrefs.GetString("LID_" + SystemInfo.deviceUniqueIdentifier + "_id", "") + "/" + artykul_id + "_" + numer + "_1"))
			{
				string folder_name = artykul_id + "_" + numer + "_1";
				main_control gameObject2 = gameObject.GetComponentInParent<main_control>();
				string sprawdzenie = PlayerPrefs.GetString(PlayerPrefs.GetString("Login_" + SystemInfo.deviceUniqueIdentifier + "_id", "") + "bookHash_" + artykul_id + "_" + numer + "_1" + "_" + SystemInfo.deviceUniqueIdentifier);
				if (gameObject2.ksiazki_folders[Application.persistentDataPath + "/bookdata/" + PlayerPrefs.GetString("LID_" + SystemInfo.deviceUniqueIdentifier + "_id", "") + "/" + folder_name] == null)
				{
				}
				else if (Md5Sum(gameObject2.ksiazki_folders[Application.persistentDataPath + "/bookdata/" + PlayerPrefs.GetString("LID_" + SystemInfo.deviceUniqueIdentifier + "_id", "") + "/" + folder_name].ToString()).Equals(Md5Sum(sprawdzenie)))
				{
					pob_lq = true;
				}
				else
				{
					pob_lq = false;
				}
			}
			if (System.IO.Directory.Exists(Application.persistentDataPath + "/bookdata/" + PlayerPrefs.GetString("LID_" + SystemInfo.deviceUniqueIdentifier + "_id", "") + "/" + artykul_id + "_" + numer + "_2"))
			{
				string folder_name = artykul_id + "_" + numer + "_2";
				main_control gameObject2 = gameObject.GetComponentInParent<main_control>();
				string sprawdzenie = PlayerPrefs.GetString(PlayerPrefs.GetString("Login_" + SystemInfo.deviceUniqueIdentifier + "_id", "") + "bookHash_" + artykul_id + "_" + numer + "_2" + "_" + SystemInfo.deviceUniqueIdentifier);
				if (gameObject2.ksiazki_folders[Application.persistentDataPath + "/bookdata/" + PlayerPrefs.GetString("LID_" + SystemInfo.deviceUniqueIdentifier + "_id", "") + "/" + folder_name] == null)
				{
				}
				else if (Md5Sum(gameObject2.ksiazki_folders[Application.persistentDataPath + "/bookdata/" + PlayerPrefs.GetString("LID_" + SystemInfo.deviceUniqueIdentifier + "_id", "") + "/" + folder_name].ToString()).Equals(Md5Sum(sprawdzenie)))
				{
					pob_hq = true;
				}
				else
				{
					pob_hq = false;
				}
			}
		}
		odswiez = true;
		// Icon priority follows quality: HQ gives 1, LQ gives 2, demo alone gives 3 and nothing
		// gives 0. With LQ and demo both present, the icon is 2.
		if (pob_hq)
		{
			if (base_game_button != null)
			{
				base_game_button.GetComponent<przycisk>().setIkona(1);
			}
		}
		else if (pob_lq)
		{
			if (base_game_button != null)
			{
				base_game_button.GetComponent<przycisk>().setIkona(2);
			}
		}
		else if (pob_demo)
		{
			if (base_game_button != null)
			{
				base_game_button.GetComponent<przycisk>().setIkona(3);
			}
		}
		else
		{
			if (base_game_button != null)
			{
				base_game_button.GetComponent<przycisk>().setIkona(0);
			}
		}

	}

	/// <summary>
	/// Lets a caller supply the flags directly instead of having CheckFiles scan the disk. Because
	/// it only raises odswiez, the buttons change on the next FixedUpdate, not immediately.
	/// </summary>
	public void SetupBoole(bool demo, bool lq, bool hq, bool kupione)
	{
		pob_demo = demo;
		pob_hq = hq;
		pob_lq = lq;
		posiadane = kupione;
		odswiez = true;
	}
	/// <summary>
	/// Runs three jobs each physics step: lays out the description, follows download progress per
	/// slot, and rebuilds which buttons show when odswiez is set. The final block re-hides other
	/// download buttons on every step, so while a download is tracked it overrides what the odswiez
	/// block turned on.
	/// </summary>
	void FixedUpdate()
	{
		if (gameObject.activeSelf)
		{
			float rr = rekt.sizeDelta.y;
			float rr2 = rekt2.sizeDelta.y;
			if (old_size_delta != rr || old_size_delta2 != rr2)
			{
				// If either text's height is below 355 units, the backup text replaces the scroll
				// view. The y position is half the height pushed downward, e.g. a height of 300
				// gives anchoredPosition.y = -150.
				if (rr < 355f || rr2 < 355f)
				{
					opis_zapasowy.gameObject.SetActive(true);
					scroll.SetActive(false);
					rekt2.anchoredPosition = new Vector3(rekt2.anchoredPosition.x, -rr2 * 0.5f, 0);
				}
				else
				{
					opis_zapasowy.gameObject.SetActive(false);
					scroll.SetActive(true);
				}
				rekt.anchoredPosition = new Vector3(rekt.anchoredPosition.x, -rr * 0.5f, 0);
			}
			// Stored every step, so the layout branch runs once per height change rather than
			// continuously.
			old_size_delta = rr;
			old_size_delta2 = rr2;

			bool pobieram_gdziekolwiek = false;
			for (int a = 0; a < 3; a++)
			{
				if (downloading[a])
				{
					pobieram_gdziekolwiek = true;
					// While main_control is still inside addDownload, its counts for this key are
					// not read and the progress bar stays as it was.
					if (gameObject.GetComponentInParent<main_control>().wait_for_finish_addDownload == false)
					{
						if (gameObject.GetComponentInParent<main_control>().downloadList.ContainsKey(artykul_id + "_" + numer + "_" + a))
						{
							total_pages[a] = gameObject.GetComponentInParent<main_control>().total_pages[artykul_id + "_" + numer + "_" + a];
							// The remaining count is the list size plus one. With total_pages 10
							// and 4 entries left, pages_left is 5 and setProcent gets (10 - 5) /
							// 10 = 0.5.
							pages_left[a] = gameObject.GetComponentInParent<main_control>().downloadList[artykul_id + "_" + numer + "_" + a].Count + 1;
							// setProcent is called only when the count changed since the last
							// step.
							if (pages_left[a] != last_pages_left[a])
							{
								if (a == 0)
								{
									pobierz_demo.GetComponentInChildren<download_button>().setProcent((float)(total_pages[a] - pages_left[a]) / total_pages[a]);
								}
								else if (a == 1)
								{
									pobierz_LQ.GetComponentInChildren<download_button>().setProcent((float)(total_pages[a] - pages_left[a]) / total_pages[a]);
								}
								else
								{
									pobierz_hq.GetComponentInChildren<download_button>().setProcent((float)(total_pages[a] - pages_left[a]) / total_pages[a]);
								}

								// Tracking stops once the list holds more entries than
								// total_pages, e.g. total 10 and 11 entries give pages_left 12,
								// and 12 - 1 > 10.
								if (pages_left[a] - 1 > total_pages[a])
								{
									downloading[a] = false;
									base_game_button.GetComponent<przycisk>().downloading = false;
								}
							}
							last_pages_left[a] = pages_left[a];
						}
						else
						{
							// When main_control no longer lists the key, tracking of this slot
							// stops. The cancel button then disappears from the next step if no
							// other slot is still tracked.
							base_game_button.GetComponent<przycisk>().downloading = false;
							downloading[a] = false;

						}
					}
				}
			}
			if (pobieram_gdziekolwiek)
			{
				anuluj_download.gameObject.SetActive(true);
			}
			else
			{
				anuluj_download.gameObject.SetActive(false);
			}
			// An owned title shows one read action, for the best local slot in HQ, LQ, demo order,
			// plus the matching delete button. With nothing local, all three download buttons and
			// online reading are offered, and the LQ and HQ buttons are cleaned.
			if (odswiez)
			{
				odswiez = false;
				if (posiadane)
				{
					kup_teraz.gameObject.SetActive(false);
					if (pob_hq)
					{
						czytaj_hq.gameObject.SetActive(true);
						czytaj_lq.gameObject.SetActive(false);
						pobierz_LQ.gameObject.SetActive(false);
						usun.gameObject.SetActive(true);
						pobierz_hq.gameObject.SetActive(false);
						czytaj_demo.gameObject.SetActive(false);
						usun_demo.gameObject.SetActive(false);
						pobierz_demo.gameObject.SetActive(false);
						czytaj_online.gameObject.SetActive(false);
					}
					else if (pob_lq)
					{
						czytaj_hq.gameObject.SetActive(false);
						czytaj_lq.gameObject.SetActive(true);
						pobierz_LQ.gameObject.SetActive(false);
						pobierz_hq.gameObject.SetActive(false);
						usun.gameObject.SetActive(true);
						czytaj_demo.gameObject.SetActive(false);
						usun_demo.gameObject.SetActive(false);
						pobierz_demo.gameObject.SetActive(false);
						czytaj_online.gameObject.SetActive(false);
					}
					else if (pob_demo)
					{
						czytaj_hq.gameObject.SetActive(false);
						czytaj_lq.gameObject.SetActive(false);
						pobierz_LQ.gameObject.SetActive(false);
						pobierz_hq.gameObject.SetActive(false);
						usun.gameObject.SetActive(false);
						czytaj_demo.gameObject.SetActive(true);
						usun_demo.gameObject.SetActive(true);
						pobierz_demo.gameObject.SetActive(false);
						czytaj_online.gameObject.SetActive(false);
					}
					else
					{
						czytaj_hq.gameObject.SetActive(false);
						czytaj_lq.gameObject.SetActive(false);
						pobierz_LQ.gameObject.SetActive(true);
						pobierz_hq.gameObject.SetActive(true);
						usun.gameObject.SetActive(false);
						czytaj_demo.gameObject.SetActive(false);
						usun_demo.gameObject.SetActive(false);
						pobierz_demo.gameObject.SetActive(true);
						czytaj_online.gameObject.SetActive(true);
						pobierz_LQ.GetComponentInChildren<download_button>().clean();
						pobierz_hq.GetComponentInChildren<download_button>().clean();
					}
				}
				else
				{
					// For a title not owned, only the demo slot can be read, deleted or
					// downloaded, and purchase stays hidden on iOS.
					if (!(GetComponentInParent<main_control>().isthisios))
					{
						kup_teraz.gameObject.SetActive(true);
					}
					czytaj_online.gameObject.SetActive(false);
					czytaj_hq.gameObject.SetActive(false);
					czytaj_lq.gameObject.SetActive(false);
					pobierz_LQ.gameObject.SetActive(false);
					pobierz_hq.gameObject.SetActive(false);
					usun.gameObject.SetActive(false);
					if (pob_demo)
					{
						czytaj_demo.gameObject.SetActive(true);
						usun_demo.gameObject.SetActive(true);
						pobierz_demo.gameObject.SetActive(false);
					}
					else
					{
						czytaj_demo.gameObject.SetActive(false);
						usun_demo.gameObject.SetActive(false);
						pobierz_demo.GetComponentInChildren<download_button>().clean();
						pobierz_demo.gameObject.SetActive(true);

					}
				}
				main_control mc = gameObject.GetComponentInParent<main_control>();
				// Online, any slot still in downloadList is shown as downloading or paused
				// according to pause_list and re-marked in downloading[], so progress tracking
				// resumes after a redraw. Offline, reading online, buying and the download buttons
				// are all made non-interactive.
				if (!(mc.are_we_offline))
				{
					czytaj_online.gameObject.GetComponent<Button>().interactable = true;

					if (mc.downloadList.ContainsKey(artykul_id + "_" + numer + "_0"))
					{
						czytaj_online.gameObject.SetActive(false);
						base_game_button.GetComponent<przycisk>().downloading = true;
						downloading[0] = true;
						download_button dp = pobierz_demo.GetComponentInChildren<download_button>();
						if (!(mc.pause_list.ContainsKey(artykul_id + "_" + numer + "_0")))
						{
							dp.downloading_anim = true;
							dp.Pobieram_text.text = "POBIERAM DEMO";
						}
						else
						{
							dp.Pobieram_text.text = "PAUZA";
							dp.downloading_anim = false;
						}
						dp.clean();
						dp.StartDownload();
					}
					if (mc.downloadList.ContainsKey(artykul_id + "_" + numer + "_1"))
					{
						czytaj_online.gameObject.SetActive(false);
						base_game_button.GetComponent<przycisk>().downloading = true;
						downloading[1] = true;
						download_button dl = pobierz_LQ.GetComponentInChildren<download_button>();
						if (!(mc.pause_list.ContainsKey(artykul_id + "_" + numer + "_1")))
						{
							dl.downloading_anim = true;
							dl.Pobieram_text.text = "POBIERAM LQ";
						}
						else
						{
							dl.Pobieram_text.text = "PAUZA";
							dl.downloading_anim = false;
						}
						dl.clean();
						dl.StartDownload();
					}
					if (mc.downloadList.ContainsKey(artykul_id + "_" + numer + "_2"))
					{
						czytaj_online.gameObject.SetActive(false);
						base_game_button.GetComponent<przycisk>().downloading = true;
						downloading[2] = true;
						download_button dh = pobierz_hq.GetComponentInChildren<download_button>();
						if (!(mc.pause_list.ContainsKey(artykul_id + "_" + numer + "_2")))
						{
							dh.downloading_anim = true;
							dh.Pobieram_text.text = "POBIERAM HQ";
						}
						else
						{
							dh.Pobieram_text.text = "PAUZA";
							dh.downloading_anim = false;
						}
						dh.clean();
						dh.StartDownload();
					}
					pobierz_demo.GetComponentInChildren<download_button>().disable_przycisk(0);
					pobierz_hq.GetComponentInChildren<download_button>().disable_przycisk(0);
					pobierz_LQ.GetComponentInChildren<download_button>().disable_przycisk(0);
					kup_teraz.gameObject.GetComponent<Button>().interactable = true;
				}
				else
				{
					czytaj_online.gameObject.GetComponent<Button>().interactable = false;
					kup_teraz.gameObject.GetComponent<Button>().interactable = false;
					pobierz_demo.GetComponentInChildren<download_button>().disable_przycisk(1);
					pobierz_hq.GetComponentInChildren<download_button>().disable_przycisk(1);
					pobierz_LQ.GetComponentInChildren<download_button>().disable_przycisk(1);
				}
			}
			// Only the lowest-numbered tracked slot is considered. While slot 0 downloads, the LQ
			// and HQ buttons stay hidden even if another slot is also flagged.
			if (downloading[0])
			{
				pobierz_hq.gameObject.SetActive(false);
				pobierz_LQ.gameObject.SetActive(false);
			}
			else if (downloading[1])
			{
				pobierz_hq.gameObject.SetActive(false);
				pobierz_demo.gameObject.SetActive(false);
			}
			else if (downloading[2])
			{
				pobierz_LQ.gameObject.SetActive(false);
				pobierz_demo.gameObject.SetActive(false);
			}
		}
	}

	/// <summary>
	/// Same pause-toggle and start flow as pobierz_hqq, but for slot 1. Starting a new LQ download
	/// also hides the demo read and delete buttons.
	/// </summary>
	void pobierz_lqq()
	{
		czytaj_online.gameObject.SetActive(false);
		main_control mc = gameObject.GetComponentInParent<main_control>();
		if (gameObject.GetComponentInParent<main_control>().downloadList.ContainsKey(artykul_id + "_" + numer + "_1"))
		{
			download_button dl = pobierz_LQ.GetComponentInChildren<download_button>();
			if (mc.pause_list.ContainsKey(artykul_id + "_" + numer + "_1"))
			{
				dl.downloading_anim = true;
				dl.Pobieram_text.text = "POBIERAM LQ";
				mc.pause_list.Remove(artykul_id + "_" + numer + "_1");
			}
			else
			{
				dl.Pobieram_text.text = "PAUZA";
				dl.downloading_anim = false;
				mc.pause_list.Add(artykul_id + "_" + numer + "_1", true);
			}
		}
		else
		{
			if (mc.pause_list.ContainsKey(artykul_id + "_" + numer + "_1"))
			{
				mc.pause_list.Remove(artykul_id + "_" + numer + "_1");
			}
			download_button d = pobierz_LQ.GetComponentInChildren<download_button>();
			d.Pobieram_text.text = "POBIERAM LQ";
			d.GetComponentInChildren<download_button>().StartDownload();
			pobierz_demo.gameObject.SetActive(false);
			base_game_button.GetComponent<przycisk>().downloading = true;
			czytaj_demo.gameObject.SetActive(false);
			usun_demo.gameObject.SetActive(false);
			downloading[1] = true;
			StartCoroutine(gameObject.GetComponentInParent<main_control>().addDownload(artykul_id, numer, "1"));
			total_pages[1] = 1;
			co_pobieram = "1";
			pages_left[1] = total_pages[1];
			last_pages_left[1] = total_pages[1];
		}

	}

	/// <summary>
	/// Same flow for slot 0. Unlike the LQ and HQ handlers, starting a demo download hides no other
	/// button here and leaves that to FixedUpdate.
	/// </summary>
	void pobierz_probke()
	{
		czytaj_online.gameObject.SetActive(false);
		main_control mc = gameObject.GetComponentInParent<main_control>();
		if (gameObject.GetComponentInParent<main_control>().downloadList.ContainsKey(artykul_id + "_" + numer + "_0"))
		{
			download_button dp = pobierz_demo.GetComponentInChildren<download_button>();
			if (mc.pause_list.ContainsKey(artykul_id + "_" + numer + "_0"))
			{
				dp.downloading_anim = true;
				dp.Pobieram_text.text = "POBIERAM DEMO";
				mc.pause_list.Remove(artykul_id + "_" + numer + "_0");
			}
			else
			{
				dp.Pobieram_text.text = "PAUZA";
				dp.downloading_anim = false;
				mc.pause_list.Add(artykul_id + "_" + numer + "_0", true);
			}
		}
		else
		{
			if (mc.pause_list.ContainsKey(artykul_id + "_" + numer + "_0"))
			{
				mc.pause_list.Remove(artykul_id + "_" + numer + "_0");
			}
			download_button d = pobierz_demo.GetComponentInChildren<download_button>();
			d.Pobieram_text.text = "POBIERAM DEMO";
			d.GetComponentInChildren<download_button>().StartDownload();
			base_game_button.GetComponent<przycisk>().downloading = true;
			downloading[0] = true;
			StartCoroutine(gameObject.GetComponentInParent<main_control>().addDownload(artykul_id, numer, "0"));
			total_pages[0] = 1;
			co_pobieram = "0";
			pages_left[0] = total_pages[0];
			last_pages_left[0] = total_pages[0];
		}

	}
	/// <summary>
	/// Starts main_control.checkDetail4Buy for this title and list entry. Setup also calls this
	/// directly when sprawdz_platnosc holds the numer.
	/// </summary>
	void kup()
	{
		StartCoroutine(gameObject.GetComponentInParent<main_control>().checkDetail4Buy(artykul_id, numer,base_game_button));
	}
	/// <summary>
	/// Starts main_control.BuyBook as a coroutine on this panel and turns off the
	/// BuyBookInformationPanel straight away, without waiting for BuyBook to finish.
	/// </summary>
	public void kup2()
	{
		StartCoroutine(gameObject.GetComponentInParent<main_control>().BuyBook(artykul_id, numer, base_game_button));
		buybookpanel.GetComponent<BuyBookInformationPanel>().TurnOff();
	}
	/// <summary>
	/// Clears main_control.touchobstructed and hides both the information panel and this one.
	/// Coroutines started on this panel, such as getImage or addDownload, stop along with it.
	/// </summary>
	public void close_me()
	{
		gameObject.GetComponentInParent<main_control>().touchobstructed = false;
		buybookpanel.GetComponent<BuyBookInformationPanel>().TurnOff();
		gameObject.SetActive(false);
	}

	/// <summary>
	/// Binds the panel to one title and resets it. Texts, price label and cover are filled,
	/// base_game_button is stored, every download button returns to idle, and the downloading flags
	/// are cleared before in-progress slots are picked up again from main_control. Setup does not
	/// raise odswiez, so the full button layout waits for a call that does, such as CheckFiles,
	/// SetupBoole or SetSet.
	/// </summary>
	public void Setup(string tyt, string opi, string okladka_url, string klucz, string aid, string n, GameObject g, string cen)
	{
		main_control main = gameObject.GetComponentInParent<main_control>();
		okladka.gameObject.SetActive(true);
		bp.gameObject.SetActive(true);
		pa.gameObject.SetActive(true);
		opis.gameObject.SetActive(false);
		if (gameObject.GetComponentInParent<main_control>().isthisios)
		{
			// On iOS the price string is parsed with the invariant culture, multiplied by 100 and
			// rounded, so "4.99" gives 499; elsewhere the raw string is shown. float.Parse throws
			// if cen is not a number in that format.
			kup_teraz.gameObject.GetComponentInChildren<Text>().text = "KUP ZA\r\n" + (Mathf.RoundToInt((float.Parse(cen, CultureInfo.InvariantCulture) * 100))) + " PKT.";
		}
		else
		{
			kup_teraz.gameObject.GetComponentInChildren<Text>().text = "KUP ZA\r\n" + cen + " zł";
		}
		rekt = opis.gameObject.GetComponent<RectTransform>();
		rekt2 = opis_zapasowy.gameObject.GetComponent<RectTransform>();
		// Resets the backup text to a fixed starting position. FixedUpdate moves it once the real
		// height is known.
		rekt2.anchoredPosition = new Vector3(rekt2.anchoredPosition.x, -144.5f, 0);
		// The same trimmed text goes to both opis and opis_zapasowy, so either layout shows
		// identical content.
		opi = opi.Trim();
		scroll.SetActive(true);
		opis_zapasowy.gameObject.SetActive(false);
		tytul.text = tyt;
		opis.text = opi;
		opis.gameObject.SetActive(true);
		opis_zapasowy.text = opi;
		artykul_id = aid;
		numer = n;
		base_game_button = g;
		base_game_button.GetComponent<przycisk>().downloading = false;
		download_button dp = pobierz_demo.GetComponentInChildren<download_button>();
		dp.downloading_anim = false;
		dp.Pobieram_text.text = "POBIERZ DEMO";
		dp.clean();
		download_button dh = pobierz_hq.GetComponentInChildren<download_button>();
		dh.downloading_anim = false;
		dh.Pobieram_text.text = "POBIERZ HQ";
		dh.clean();
		download_button dl = pobierz_LQ.GetComponentInChildren<download_button>();
		dl.downloading_anim = false;
		dl.Pobieram_text.text = "POBIERZ LQ";
		dl.clean();
		gameObject.SetActive(true);
		downloading[0] = false;
		downloading[1] = false;
		downloading[2] = false;
		// An empty URL leaves okladka with whatever sprite it already held.
		if (okladka_url.Length > 0)
		{
			StartCoroutine(getImage(okladka_url));
		}
		// Zeroing the stored height makes FixedUpdate redo the description layout on its next step
		// for any non-zero height.
		old_size_delta = 0;
		if (!(main.are_we_offline))
		{
			if (main.downloadList.ContainsKey(artykul_id + "_" + numer + "_0"))
			{
				czytaj_online.gameObject.SetActive(false);
				base_game_button.GetComponent<przycisk>().downloading = true;
				downloading[0] = true;
				download_button d = pobierz_demo.GetComponentInChildren<download_button>();
				if (!(main.pause_list.ContainsKey(artykul_id + "_" + numer + "_0")))
				{
					d.downloading_anim = true;
					d.Pobieram_text.text = "POBIERAM DEMO";
				}
				else
				{
					d.Pobieram_text.text = "PAUZA";
					d.downloading_anim = false;
				}
				d.clean();
				d.StartDownload();

			}
			if (main.downloadList.ContainsKey(artykul_id + "_" + numer + "_1"))
			{
				czytaj_online.gameObject.SetActive(false);
				base_game_button.GetComponent<przycisk>().downloading = true;
				downloading[1] = true;
				download_button a = pobierz_LQ.GetComponentInChildren<download_button>();
				if (!(main.pause_list.ContainsKey(artykul_id + "_" + numer + "_1")))
				{
					a.downloading_anim = true;
					a.Pobieram_text.text = "POBIERAM LQ";
				}
				else
				{
					a.Pobieram_text.text = "PAUZA";
					a.downloading_anim = false;
				}
				a.clean();
				a.StartDownload();

			}
			if (main.downloadList.ContainsKey(artykul_id + "_" + numer + "_2"))
			{
				czytaj_online.gameObject.SetActive(false);
				base_game_button.GetComponent<przycisk>().downloading = true;
				downloading[2] = true;
				download_button a = pobierz_hq.GetComponentInChildren<download_button>();
				if (!(main.pause_list.ContainsKey(artykul_id + "_" + numer + "_2")))
				{
					a.downloading_anim = true;
					a.Pobieram_text.text = "POBIERAM HQ";
				}
				else
				{
					a.Pobieram_text.text = "PAUZA";
					a.downloading_anim = false;
				}
				a.clean();
				a.StartDownload();
			}
			pobierz_demo.GetComponentInChildren<download_button>().disable_przycisk(0);
			pobierz_hq.GetComponentInChildren<download_button>().disable_przycisk(0);
			pobierz_LQ.GetComponentInChildren<download_button>().disable_przycisk(0);

			kup_teraz.gameObject.GetComponent<Button>().interactable = true;
		}
		else
		{
			kup_teraz.gameObject.GetComponent<Button>().interactable = false;
			pobierz_demo.GetComponentInChildren<download_button>().disable_przycisk(1);
			pobierz_hq.GetComponentInChildren<download_button>().disable_przycisk(1);
			pobierz_LQ.GetComponentInChildren<download_button>().disable_przycisk(1);
		}
		// A pending entry for this numer in sprawdz_platnosc shows the information panel and runs
		// the check at once.
		if (main.sprawdz_platnosc.ContainsKey(n))
		{
			buybookpanel.SetActive(true);
			kup();
		}
		else
		{
			buybookpanel.SetActive(false);
		}
	}
	/// <summary>
	/// Marks the title as owned and requests a redraw. The pob_* flags are left untouched.
	/// </summary>
	public void SetSet()
	{
		posiadane = true;
		odswiez = true;
	}
	/// <summary>
	/// Calls Jump(true) without setting a quality first. goandjump0, goandjump1 and goandjump2
	/// instead pass their slot digit to setQuality before jumping.
	/// </summary>
	public void goandjump()
	{
		base_game_button.GetComponent<przycisk>().Jump(true);
		gameObject.SetActive(false);
	}

	public void goandjump1()
	{
		base_game_button.GetComponent<przycisk>().setQuality("1");
		base_game_button.GetComponent<przycisk>().Jump(true);
		gameObject.SetActive(false);
	}
	public void goandjump2()
	{
		base_game_button.GetComponent<przycisk>().setQuality("2");
		base_game_button.GetComponent<przycisk>().Jump(true);
		gameObject.SetActive(false);
	}

	public void goandjump0()
	{
		base_game_button.GetComponent<przycisk>().setQuality("0");
		base_game_button.GetComponent<przycisk>().Jump(true);
		gameObject.SetActive(false);
	}
	/// <summary>
	/// Sets visibility directly without raising odswiez, so the next odswiez pass in FixedUpdate
	/// can overwrite it.
	/// </summary>
	public void ShowBuy()
	{
		pobierz_hq.gameObject.SetActive(false);
		pobierz_LQ.gameObject.SetActive(false);
		pobierz_demo.gameObject.SetActive(true);
		usun.gameObject.SetActive(false);
		if (!(GetComponentInParent<main_control>().isthisios))
		{
			kup_teraz.gameObject.SetActive(true);
		}
		czytaj_hq.gameObject.SetActive(false);
	}
	/// <summary>
	/// GetComponentInChildren returns the first download_button found under the whole panel, so
	/// only one of the three buttons is cleaned here.
	/// </summary>
	public void ShowDownload()
	{
		pobierz_hq.gameObject.SetActive(true);
		pobierz_LQ.gameObject.SetActive(true);
		pobierz_demo.gameObject.SetActive(true);
		usun.gameObject.SetActive(true);
		GetComponentInChildren<download_button>().clean();
		kup_teraz.gameObject.SetActive(false);
		czytaj_hq.gameObject.SetActive(false);
	}
	/// <summary>
	/// Returns the MD5 of the string's UTF-8 bytes as lowercase hex. Each byte becomes two digits,
	/// e.g. 10 becomes "a" and is padded to "0a", so the 16-byte hash yields 32 characters and the
	/// final PadLeft leaves it unchanged. getImage uses it for cover file names and CheckFiles for
	/// its comparisons.
	/// </summary>
	public string Md5Sum(string strToEncrypt)
	{
		System.Text.UTF8Encoding ue = new System.Text.UTF8Encoding();
		byte[] bytes = ue.GetBytes(strToEncrypt);

		// hash bytes
		MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider();
		byte[] hashBytes = md5.ComputeHash(bytes);
		md5.Dispose();

		// Convert the hash bytes to a string (base 16)
		string hashString = "";

		for (int i = 0; i < hashBytes.Length; i++)
		{
			hashString += Convert.ToString(hashBytes[i], 16).PadLeft(2, '0');
		}
		return hashString.PadLeft(32, '0');

	}
}
