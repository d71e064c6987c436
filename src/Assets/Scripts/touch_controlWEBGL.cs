/*
 * Drives a page viewer from touch and mouse input. One-finger drags build a horizontal offset w2
 * and a vertical offset h2, two-finger pinches change the zoom skala2, and the left/right buttons
 * step the Slider ss, whose value is treated as the page index. The reading direction comes from
 * mc.readDirection and flips which way buttons and swipes move the slider. Each Update reads
 * touches, re-lays out the buttons when settings change, and clamps the zoom. At zoom 1 it then
 * snaps back, animates a page jump or turns the page, and finally sizes and positions rt and the
 * side panels rt_left and rt_right. Start must run first, because it caches the CanvasScaler,
 * main_control and RectTransforms that Update uses.
 */
using UnityEngine;
using UnityEngine.UI;

public class touch_controlWEBGL : MonoBehaviour
{
    /// <summary>
    /// w and h are the screen size in canvas units (pixels divided by skala), with h reduced by a
    /// 32-unit strip at the bottom; ax and ay are the panel offset rebuilt every frame.
    /// </summary>
    private float w;
    private float h;
    private float ax;
    private float ay;
    /// <summary>
    /// Cached CanvasScaler.scaleFactor. Multiplying canvas units such as 32f by skala turns them
    /// into screen pixels for comparison with touch positions.
    /// </summary>
    private float skala;

    /// <summary>
    /// w2 and h2 are the accumulated drag offsets in canvas units; skala2 is the zoom, clamped each
    /// frame to the range 1 to 3.
    /// </summary>
    public float w2;
    public float h2;
    public float skala2;

    private CanvasScaler cs;
    public Slider ss;


    private RectTransform rt;
    private RectTransform rt2;
    private RectTransform rt_left;
    private RectTransform rt_right;
    private RectTransform rt_center;
    public GameObject g;
    public GameObject g_left;
    public GameObject g_right;

    /// <summary>
    /// -1 and -2 can never equal kierunek_int, which is always ±1, so the first frame with mouse
    /// movement always lays out the buttons.
    /// </summary>
    private int old_przycisk = -1;
    private int old_kierunek = -2;


    public Button leftklik;
    public Button rightklik;
    public Text test;

    /// <summary>
    /// True while no usable touch is held; the snap-back and jump easing at zoom 1 depend on it.
    /// </summary>
    private bool touch_done = true;
    /// <summary>
    /// Reset to 1 by each button click and reduced by deltaTime every frame while it is above zero.
    /// </summary>
    private float lockswipe = 1f;

    /// <summary>
    /// oldscreenwidth and oldskala hold the screen width and scale from the last mouse-move frame;
    /// a difference from them forces a button re-layout.
    /// </summary>
    private int oldscreenwidth = 1;
    private float oldskala = -1f;
    private Vector3 lastMousePosition = new Vector3(0f, 0f, 0f);

    public GameObject bottom_panel;

    /// <summary>
    /// Factor that converts the per-frame finger delta in pixels into a change of w2 and h2.
    /// </summary>
    public float swipe_speed;
    /// <summary>
    /// Set after a page turn so the same finger cannot keep dragging; cleared only when no usable
    /// touch remains.
    /// </summary>
    private bool stop_touch_count;
    private int old_touch_count;
    /// <summary>
    /// siup is an external horizontal offset. When it differs from old_siup, the previous frame's
    /// value, it overwrites w2 once.
    /// </summary>
    public float siup;
    /// <summary>
    /// Per-frame multiplier applied to w2 during a page jump; a value above 1 grows w2 toward a
    /// full screen width.
    /// </summary>
    public float speed_of_jump;
    private float old_siup;
    /// <summary>
    /// Set by a fast swipe in a direction main_control allows; it keeps w2 growing until the page
    /// turns or the slider limit cancels it.
    /// </summary>
    private bool jumppage;
    private main_control mc;

