using UnityEngine;

public class DebugSceneLoad : MonoBehaviour {
	
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	/// <summary>
	/// Loads by scene name, so "start" must be included in the build.
	/// </summary>
	public void GoToStart(){
		UnityEngine.SceneManagement.SceneManager.LoadScene(Constants.SceneNames.Start.ToString());
	}
}
