/*
 * Ties vertical scrolling of this object's ScrollRect to whether the viewport object is active,
 * rechecked every frame after Start caches the components.
 */
using UnityEngine;
using UnityEngine.UI;

public class DragVsClickScriptWEBGL : MonoBehaviour
{
    /// <summary>
    /// Set true between begin-drag and end-drag by FixScrollRectWEBGL.
    /// </summary>
    public bool draglock;
    public GameObject viewport;

    private main_control mc;
    private RectTransform rs;
    private ScrollRect sc;
    private RectTransform rt;
    private float old = 0;
    private float olds = 0;
    
    
    // Use this for initialization
    
    void Start ()
    {
        mc = GetComponentInParent<main_control>();
        rs = GetComponent<RectTransform>();
        sc = GetComponent<ScrollRect>();
        if(viewport!=null)
        {
            rt = viewport.GetComponent<RectTransform>();
        }
    }

    // Update is called once per frame
    void Update ()
    {
        if(viewport!=null)
        {
            // Assigning only on a mismatch logs once per state change, not every frame.
            if(sc.vertical!=viewport.activeSelf)
            {
                sc.vertical=viewport.activeSelf;
                Debug.Log("CIUMP");
            }
        }
    }
    
    
}
