/*
 * Sizes a GridLayoutGroup's cells so whole columns fill the RectTransform's width minus 20. Cell
 * height keeps a 127:182 width-to-height ratio. The sizes are recomputed whenever that width
 * differs from the previous fixed update.
 */
using UnityEngine;
using UnityEngine.UI;

public class content_middle : MonoBehaviour
{
	private float w;
	private float old_w;
	private RectTransform r;
	private GridLayoutGroup g;
    // Use this for initialization
    void Start () {
		r = gameObject.GetComponent<RectTransform>();
        g = gameObject.GetComponent<GridLayoutGroup>();
		w = r.rect.width-20;
        actualize_size();
        old_w = w;                     
	}

    private void actualize_size()
    {
        // Each column takes about 110 units including 10 of spacing. For w 330 this gives
        // floor(340/110) = 3 columns, cell width (330 - 30 + 10)/3 ≈ 103.3, and height
        // round(103.3*182/127) = 148.
        float howmanytimes = Mathf.Floor((w + 10) / 110);
        float size = (w - (10) * howmanytimes + 10) / howmanytimes;
        g.cellSize = new Vector2(size, Mathf.Round(size*182f/127f));
    }
	
	void  FixedUpdate () {
		w = r.rect.width-20;
        if (old_w != w)
        {
            actualize_size();
            
        }
        old_w = w;
    }
}