    // Start is called before the first frame update
    void Start()
    {
        // Each click resets lockswipe and moves the slider by one step, in a direction chosen by
        // the reading direction.
        leftklik.onClick.AddListener(klikleft);
        rightklik.onClick.AddListener(klikright);

        // GetComponentInParent searches this object and its ancestors; Update dereferences mc and
        // cs without null checks.
        mc = gameObject.GetComponentInParent<main_control>();



        cs = gameObject.GetComponentInParent<CanvasScaler>();

        
        skala = cs.scaleFactor;


        // Example: a 1920x1080 screen with scaleFactor 2 gives w = 960 and h = 540 - 32 = 508.
        w = Screen.width / skala;
        h = Screen.height / skala - 32f;
        ax = 0f;
        ay = 0f;

        rt = gameObject.GetComponent<RectTransform>();
        rt_left = g_left.GetComponent<RectTransform>();
        rt_center = g.GetComponent<RectTransform>();
        rt_right = g_right.GetComponent<RectTransform>();
        // rt2 is the same RectTransform as rt_center; Update reads the AspectRatioFitter under it.
        rt2 = g.GetComponent<RectTransform>();
        rt.sizeDelta = new Vector2(w, h);
        rt.anchoredPosition = new Vector2(ax, ay);


        // The panel starts hidden; Update turns it on through clear_panel.turnOn on mouse movement
        // and on page turns.
        bottom_panel.SetActive(false);
        
    }

    void klikleft()
    {

        lockswipe = 1f;

        // The key is the text after the first '_' in whatAreWereading, and Split('_')[1] throws if
        // there is none. When the flag is false this button decrements the slider; when it is
        // true, it increments.
        if (!mc.readDirection[mc.whatAreWereading.Split('_')[1]])
        {
            ss.value--;
        }else
        {
            ss.value++;
        }
    }


    /// <summary>
    /// Mirror of klikleft: the same flag selects the opposite slider step.
    /// </summary>
    void klikright()
    {
        lockswipe = 1f;
        if (!mc.readDirection[mc.whatAreWereading.Split('_')[1]])
        {
            ss.value++;
        }
        else
        {
            ss.value--;
        }
    }


