using UnityEngine;
/// <summary>
/// Fits this RectTransform inside obiekty[32] while keeping aspectRatio (width/height).
/// </summary>
public class control_aspect : MonoBehaviour {
	public main_control mc;
	public float aspectRatio = 0.6978022f;
	float last_proporcja;
	float old_aspect_ratio;
	RectTransform obiekty32rectransform;
	void Start () {
		mc = GetComponentInParent<main_control>();
		obiekty32rectransform = mc.obiekty[32].GetComponent<RectTransform>();
	}
	void Update () {
		if (obiekty32rectransform!= null){
			runU();
		}
	}
	public void runU()
	{
		if (obiekty32rectransform!= null){
			float width = obiekty32rectransform.rect.width;
			float height = obiekty32rectransform.rect.height - 32; // -32 bo mam pasek 32 pikselowy na gorze, a robi sie nam wtedy wszystko zbyt wysokie i nie widzi wtedy dojego konca
			// The ratio is compared rounded to four decimals, so the panel is resized only when
			// the shape or aspectRatio changes.
			if(last_proporcja != Mathf.Round(10000*width / height) || old_aspect_ratio != aspectRatio) {
				// 1.3956044 is twice the default aspectRatio. Above it, or when wider than tall
				// with mc.twoflag, the panel takes half the width. Example: 1200x1000 with twoflag
				// gives 600 x 859.8.
				if((width/height > 1.3956044f) || ((width > height) && mc.twoflag)) {
					if(width / height < 2f*aspectRatio) { 
						gameObject.GetComponent<RectTransform>().sizeDelta = new Vector2(width*0.5f,width*0.5f/aspectRatio);
					} else {
						gameObject.GetComponent<RectTransform>().sizeDelta = new Vector2(height*aspectRatio,height);
					}
				} else if(width / height < aspectRatio) {
					gameObject.GetComponent<RectTransform>().sizeDelta = new Vector2(width,width/aspectRatio);
				} else {
					gameObject.GetComponent<RectTransform>().sizeDelta = new Vector2(height*aspectRatio,height);
				}
				mc.last_proporcja = -1;
			}
			last_proporcja = Mathf.Round(10000 * width / height);
			old_aspect_ratio = aspectRatio;
		}
	}

	/// <summary>
	/// Must pick the same width as runU. It refetches mc because it may run before Start.
	/// </summary>
	public float getWidth()
	{
		mc = GetComponentInParent<main_control>();
		obiekty32rectransform = mc.obiekty[32].GetComponent<RectTransform>();
		float width = obiekty32rectransform.rect.width;
		float height = obiekty32rectransform.rect.height - 32; // -32 bo mam pasek 32 pikselowy na gorze, a robi sie nam wtedy wszystko zbyt wysokie i nie widzi wtedy dojego konca
		if((width/height > 1.3956044f) || ((width > height) && mc.twoflag)) {
			if(width / height < 2f*aspectRatio) { 
				return width*0.5f;
			} else {
				return height*aspectRatio;
			}
		} else if(width / height < aspectRatio) {
			return width;
		} else {
			return height*aspectRatio;
		}

	}
}
