/*
 * Turns touch input into panning, pinch zoom and swipe-driven steps of the Slider ss, and lays out
 * the two step buttons. Start sizes this RectTransform to the screen in canvas units, and klikleft
 * and klikright step ss in a direction that flips with mc.readDirection. Each Update adds touch
 * movement to offsets w2 and h2 and pinch movement to zoom skala2. When |w2| reaches one screen
 * width, ss is stepped and mc.JumpLock is set; otherwise a released drag decays or springs
 * outward. The offsets are then clamped to the scaled content bounds and written to rt and the
 * side panels rt_left and rt_right.
 */
using UnityEngine;
using UnityEngine.UI;

public class touch_control: MonoBehaviour
{
	private float w;
	private float h;
	private float ax;
	private float ay;
	/// <summary>
	/// Cached CanvasScaler.scaleFactor: pixels divided by it give canvas units, and canvas units
	/// times it give pixels, as in the 32*skala touch checks.
	/// </summary>
	private float skala;
	/// <summary>
	/// Horizontal drag offset in canvas units; when its size reaches the screen width in canvas
	/// units, ss is stepped.
	/// </summary>
	public float w2;
	public float h2;
	/// <summary>
	/// Zoom factor, clamped to [1,3] every Update; swipes step ss only at exactly 1.
	/// </summary>
	public float skala2;
	CanvasScaler cs;
	public Slider ss;
	private RectTransform rt;
	private RectTransform rt2;
	private RectTransform rt_left;
	private RectTransform rt_right;
	private RectTransform rt_center;
	public GameObject g;
	public GameObject g_sub;
	public GameObject g_left;
	public GameObject g_right;
	public GameObject g_left_sub;
	public GameObject g_right_sub;
	public Button leftklik;
	public Button rightklik;
	public Text test;
	public GameObject bottom_panel;
	public float swipe_speed;
	/// <summary>
	/// Set after a step so a continuing touch stops dragging until all fingers lift or lockswipe
	/// runs out.
	/// </summary>
	bool stop_touch_count;
	int old_touch_count;
	/// <summary>
	/// Any change to this public value since the last frame is copied into w2.
	/// </summary>
	public float siup;
	/// <summary>
	/// Multiplier applied to w2 each frame while springing; for example 1.2 takes 600 to 720.
	/// </summary>
	public float speed_of_jump;

	/// <summary>
	/// The starting values -1, -2, 100 and -1 below differ from anything the checks in Update
	/// compare them with, so the first mouse movement always rebuilds button colour and layout.
	/// </summary>
	private int old_przycisk=-1;
	private int old_kierunek=-2;
	private float old_siup;
	private float old_color=100.0f;
	private bool touch_done=true;
	/// <summary>
	/// Countdown in seconds; it is reset to 1 by each button click and lets touches through again
	/// once it drops to zero even if stop_touch_count is set.
	/// </summary>
	private float lockswipe=1f;
	private int oldscreenwidth=1;
	private float oldskala=-1f;
	private Vector3 lastMousePosition=new Vector3(0f,0f,0f);
	/// <summary>
	/// Set by a fast swipe; it forces the springing branch, so w2 grows to a full width and causes
	/// a step.
	/// </summary>
	private bool jumppage;
	main_control mc;
	// Start is called before the first frame update
	void Start()
	{
		leftklik.onClick.AddListener(klikleft);
		rightklik.onClick.AddListener(klikright);
		
		mc=gameObject.GetComponentInParent<main_control>();
		cs=gameObject.GetComponentInParent<CanvasScaler>();
	

		skala=cs.scaleFactor;
		w=Screen.width/skala;
		// Thirty-two canvas units are kept free at the bottom; for example a 1080x1920 screen with
		// scale 2 gives w=540 and h=928.
		h=Screen.height/skala-32.0f;
		

		ax=0.0f;
		ay=0.0f;
		

		rt=gameObject.GetComponent<RectTransform>();
		rt_left=g_left.GetComponent<RectTransform>();
		rt_center=g.GetComponent<RectTransform>();
		rt_right=g_right.GetComponent<RectTransform>();
		rt2=g.GetComponent<RectTransform>();
		rt.sizeDelta=new Vector2(w,h);
		
		rt.anchoredPosition=new Vector2(ax,ay);
		bottom_panel.SetActive(false);
		
	}

