/*
 * Shows a CanvasGroup and then fades it out. turnOn activates it at alpha 1. FixedUpdate then
 * resets the timer on the first tick, holds full opacity for 1 second and fades over the next 0.5.
 * At 1.5 seconds it hides the object and restores alpha 1 for the next show.
 */
using UnityEngine;

public class clear_panel : MonoBehaviour {
    private bool hideme;
    private CanvasGroup title;
    private float czas;
    // Use this for initialization
    void Start()
    {
        hideme = true;
        title = gameObject.GetComponent<CanvasGroup>();
    }

    void FixedUpdate()
    {
        if (gameObject.activeSelf)
        {
            if (hideme)
            {
                hideme = false;
                czas = 0;
            }
            else
            {
                czas += Time.fixedDeltaTime;
                if (czas>1)
                {
                    // At czas 1.25 the alpha is 1 - 0.25/0.5 = 0.5.
                    title.alpha =  1 - ((czas - 1) / 0.5f);
                }
                if (czas > 1.5)
                {
                    gameObject.SetActive(false);
                    title.alpha = 1f;
                    hideme = true;
                }
            }
        }
    }

    public void turnOn(string tek)
    {
        title = gameObject.GetComponent<CanvasGroup>();
        gameObject.SetActive(true);
        title.alpha = 1f;
        hideme = true;
    }
}
