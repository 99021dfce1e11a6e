using UnityEngine;

public class BtnTestShare : MonoBehaviour {

	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	void OnClick() {
		// Posts the same fixed sample result on every click.
		BasicFacebookSocial.Instance.ShareResult(0, 1, 40, 909);
	}	
}
