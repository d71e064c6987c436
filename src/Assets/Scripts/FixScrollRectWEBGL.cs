/*
 * Relays drag and scroll events from this object to MainScroll so that moving the pointer over it
 * still scrolls that view.
 */
using UnityEngine;
using UnityEngine.EventSystems;
public class FixScrollRectWEBGL : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler, IScrollHandler
{
    public UnityEngine.UI.ScrollRect MainScroll;

    /// <summary>
    /// Needs a DragVsClickScriptWEBGL on MainScroll; draglock stays true until OnEndDrag.
    /// </summary>
    public void OnBeginDrag(PointerEventData eventData) { MainScroll.OnBeginDrag(eventData); MainScroll.GetComponent<DragVsClickScriptWEBGL>().draglock = true; }
    public void OnDrag(PointerEventData eventData) { MainScroll.OnDrag(eventData); }
    public void OnEndDrag(PointerEventData eventData) { MainScroll.OnEndDrag(eventData); MainScroll.GetComponent<DragVsClickScriptWEBGL>().draglock = false; }
    public void OnScroll(PointerEventData data) { MainScroll.OnScroll(data); }
}