	/// <summary>
	/// Steps ss back by one when mc.readDirection is false for the current key, forward otherwise.
	/// On a wide view it steps by two while the value is strictly between 0 and maxValue-2; with
	/// maxValue 10, the value 5 goes to 3, but 0 moves by one.
	/// </summary>
	void klikleft(){

		
		mc.reduceFrames=true;
		mc.lastscreenhit=200;
		RectTransform rt_asp;
		// The view's size comes from mc.obiekty[32], minus the same 32-unit strip.
		rt_asp=mc.obiekty[32].GetComponent<RectTransform>();
		float width_asp=rt_asp.rect.width;
		float height_asp=rt_asp.rect.height-32.0f;
		
		lockswipe=1f;
		
		// The key is the second '_'-separated part of mc.whatAreWereading; a string without '_'
		// makes the index throw.
		if (!mc.readDirection[mc.whatAreWereading.Split(new char[] {'_'})[1]]) {
			
			if (width_asp/height_asp>1.395604395f || (width_asp>height_asp && mc.twoflag))
			{
				if (ss.value>0 && ss.value<ss.maxValue-2){
					ss.value=ss.value-2;
					return;
				}
			}
			
			ss.value--;
		}
		else
		{
			if (width_asp/height_asp>1.395604395f || (width_asp>height_asp && mc.twoflag))
			{
				if (ss.value>0 && ss.value<ss.maxValue-2){
					ss.value=ss.value+2;
					return;
				}
			}
			ss.value++;
		}
	}
	/// <summary>
	/// Mirror of klikleft with the directions swapped.
	/// </summary>
	void klikright() {
			
			mc.reduceFrames=true;
			mc.lastscreenhit=200;
			RectTransform rt_asp;
			rt_asp=mc.obiekty[32].GetComponent<RectTransform>();
			float width_asp=rt_asp.rect.width;
			float height_asp=rt_asp.rect.height-32.0f;
		
			lockswipe=1f;
		
			if (!mc.readDirection[mc.whatAreWereading.Split(new char[] {'_'})[1]]) {
			
				if (width_asp/height_asp>1.395604395f || (width_asp>height_asp && mc.twoflag))
				{
					if (ss.value>0 && ss.value<ss.maxValue-2){
						ss.value=ss.value+2;
						return;
					}
				}
				ss.value++;
			}
			else
			{
				if (width_asp/height_asp>1.395604395f || (width_asp>height_asp && mc.twoflag))
				{
					if (ss.value>0 && ss.value<ss.maxValue-2){
						ss.value=ss.value-2;
						return;
					}
				}
				ss.value--;
			}
	}
	void Update()
	{

		if (lockswipe>0){
			lockswipe-=Time.deltaTime;
		}
		if (gameObject.activeSelf){
		skala=cs.scaleFactor;
		// Touches are ignored while mc.touchobstructed or mc.JumpLock is set; frames with no touch
		// mark the drag as released and clear stop_touch_count.
		if (Input.touchCount >0 && !mc.touchobstructed && !mc.JumpLock) {
				

					if (!stop_touch_count || lockswipe<=0.0f){
						touch_done=false;
						if (Input.touchCount ==2)
						{
							mc.reduceFrames=true;
							mc.lastscreenhit=200;
							// Store both touches.
							Touch touchZero = Input.GetTouch(0);
							Touch touchOne = Input.GetTouch(1);

							// Both fingers must be above the bottom strip, measured in pixels.
							if (touchZero.position.y>32.0f*skala && touchOne.position.y>32.0f*skala){
							// Find the position in the previous frame of each touch.
							Vector2 touchZeroPrevPos = touchZero.position - touchZero.deltaPosition;
							Vector2 touchOnePrevPos = touchOne.position - touchOne.deltaPosition;

							// Find the magnitude of the vector (distance) between the touches in each frame.
							float prevTouchDeltaMag = (touchZeroPrevPos - touchOnePrevPos).magnitude;
							float touchDeltaMag = (touchZero.position - touchOne.position).magnitude;

							// Find the difference in the distances between each frame.
							float deltaMagnitudeDiff = prevTouchDeltaMag - touchDeltaMag;

								// Spreading the fingers makes the difference negative, so zoom
								// grows; 40 pixels wider adds 0.1.
								skala2+=(-0.0025f)*deltaMagnitudeDiff;

						}


						}
						
						if (Input.touchCount ==1){
							mc.reduceFrames=true;
							mc.lastscreenhit=200;
							Touch touchZero = Input.GetTouch(0);
							// A single touch is ignored in the bottom strip and in the 100-unit
							// squares above it at both screen edges, where the buttons sit.
							if (touchZero.position.y>32.0f*skala && !(touchZero.position.y<132.0f*skala && touchZero.position.x<100.0f*skala) && !(touchZero.position.y<132.0f*skala && (Screen.width-touchZero.position.x)<100.0f*skala)){
								Vector2 td=touchZero.deltaPosition;
								
								w2+=(td.x)*swipe_speed;
							// One frame's movement past the stored "dlugoscSwipe" value (default
							// skala*30/2.4, which is 25 at scale 2), in a direction allowed by
							// mc.swiperight or mc.swipeleft, marks a fast swipe.
							if (Mathf.Abs((td.x)*swipe_speed)>PlayerPrefs.GetFloat("dlugoscSwipe",skala*30.0f/2.4f)){
								if ((((td.x)*swipe_speed>0 && mc.swiperight) || ((td.x)*swipe_speed<0 && mc.swipeleft))) {
									jumppage=true;
								}	
							}
								h2+=(td.y)*swipe_speed;
							}

							}
						
						
						
												

						}
				
			}
			else
			{
				touch_done=true;
				stop_touch_count=false;
			}

			// Button colour and layout are checked only on frames where Input.mousePosition moved.
			if (Input.mousePosition != lastMousePosition){
				int kierunek=1;
				if (!mc.readDirection[mc.whatAreWereading.Split(new char[] {'_'})[1]]){
					kierunek=-1;
				}

				if (old_color!=PlayerPrefs.GetFloat("PrzezroczystoscGuzikow",50.0f)){
					old_color=PlayerPrefs.GetFloat("PrzezroczystoscGuzikow",50.0f);

					// Images get half the stored percentage as alpha and texts the full
					// percentage, so the default 50 gives 0.25 and 0.5.
					leftklik.gameObject.GetComponent<Image>().color=new Color (1.0f, 1.0f, 1.0f,(0.5f)*(old_color)/100.0f);	
					leftklik.gameObject.GetComponentInChildren<Text>().color=new Color (0.196078434f, 0.196078434f, 0.196078434f,(1.0f)*(old_color)/100.0f);
					rightklik.gameObject.GetComponentInChildren<Text>().color=new Color (0.196078434f, 0.196078434f, 0.196078434f,(1.0f)*(old_color)/100.0f);		
					rightklik.gameObject.GetComponent<Image>().color=new Color (1.0f, 1.0f, 1.0f,(0.5f)*(old_color)/100.0f);	
									
				}

				// Mode 0 puts 100x100 buttons at opposite edges and mode 1 puts 100x200 buttons
				// there. Mode 2 stacks both at the right edge and mode 3 at the left, ordered by
				// direction. An edge x of width 1080 at scale 2 is 270-50=220.
				if (old_przycisk!=PlayerPrefs.GetInt("przyciski",2) || kierunek!=old_kierunek || oldscreenwidth!=Screen.width || oldskala!=skala){
					old_kierunek=kierunek;
					old_przycisk=PlayerPrefs.GetInt("przyciski",2);
				if (old_przycisk==0){
					Vector3 tv;
					tv=leftklik.gameObject.GetComponent<RectTransform>().anchoredPosition;
					tv.x=-(Screen.width*.5f/skala-50.0f);
					tv.y=32.0f;
					leftklik.gameObject.GetComponent<RectTransform>().anchoredPosition=tv;
					tv=rightklik.gameObject.GetComponent<RectTransform>().anchoredPosition;
					tv.y=32.0f;
					tv.x=(Screen.width*.5f/skala-50.0f);
					rightklik.gameObject.GetComponent<RectTransform>().anchoredPosition=tv;
					leftklik.gameObject.GetComponent<RectTransform>().sizeDelta=new Vector2(100,100);
					rightklik.gameObject.GetComponent<RectTransform>().sizeDelta=new Vector2(100,100);
				}
				else if (old_przycisk==1){
					Vector3 tv;
					tv=leftklik.gameObject.GetComponent<RectTransform>().anchoredPosition;
					tv.x=-(Screen.width*.5f/skala-50.0f);
					tv.y=32.0f;
					leftklik.gameObject.GetComponent<RectTransform>().anchoredPosition=tv;
					tv=rightklik.gameObject.GetComponent<RectTransform>().anchoredPosition;
					tv.y=32.0f;
					tv.x=(Screen.width*.5f/skala-50.0f);
					rightklik.gameObject.GetComponent<RectTransform>().anchoredPosition=tv;
					leftklik.gameObject.GetComponent<RectTransform>().sizeDelta=new Vector2(100,200);
					rightklik.gameObject.GetComponent<RectTransform>().sizeDelta=new Vector2(100,200);
				}
				else if (old_przycisk==2){
					Vector3 tv;
					tv=leftklik.gameObject.GetComponent<RectTransform>().anchoredPosition;
					tv.x=(Screen.width*.5f/skala-50.0f);
					if (old_kierunek==1){
						tv.y=132.0f;
					}else{
						tv.y=32.0f;
					}
					leftklik.gameObject.GetComponent<RectTransform>().anchoredPosition=tv;
					tv=rightklik.gameObject.GetComponent<RectTransform>().anchoredPosition;
					if (old_kierunek==1){
						tv.y=32.0f;
					}else{
						tv.y=132.0f;
					}
					tv.x=(Screen.width*.5f/skala-50.0f);
					rightklik.gameObject.GetComponent<RectTransform>().anchoredPosition=tv;
					leftklik.gameObject.GetComponent<RectTransform>().sizeDelta=new Vector2(100,100);
					rightklik.gameObject.GetComponent<RectTransform>().sizeDelta=new Vector2(100,100);
				}
				else if (old_przycisk==3){
					Vector3 tv;
					tv=leftklik.gameObject.GetComponent<RectTransform>().anchoredPosition;
					tv.x=-(Screen.width*.5f/skala-50.0f);
					if (old_kierunek==1){
						tv.y=132.0f;
					}else{
						tv.y=32.0f;
					}
					leftklik.gameObject.GetComponent<RectTransform>().anchoredPosition=tv;
					tv=rightklik.gameObject.transform.position;
					if (old_kierunek==1){
						tv.y=32.0f;
					}else{
						tv.y=132.0f;
					}
					tv.x=-(Screen.width*.5f/skala-50.0f);
					rightklik.gameObject.GetComponent<RectTransform>().anchoredPosition=tv;
					leftklik.gameObject.GetComponent<RectTransform>().sizeDelta=new Vector2(100,100);
					rightklik.gameObject.GetComponent<RectTransform>().sizeDelta=new Vector2(100,100);
				}
				}
				oldscreenwidth=Screen.width;
				oldskala=skala;
					
				// Called on every frame where the mouse moved, whether or not the layout changed.
				bottom_panel.GetComponent<clear_panel>().turnOn("");
				
			}
			RectTransform rt_asp;
			rt_asp=mc.obiekty[32].GetComponent<RectTransform>();
			float width_asp=rt_asp.rect.width;
			float height_asp=rt_asp.rect.height-32.0f;
			lastMousePosition=Input.mousePosition;
			skala2=Mathf.Max(skala2,1.0f);
			skala2=Mathf.Min(skala2,3.0f);
			if (siup!=old_siup){
				w2=siup;
			}
			old_siup=siup;
			if (skala2==1.0f){
				

				float kier=1.0f;
				if (!mc.readDirection[mc.whatAreWereading.Split(new char[] {'_'})[1]]){
					kier=-1.0f;
				}
				// At either end of the slider, a drag toward the missing side is cancelled.
				if (ss.value==ss.minValue && kier*w2<0.0f){
					jumppage=false;
					w2=0.0f;
				}

				if (ss.value==ss.maxValue && kier*w2>0.0f){
					jumppage=false;
					w2=0.0f;
				}
				if (!mc.JumpLock){
				if (w2!=0.0f)
				{
				g_left.SetActive(true);
				g_right.SetActive(true);
				}else
				{
				g_left.SetActive(false);
				g_right.SetActive(false);
				}
				}
				// Vertical panning is off at zoom 1.
				h2=0.0f;
				

			// Values are compared after rounding to thousandths, so w2 snapped to exactly one
			// width (540 at w=540) triggers the step.
			if (!mc.JumpLock && Mathf.Round(Mathf.Abs(1000.0f*w2))>=Mathf.Round(1000.0f*(Screen.width/skala)))
			{
				
			bottom_panel.GetComponent<clear_panel>().turnOn("");
			mc.JumpLock=true;
			
			// Stepping follows the same one-or-two rule as the buttons.
			if (kier*w2>0.0f)
			{
				if ((width_asp/height_asp>1.395604395f || (width_asp>height_asp && mc.twoflag)) && ss.value>0 && ss.value<ss.maxValue-2)
				{
					ss.value=ss.value+2;
				}
				else
				{
					ss.value++;
				}
			}
			if (kier*w2<0.0f)
			{
				if ((width_asp/height_asp>1.395604395f || (width_asp>height_asp && mc.twoflag)) && ss.value>0 && ss.value<ss.maxValue-2)
				{
					ss.value=ss.value-2;
				}
				else
				{
					ss.value--;
				}
			}
			// Zoom resets and touches stay blocked until fingers lift or lockswipe expires; w2
			// itself is left as it is.
			skala2=1.0f;
			stop_touch_count=true;
			jumppage=false;
			}
			// A released drag under half a width shrinks by 10% per frame (100, 90, 81, …) and
			// snaps to 0 below 0.1.
			if (touch_done && Mathf.Abs(w2)>0.0f && Mathf.Abs(w2)<0.5f*(Screen.width/skala) && !jumppage){
				w2=0.9f*w2;
				if (Mathf.Abs(w2)<0.1f){
					w2=0.0f;
			}
			}else if (jumppage || (touch_done && Mathf.Abs(w2)>=0.5f*(Screen.width/skala) && Mathf.Abs(w2)<1f*(Screen.width/skala))){
				w2=speed_of_jump*w2;
				if (Mathf.Abs(w2)>Screen.width/skala-0.01f){
					w2=Mathf.Sign(w2)*1.0f*(Screen.width/skala);
				}
				
			}
			}else{
				
				g_left.SetActive(false);
				g_right.SetActive(false);
			}
			// Two pages are shown only while the value is strictly between 1 and maxValue-3, a
			// narrower range than the stepping rule; with maxValue 10 that is 2 to 6.
			float ile_stron=1.0f;
			if (width_asp/height_asp>1.395604395f || (width_asp>height_asp && mc.twoflag))
            {
                if (ss.value>1 && ss.value<ss.maxValue-3){
                    ile_stron=2.0f;
                }
            }
			w=Screen.width/skala;
			h=Screen.height/skala-32.0f;
			
			float c=rt2.GetComponentInChildren<control_aspect>().aspectRatio;

			// Wide content fits the width, and yl is the unused height. With w=540, h=928, c=1.5
			// and zoom 2, this gives tmpw=1080 and tmph=720, a horizontal pan limit of 270 and a
			// vertical limit of 0.
			if (c>1.0f){
				 float tmpw=skala2*w*ile_stron;
				 float tmph=skala2*w/c;
				 float xl=0.0f;
				 float yl=0.0f;
				 if (tmph<h){

				 	yl=h-tmph;
				 }
				ax=w2;
				ay=h2;
				if (skala2>1.0f){
					
				if (Mathf.Abs(h2)+0.5f*h+0.5f*yl>0.5f*tmph){
					
					h2=Mathf.Sign(h2)*(0.5f*tmph-0.5f*h+0.5f*yl);
					ay=h2;
				}
				if (Mathf.Abs(w2)+0.5f*w+0.5f*xl>0.5f*tmpw){
					w2=Mathf.Sign(w2)*(0.5f*tmpw-0.5f*w+0.5f*xl);
					ax=w2;
				}
				}
			}else{
				 // Tall content fits the height, and xl is the unused width, which widens the
				 // horizontal limit the same way.
				 float tmph=skala2*h;
				 float tmpw=tmph*c*ile_stron;
				 float xl=0.0f;
				 float yl=0.0f;
				 if (tmpw<w){
				 	xl=w-tmpw;
				 }

				ax=w2;
				ay=h2;
				if (skala2>1.0f){
				if (Mathf.Abs(h2)+0.5f*h+0.5f*yl>0.5f*tmph){
					
					h2=Mathf.Sign(h2)*(0.5f*tmph-0.5f*h+0.5f*yl);
					ay=h2;
				}
				if (Mathf.Abs(w2)+0.5f*w+0.5f*xl>0.5f*tmpw){
					w2=Mathf.Sign(w2)*(0.5f*tmpw-0.5f*w+0.5f*xl);
					ax=w2;
				}
				}
				
			}
		
		// Scale is always applied, but positions are frozen while mc.JumpLock is set.
		rt.localScale=new Vector3(skala2,skala2,skala2);
		rt.sizeDelta=new Vector2(w,h);
		if (!mc.JumpLock){
		rt.anchoredPosition=new Vector2(ax,ay);
		// The side panels sit one view width left and right of the offset, so they slide in with
		// the drag.
		rt_left.offsetMin=new Vector2(-(w-ax),0.0f);
		rt_left.offsetMax=new Vector2(-(w-ax),0.0f);
		rt_right.offsetMin=new Vector2(w+ax,0.0f);
		rt_right.offsetMax=new Vector2(w+ax,0.0f);
		}
		

}
	}
}