    void Update()
    {


        if (lockswipe > 0f)
        {
            lockswipe -= Time.deltaTime;
        }




        if (gameObject.activeSelf)
        {




            skala = cs.scaleFactor;


            // Touches are ignored while mc.touchobstructed is set. The else branch runs when there
            // are no touches or they are obstructed; it marks touch as done and re-arms dragging.
            if (((Input.touchCount > 0)) && !mc.touchobstructed)
            {

                if (!stop_touch_count)
                {
                    touch_done = false;
                    if (Input.touchCount == 2)
                    {
                        //у каждого из двух пальцев будет своя позиция в этом массиве

                        //Сдесь, для примера, будем считывать позиции касаний
                        Touch touchZero = Input.GetTouch(0);
                        Touch touchOne = Input.GetTouch(1);

                        //Если оба пальца ни на JoySticach - масштабируем
                        if ((touchZero.position.y > 32f * skala) && (touchOne.position.y > 32f * skala))
                        {
                            // Находим позицию в предыдущем кадре для каждого касания 
                            Vector2 touchZeroPrevPos = touchZero.position - touchZero.deltaPosition;
                            Vector2 touchOnePrevPos = touchOne.position - touchOne.deltaPosition;

                            // Находим величину смещения в каждом кадре
                            float prevTouchDeltaMag = (touchZeroPrevPos - touchOnePrevPos).magnitude;
                            // Величину смещения распознавателей в текущем кадре.
                            float touchDeltaMag = (touchZero.position - touchOne.position).magnitude;

                            //Узнаем разницу между предыдущетекущим кадрами.
                            float deltaMagnitudeDiff = prevTouchDeltaMag - touchDeltaMag;



                            // Fingers moving closer give a positive difference, which lowers
                            // skala2. Example: fingers spreading 40 px in one frame give -40, so
                            // skala2 rises by 0.1.
                            skala2 += -0.0025f * deltaMagnitudeDiff;

                        }//масштабируем

                    }//Если захватили два пальца объектами для управлении

                    if (Input.touchCount == 1)
                    {
                        Touch touchZero = Input.GetTouch(0);

                        // A single touch counts only above the bottom strip and outside the two
                        // 100-by-132-unit bottom corners, where layouts 0 and 1 place the buttons.
                        if ((touchZero.position.y > 32f * skala) && (
                            (!((touchZero.position.y < 132f * skala) && (touchZero.position.x < 100f * skala))) &&
                            (!((touchZero.position.y < 132f * skala) && ((Screen.width - touchZero.position.x) < 100f * skala)))
                            ))
                        {
                            Vector2 deltaPos = touchZero.deltaPosition;
                            w2 = w2 + deltaPos.x * swipe_speed;

                            // The threshold comes from the PlayerPrefs key "dlugoscSwipe", with a
                            // default of skala*12.5. With skala 2, a scaled per-frame move over 25
                            // pixels counts as a fast swipe.
                            if (Mathf.Abs(deltaPos.x * swipe_speed) > PlayerPrefs.GetFloat("dlugoscSwipe", skala * 30f / 2.4f))
                            {
                                if (
                                    ((deltaPos.x * swipe_speed > 0f) && (mc.swiperight)) ||
                                    ((deltaPos.x * swipe_speed < 0f) && (mc.swipeleft))
                                    )
                                {
                                    jumppage = true;
                                }
                            }

                            // The vertical drag only matters when zoomed, because at zoom 1 h2 is
                            // reset to 0 every frame.
                            h2 = h2 + deltaPos.y * swipe_speed;

                        };
                    }//Когда один кончик тронут
                }
            }
            else
            {
                touch_done = true;
                stop_touch_count = false;
            }



            if (Input.mousePosition != lastMousePosition)
            {
                int kierunek_int = 1;


                if (!mc.readDirection[mc.whatAreWereading.Split('_')[1]])
                {
                    kierunek_int = -1;
                }




                // Re-layout happens only when the "przyciski" preference (default 2), the reading
                // direction, the screen width or the scale has changed since the last layout.
                if (
                    (old_przycisk != PlayerPrefs.GetInt("przyciski", 2)) ||
                    (kierunek_int != old_kierunek) ||
                    ((oldscreenwidth != Screen.width) || ((oldskala != skala)))
                    )
                {




                    old_kierunek = kierunek_int;
                    old_przycisk = PlayerPrefs.GetInt("przyciski", 2);

                    // Layout 0 places 100x100 buttons at y 32, 50 units in from each side edge.
                    // Example: width 1920 with skala 2 gives x = ±(480 - 50) = ±430.
                    if (old_przycisk == 0)
                    {
                        var tv1 = leftklik.gameObject.GetComponent<RectTransform>().anchoredPosition;
                        tv1.x = -(Screen.width * 0.5f / skala - 50f);
                        tv1.y = 32f;
                        leftklik.gameObject.GetComponent<RectTransform>().anchoredPosition = tv1;
                        var tv2 = rightklik.gameObject.GetComponent<RectTransform>().anchoredPosition;
                        tv2.y = 32f;
                        tv2.x = (Screen.width * 0.5f / skala - 50f);
                        rightklik.gameObject.GetComponent<RectTransform>().anchoredPosition = tv2;
                        leftklik.gameObject.GetComponent<RectTransform>().sizeDelta = new Vector2(100f, 100f);
                        rightklik.gameObject.GetComponent<RectTransform>().sizeDelta = new Vector2(100f, 100f);
                    }else if (old_przycisk == 1)
                    {
                        var tv1 = leftklik.gameObject.GetComponent<RectTransform>().anchoredPosition;
                        tv1.x = -(Screen.width * 0.5f / skala - 50f);
                        tv1.y = 32f;
                        leftklik.gameObject.GetComponent<RectTransform>().anchoredPosition = tv1;
                        var tv2 = rightklik.gameObject.GetComponent<RectTransform>().anchoredPosition;
                        tv2.y = 32f;
                        tv2.x = (Screen.width * 0.5f / skala - 50f);
                        rightklik.gameObject.GetComponent<RectTransform>().anchoredPosition = tv2;
                        leftklik.gameObject.GetComponent<RectTransform>().sizeDelta = new Vector2(100f, 200f);
                        rightklik.gameObject.GetComponent<RectTransform>().sizeDelta = new Vector2(100f, 200f);
                    }
                    else if (old_przycisk == 2)
                    {
                        var tv1 = leftklik.gameObject.GetComponent<RectTransform>().anchoredPosition;
                        tv1.x = (Screen.width * 0.5f / skala - 50f);
                        if (old_kierunek == 1)
                        {
                            tv1.y = 132f;
                        }
                        else
                        {
                            tv1.y = 32f;
                        }
                        leftklik.gameObject.GetComponent<RectTransform>().anchoredPosition = tv1;
                        var tv2 = rightklik.gameObject.GetComponent<RectTransform>().anchoredPosition;
                        if (old_kierunek == 1)
                        {
                            tv2.y = 32f;
                        }
                        else
                        {
                            tv2.y = 132f;
                        }
                        tv2.x = (Screen.width * 0.5f / skala - 50f);
                        rightklik.gameObject.GetComponent<RectTransform>().anchoredPosition = tv2;
                        leftklik.gameObject.GetComponent<RectTransform>().sizeDelta = new Vector2(100f, 100f);
                        rightklik.gameObject.GetComponent<RectTransform>().sizeDelta = new Vector2(100f, 100f);
                    }
                    else if (old_przycisk == 3)
                    {
                        var tv1 = leftklik.gameObject.GetComponent<RectTransform>().anchoredPosition;
                        tv1.x = -(Screen.width * 0.5f / skala - 50f);
                        if (old_kierunek == 1)
                        {
                            tv1.y = 132f;
                        }
                        else
                        {
                            tv1.y = 32f;
                        }
                        leftklik.gameObject.GetComponent<RectTransform>().anchoredPosition = tv1;
                        var tv2 = rightklik.gameObject.transform.position;
                        if (old_kierunek == 1)
                        {
                            tv2.y = 32f;
                        }
                        else
                        {
                            tv2.y = 132f;
                        }
                        tv2.x = -(Screen.width * 0.5f / skala - 50f);
                        rightklik.gameObject.GetComponent<RectTransform>().anchoredPosition = tv2;
                        leftklik.gameObject.GetComponent<RectTransform>().sizeDelta = new Vector2(100f, 100f);
                        rightklik.gameObject.GetComponent<RectTransform>().sizeDelta = new Vector2(100f, 100f);
                    }

                    

                }

                // Recorded on every mouse-move frame, so the next comparison uses current values.
                oldscreenwidth = Screen.width;
                oldskala = skala;


                bottom_panel.GetComponent<clear_panel>().turnOn("");

            }



            lastMousePosition = Input.mousePosition;


            // The zoom is clamped after the pinch update and before any layout uses it.
            skala2 = Mathf.Max(skala2, 1f);
            skala2 = Mathf.Min(skala2, 3f);

            if (siup != old_siup)
            {
                w2 = siup;
            }



            old_siup = siup;

            // Paging only happens at zoom 1. When zoomed, w2 acts as a pan that is clamped further
            // down.
            if (skala2 == 1f)
            {

                float kierunek = 1f;
                if (!mc.readDirection[mc.whatAreWereading.Split('_')[1]])
                {
                    kierunek = -1f;
                }

                // On the first page, a drag backward (kierunek*w2 < 0) is cancelled, and on the
                // last page a drag forward is cancelled, so the slider never goes out of range.
                if (
                    ((ss.value == ss.minValue) && (kierunek * w2 < 0f))
                    )
                {
                    jumppage = false;
                    w2 = 0f;
                }

                if (
                    ((ss.value == ss.maxValue) && (kierunek * w2 > 0f))
                    )
                {
                    jumppage = false;
                    w2 = 0f;
                }



                // The neighbouring pages g_left and g_right show only while the panel is
                // displaced.
                if (w2 != 0f)
                {
                    g_left.SetActive(true);
                    g_right.SetActive(true);
                }
                else
                {
                    g_left.SetActive(false);
                    g_right.SetActive(false);
                }

                h2 = 0f;


                // Comparing rounded thousandths lets a value within rounding of a full width count
                // as reached. Example: w = 960 and w2 = 959.9996 gives 960000 >= 960000, so the
                // page turns.
                if (Mathf.Round((Mathf.Abs(1000f * w2)))
                    >= Mathf.Round((1000f * ((Screen.width) / skala))))
                {
                    bottom_panel.GetComponent<clear_panel>().turnOn("");
                    // The sign of kierunek*w2 picks the slider step. The offsets and zoom are then
                    // reset, and the current touch is blocked from dragging further.
                    if (kierunek * w2 > 0f)
                    {
                        ss.value = ss.value + 1;
                    }
                    if (kierunek * w2 < 0f)
                    {
                        ss.value = ss.value - 1;
                    }
                    w2 = 0f;
                    h2 = 0f;
                    skala2 = 1f;
                    stop_touch_count = true;
                    jumppage = false;
                }

                // After release, a drag shorter than half a width decays by 10% per frame.
                // Example: w2 = 100 drops below 0.1 after 66 frames and is then zeroed.
                if (
                    touch_done &&
                    (Mathf.Abs(w2) > 0f) && (Mathf.Abs(w2) < 0.5f * ((Screen.width) / skala)) &&
                    (!jumppage)
                    )
                {
                    w2 = 0.9f * w2;


                    if (Mathf.Abs(w2) < 0.1f)
                    {
                        w2 = 0f;
                    }
                }
                else if (
                    jumppage
                    ||
                    (touch_done &&
                    (Mathf.Abs(w2) >= 0.5f * ((Screen.width) / skala)) && (Mathf.Abs(w2) < 1f * ((Screen.width) / skala)))

                    )
                {
                    // A jump, or a release past half a width, multiplies w2 each frame. Within
                    // 0.01 of a full width, w2 is set to exactly ±width so that the page-turn
                    // check fires on the next frame.
                    w2 = speed_of_jump * w2;

                    if (Mathf.Abs(w2) > ((Screen.width) / skala) - 0.01f)
                    {
                        w2 = Mathf.Sign(w2) * 1f * ((Screen.width) / skala);
                    }
                }


            }
            else
            {
                g_left.SetActive(false);
                g_right.SetActive(false);
            }



            //////////////////////////////////////////////////

            w = Screen.width / skala;
            // w and h are recomputed every frame, so screen or scale changes are picked up.
            h = Screen.height / skala - 32f;


            // Aspect values above 1 mean the content is wider than tall.
            float aspect = rt2.GetComponentInChildren<AspectRatioFitter>().aspectRatio;

            float current_width = 0f;
            float current_height = 0f;

            float xx = 0f;
            float yy = 0f;





            // Wide content fills the width and yy keeps the leftover height. Example: w = 960, h =
            // 508, aspect 2 gives a height of 480, so yy = 28.
            if (aspect > 1f)
            {
                current_width = skala2 * w;
                current_height = skala2 * w / aspect;

                if (current_height < h)
                {
                    yy = (h - current_height);
                }

            }
            else
            {
                // Tall content fills the height and xx keeps the leftover width.
                current_height = skala2 * h;
                current_width = current_height * aspect;

                if (current_width < w)
                {
                    xx = (w - current_width);
                }

            }


            ax = w2;
            ay = h2;



            // When zoomed, the pan is limited so the content edge cannot pass the viewport edge,
            // with half the letterbox slack added. Example: current_width 1920, w 960 and xx 0
            // give a limit of 480. The clamped value is written back so that w2 and h2 cannot grow
            // past it.
            if (skala2 > 1f)
            {
                if (Mathf.Abs(ay) + 0.5f * h + 0.5f * yy > 0.5f * current_height)
                {
                    ay = Mathf.Sign(ay) * (0.5f * current_height - 0.5f * h + 0.5f * yy);
                    h2 = ay;
                }
                    


                if (Mathf.Abs(ax) + 0.5f * w + 0.5f * xx > 0.5f * current_width)
                {
                    ax = Mathf.Sign(ax) * (0.5f * current_width - 0.5f * w + 0.5f * xx);
                    w2 = ax;
                }

                //Устанавливаем масштаб
            }


            // The side panels sit one viewport width to either side of the pan, so they follow the
            // drag. Example: ax = -200 with w = 960 places left at -1160 and right at 760.
            rt.sizeDelta = new Vector2(skala2 * w, skala2 * h);
            rt.anchoredPosition = new Vector2(ax, ay);
            rt_left.offsetMin = new Vector2(-(w - ax), 0f);
            rt_left.offsetMax = new Vector2(-(w - ax), 0f);
            rt_right.offsetMin = new Vector2((w + ax), 0f);
            rt_right.offsetMax = new Vector2((w + ax), 0f);
        }

    }
}
