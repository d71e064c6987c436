/*
 * Forwards drag and scroll events caught by a nested element to MainScroll, so dragging over the
 * child still moves the outer ScrollRect. It also raises MainScroll's DragVsClickScript.draglock
 * from drag start until drag end.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
public class FixScrollRect : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler, IScrollHandler {
    public ScrollRect MainScroll;
    public void OnBeginDrag(PointerEventData eventData)
    {
        MainScroll.OnBeginDrag(eventData);
        // MainScroll's object must also carry a DragVsClickScript.
        MainScroll.GetComponent<DragVsClickScript>().draglock = true;
    }

    public void OnDrag(PointerEventData eventData)
    {
        MainScroll.OnDrag(eventData);
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        MainScroll.OnEndDrag(eventData);
        MainScroll.GetComponent<DragVsClickScript>().draglock = false;
    }
    public void OnScroll(PointerEventData data)
    {
        MainScroll.OnScroll(data);
    }
}
