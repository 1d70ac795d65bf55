using UnityEngine;

public class WindowReset : uLink.MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		// R forces a 640x480 window.
		if(Input.GetKeyDown(KeyCode.R)) {
			Screen.SetResolution(640, 480, false);
		}
	}
}
