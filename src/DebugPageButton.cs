using UnityEngine;

public class DebugPageButton : MonoBehaviour {
	public string openPage ;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	void OnClick(){
		// Searches up the parents, so a button outside a DebugTools hierarchy does nothing.
		DebugTools debugRoot = NGUITools.FindInParents<DebugTools>(transform);
		if (debugRoot != null) {
			debugRoot.showPage(openPage);
		}
	}
}
