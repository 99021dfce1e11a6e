using UnityEngine;

public class BgResizer : MonoBehaviour {

	// Use this for initialization
	void Start () {
		Camera cam = Camera.main;
		LogLog.Log("Main Cam aspect = " + cam.aspect);
		// Only landscape screens scale, uniformly, by the aspect ratio. At 16:9 that is about
		// 1.78.
		if(cam.aspect > 1.0f){
			gameObject.transform.localScale = new Vector3 (cam.aspect,cam.aspect,cam.aspect);
		}
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
