/*
 * Shows a Text message and then fades it out. turnOn sets the text at full opacity and arms
 * hideme. The next FixedUpdate tick only resets the timer. Later ticks keep the text opaque for 3
 * seconds, fade it to zero over the next 2, and at 5 seconds deactivate the object, clear the text
 * and restore full opacity.
 */
using UnityEngine;
using UnityEngine.UI;

public class clear_me : MonoBehaviour {
    public float r = 1;
    public float g = 1;
    public float b = 1;
    private bool hideme;
    private Text title;
    private float czas;
    // Use this for initialization
    void Start () {
        hideme = true;
        title = gameObject.GetComponent<Text>();
    }

    /// <summary>
    /// The new colour shows at the next fade step or turnOn, not immediately.
    /// </summary>
    public void setRGB(float rr, float gg, float bb)
    { 
        r = rr;
        b = bb;
        g = gg;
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
                czas += Time.deltaTime;
                if (czas > 3)
                {
                    // Alpha falls linearly; at czas 4 it is 1 - 1/2 = 0.5.
                    title.color = new Color(r,g,b, 1- (czas-3)/2);
                }
                if (czas > 5)
                {
                    gameObject.SetActive(false);
                    gameObject.GetComponent<Text>().text = "";
                    title.color = new Color(r, g, b, 1);
                    hideme = true;
                }
            }
        }
    }

    public void turnOn(string tek)
    {
        title = gameObject.GetComponent<Text>();
        gameObject.SetActive(true);
        gameObject.GetComponent<Text>().text = tek; 
        title.color = new Color(r, g, b, 1);
        hideme = true;
    }
}
