/*
 * Its Start and Update callbacks are empty, so it does nothing.
 */
using UnityEngine;

public class checkForSwipe : MonoBehaviour {
    
	void Start () {
	}
	
	void Update () {
	}
}
