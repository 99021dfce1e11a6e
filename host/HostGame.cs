// Registers the scenes and prefabs that Unity would load, and reads the settings from the environment.
using System;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Host
{
	public static class HostGame
	{
		/// <summary>Seconds of frames that run after each command, so its result is on screen.</summary>
		public const float StepSeconds = 1f;

		public static string LevelsUrl => Environment.GetEnvironmentVariable("LEVELS_URL") ?? string.Empty;

		public static void Boot()
		{
			HostRuntime.Reset();
			Prefabs.Register();
			HostRuntime.RegisterScene(Constants.SceneNames.Start.ToString(), StartScene.Build);
			HostRuntime.RegisterScene(Constants.SceneNames.MapScene.ToString(), MapScene.Build);
			HostRuntime.RegisterScene(Constants.SceneNames.InGame.ToString(), InGameScene.Build);
		}

		public static void Start()
		{
			SceneManager.LoadScene(Constants.SceneNames.Start.ToString());
			HostRuntime.RunFrame();
		}
	}
}
