/*
 * Drives a download button between an idle look (Pobierz text and icon) and a downloading look
 * (Pobieram text, progress bar and a moving strip). StartDownload switches to the downloading look
 * unless disable_przycisk has turned the button off. If StartDownload is called before Start has
 * stored the instance ID, it sets late_startDownload instead, and FixedUpdate retries it once the
 * ID is set. setProcent places the bar and sets the strip's target, which FixedUpdate sweeps
 * toward repeatedly. clean restores the idle look.
 */
using UnityEngine;
using UnityEngine.UI;
public class download_button : MonoBehaviour {
	public Text Pobierz_text;
	public Text Pobieram_text;
	public Image Pobierz_icon;
	public Image Pobieram_pasek;
	public Image pobieram_animejszyn;
	float ile_jest;
	float ile_powinno_byc;
	public bool downloading_anim;
	private RectTransform r_anim;
	private bool przycisk_disabled;
	public float speed = 0.5f;
	public int instancja;
	public bool late_startDownload;
	// Use this for initialization
	void Start () {
		Pobieram_text.gameObject.SetActive(false);
		Pobieram_pasek.gameObject.SetActive(false);
		pobieram_animejszyn.gameObject.SetActive(false);
		Pobierz_text.gameObject.SetActive(true);
		Pobierz_icon.gameObject.SetActive(true);
		r_anim = pobieram_animejszyn.GetComponent<RectTransform>();
		// A nonzero instancja tells StartDownload and FixedUpdate that Start has run.
		instancja = GetInstanceID();
	}
	public void disable_przycisk(int i)
	{
		// Zero re-enables the button; any other value disables it.
		if(i== 0) {
			przycisk_disabled = false;
			gameObject.GetComponent<Button>().interactable = true;
		} else {
			przycisk_disabled = true;
			gameObject.GetComponent<Button>().interactable = false;
		}
	}

	public void StartDownload()
	{
		if (instancja == 0)
		{
			late_startDownload = true;
			return;
		}

				// While the button is disabled, the call only clears any pending late start.
				if (!przycisk_disabled) {
			ile_jest = 0f;
			Pobieram_text.gameObject.SetActive(true);
			Pobieram_pasek.gameObject.SetActive(true);
			pobieram_animejszyn.gameObject.SetActive(true);
			Pobierz_text.gameObject.SetActive(false);
			Pobierz_icon.gameObject.SetActive(false);
			setProcent(0f);
			r_anim = pobieram_animejszyn.GetComponent<RectTransform>();
			setAnimProcent();
			downloading_anim = true;
		}
		late_startDownload = false;
	}

	public void clean()
	{
		Pobieram_text.gameObject.SetActive(false);
		Pobieram_pasek.gameObject.SetActive(false);
		pobieram_animejszyn.gameObject.SetActive(false);
		Pobierz_text.gameObject.SetActive(true);
		Pobierz_icon.gameObject.SetActive(true);
	}
	
	// Update is called once per frame
	void FixedUpdate () {
		if (late_startDownload)
		{
			if (instancja != 0)
			{
				this.StartDownload();
			}
		}
		else
		{
			if (downloading_anim)
			{
				// ile_jest falls at speed per second toward ile_powinno_byc and jumps back to 1
				// once it gets there. With speed 0.5 and a target of 0.4, each sweep lasts 1.2
				// seconds.
				if (ile_jest > ile_powinno_byc)
				{
					ile_jest -= Time.deltaTime * speed;
				}
				else
				{
					ile_jest = 1f;
				}
				setAnimProcent();
			}
		}
	}
	private void setAnimProcent () {
		// Maps the 0..1 value onto a 117-unit track inset 5 from the edges. At ile_jest 0.5,
		// offsetMax.x is -63.5 and offsetMin.x is 5 + 117*0.48 = 61.16.
		r_anim.offsetMax = new Vector2(-(5+117f*(1f-ile_jest)),-21);
		r_anim.offsetMin = new Vector2(5+117f*(ile_jest-0.02f), 5);
	}
	public void setProcent(float procent)
	{
		// Only offsetMax moves, so the bar's left edge stays put. At procent 1 its right edge sits
		// 5 inside the parent.
		Pobieram_pasek.GetComponent<RectTransform>().offsetMax = new Vector2(-(5+117f*(1f-procent)),-21);
		ile_powinno_byc = procent;
    }
}
