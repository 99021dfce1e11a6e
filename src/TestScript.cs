using UnityEngine;

public class TestScript : MonoBehaviour {

	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	/// <summary>
	/// Public with no parameters; it only writes a fixed test message.
	/// </summary>
	public void DoPrintSomething (){
		LogLog.Log ("Print Something");
	}
}
