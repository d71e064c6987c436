/*
 * Keeps the attached ScrollRect's vertical scrolling switched on only while the assigned viewport
 * object is active. FixScrollRect sets draglock here for the length of each drag.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class DragVsClickScript : MonoBehaviour {
	main_control mc;
	RectTransform rt;
	RectTransform rs;
	ScrollRect sc;
	float old;
	float olds;

	public bool draglock;
	public GameObject viewport;
	// Use this for initialization
	void Start () {
		mc = GetComponentInParent<main_control>();
		rs = GetComponent<RectTransform>();
		sc = GetComponent<ScrollRect>();
		if (viewport != null) {
			rt = viewport.GetComponent<RectTransform>();
		}
	}
	void Update () {
		// Compares before assigning, so the ScrollRect is only written when the viewport's active
		// state has changed.
		if (viewport!=null && sc.vertical != viewport.activeSelf){
			sc.vertical = viewport.activeSelf;
		}
	}
}
