/*
 * Drives a UI element as either a continuous spin or a horizontal slide between two offsets
 * measured in screen widths, advancing it on each physics tick. setAnimation resets progress,
 * hides sc1 and sc2, stores the object to show or hide, and places the element at its start. A
 * nonzero delay holds FixedUpdate until the parent main_control reports book_list_clean as false.
 */
using UnityEngine;
using UnityEngine.UI;

// Logika animacji.
public class animate : MonoBehaviour
{
    public int typ;
    public float speed;
    /// <summary>
    /// For type 1 this is the angle in degrees; for types 2 and -2 it is the slide progress from 0
    /// to 1.
    /// </summary>
    public float a;
    public int delay;
    public float end;
    public float start;
    public bool loop=true;
    private float c = -1;
    public GameObject g;
    public GameObject sc1;
    public GameObject sc2;
    private void Start()
    {
    }

    void FixedUpdate()
    {
        if(gameObject.activeSelf)
        {
            if(delay>0)
            {
                // The delay is never counted down: it holds the animation while book_list_clean is
                // true, then clears so the next tick animates.
                if(!gameObject.GetComponentInParent<main_control>().book_list_clean)
                {
                    delay=0;
                }
            }
            else
            {
                if(typ==1)
                {
                    a += speed * Time.deltaTime;
                    // Wrapping keeps the angle within one turn in either direction, so 365 becomes
                    // 5.
                    if (a > 360)
                    {
                        a -= 360;
                    }
                    if (a < -360)
                    {
                        a += 360;
                    }
                    gameObject.GetComponent<RectTransform>().rotation = Quaternion.Euler(0, 0, a);
                }
                else if(typ==2||typ==-2)
                {
                    if(end!=start&&a!=1)
                    {
                        if(a==0)
                        {
                            if(g!=null)
                            {
                                g.SetActive(true);
                            }
                        }
                        if(a<=1&&a>=0)
                        {
                            // Progress can pass 1 by one step. The next tick then sets it to
                            // exactly 1, which the a!=1 check uses to stop.
                            a += Mathf.Abs(speed)*GetComponentInParent<CanvasScaler>().scaleFactor*Time.fixedDeltaTime;
                        }
                        else
                        {
                            a=1;
                            c=0;
                        }
                        // The square root eases out. With start -1 and end 0, a=0.25 gives
                        // -1+0.5=-0.5, so x=0. That is halfway from -0.5W to the centre at 0.5W.
                        gameObject.transform.position= new Vector3((Screen.width)*0.5f+(start + (end-start)*Mathf.Sqrt(a))*Screen.width,(Screen.height-32*GetComponentInParent<CanvasScaler>().scaleFactor)*0.5f,0);                        
                        if(typ==-2)
                        {
                            if(a==1)
                            {
                                if(g!=null)
                                {
                                    g.SetActive(false);
                                }
                            }
                        }
                    }
                }
            }
        }
    }


    public void setAnimation(int t, int s, int e, GameObject gg)
    {
        g=gg;
        a=0;
        typ=t;
        start=s;
        end=e;
        sc1.SetActive(false);
        sc2.SetActive(false);
        // With a at 0, this puts the element at 0.5W plus start screen widths before the first
        // tick.
        gameObject.transform.position= new Vector3((Screen.width)*0.5f+(start + (end-start)*Mathf.Sqrt(a))*Screen.width,(Screen.height-32*GetComponentInParent<CanvasScaler>().scaleFactor)*0.5f,0);
    }

    public void setAnimation(int t, int s, int e, GameObject gg, int de)
    {
        g=gg;
        a=0;
        typ=t;
        start=s;
        end=e;
        sc1.SetActive(false);
        sc2.SetActive(false);
        delay = de;
        gameObject.transform.position= new Vector3((Screen.width)*0.5f+(start + (end-start)*Mathf.Sqrt(a))*Screen.width,(Screen.height-32*GetComponentInParent<CanvasScaler>().scaleFactor)*0.5f,0);
    }
}
