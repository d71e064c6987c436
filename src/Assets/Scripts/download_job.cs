using UnityEngine;

public class download_job : MonoBehaviour {
	public bool wait;
	public bool online = true;

	// Use this for initialization
	void Start () {
		wait = false;
		online = true;
	}

	// Update is called once per frame
	void Update () {
		if(online) { // mogę pobierać
		}
	}
}
