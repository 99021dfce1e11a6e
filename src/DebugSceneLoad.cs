using UnityEngine;

public class DebugSceneLoad : MonoBehaviour {
	
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	/// <summary>
	/// Loads the Start scene by its name in Constants.SceneNames.
	/// </summary>
	public void GoToStart(){
		UnityEngine.SceneManagement.SceneManager.LoadScene(Constants.SceneNames.Start.ToString());
	}
}
