/*
 * Holds a Text reference and a deltaTime field, and defines no behaviour.
 */
using UnityEngine;
using UnityEngine.UI;

public class fps : MonoBehaviour {
	public Text fpsText;
	public float deltaTime = 0.0f;
}
