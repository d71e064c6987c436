/*
 * Shrinks this object to fit small areas: each physics step it takes the shorter side of g's rect
 * and scales uniformly below 400.
 */
using UnityEngine;
using UnityEngine.UI;

public class field_scaler : MonoBehaviour {

	private float old_s;
	CanvasScaler cs;
	RectTransform r;
	Rect rr;
	public  GameObject g;

	// Use this for initialization
	void Start () {
		cs = GetComponentInParent<CanvasScaler>();
		r = GetComponent<RectTransform>();
		rr = g.GetComponent<RectTransform>().rect;
	}
	
	// Update is called once per frame
	void  FixedUpdate () {
		rr = g.GetComponent<RectTransform>().rect;
		float wys = rr.width *cs.scaleFactor ;
		float dl = rr.height *cs.scaleFactor ;
		float s = Mathf.Min(wys,dl)/cs.scaleFactor;
        
		if (s != old_s)
		{
			if (s < 400)
			{
				// A 300-unit side gives 0.75; scale is reapplied only when s changes.
				float fs = s / 400;
				r.localScale = new Vector3(fs, fs, fs);
			}
			else
			{
				r.localScale = new Vector3(1, 1, 1);
			}
		}

		old_s = s;
	}
}
