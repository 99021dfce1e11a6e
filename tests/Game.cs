// Runs the game as the host does: a fresh save folder, the Start scene, typed commands.
using System;
using System.IO;
using System.Linq;
using Host;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
	public class Game : IDisposable
	{
		public readonly string DataDir = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
		readonly Commands m_Commands = new Commands(TextWriter.Null);

		public Game()
		{
			Directory.CreateDirectory(DataDir);
			HostRuntime.DataDir = DataDir;
			HostGame.Boot();
		}

		/// <summary>Starts the game; launches counts the earlier starts of this save.</summary>
		public Game Start()
		{
			HostGame.Start();
			return Run("wait 1");
		}

		public Game Run(params string[] lines)
		{
			foreach (var line in lines)
				m_Commands.Run(line);
			return this;
		}

		public string Screen => Commands.Show();

		public string Scene => UnityEngine.SceneManagement.SceneManager.GetActiveScene().name;

		public ScreenType? Top => UIViewManager.Instance?.TopScreen?.Type;

		public bool Logged(string text) => HostRuntime.Log.Any(l => l.Contains(text));

		public void Dispose()
		{
			HostRuntime.Reset();
			try { Directory.Delete(DataDir, true); } catch (IOException) { }
		}
	}
}
