// Stand-in for UnityEngine.SceneManagement: scenes are the builders the host registered (HostRuntime.RegisterScene).
namespace UnityEngine.SceneManagement
{
	public enum LoadSceneMode { Single }

	public struct Scene
	{
		internal Scene(string name) { this.name = name; }
		public string name { get; }
	}

	public static class SceneManager
	{
		public static Scene GetActiveScene() => new Scene(HostRuntime.s_Scene);

		/// <summary>Happens at the start of the next frame: all but DontDestroyOnLoad objects go, then the builder runs.</summary>
		public static void LoadScene(string sceneName, LoadSceneMode mode = LoadSceneMode.Single)
		{
			if (HostRuntime.s_Scenes.ContainsKey(sceneName)) HostRuntime.s_LoadScene = sceneName;
			else Debug.LogError($"Scene '{sceneName}' couldn't be loaded because it has not been added to the build settings");
		}
	}
}
