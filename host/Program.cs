// The start: loads the Start scene and runs frames of 1/60 s, reading typed commands (README lists them).
using System;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Host
{
	public static class Program
	{
		public static int Main(string[] args)
		{
			TextReader input = args.Length > 0 ? new StreamReader(args[0]) : Console.In;
			var commands = new Commands(Console.Out, realTime: true);
			HostGame.Boot();
			HostGame.Start();
			commands.Run("wait " + HostGame.StepSeconds);
			string line;
			while (!HostRuntime.HasQuit && (line = input.ReadLine()) != null)
			{
				if (!commands.Run(line))
					break;
			}
			HostRuntime.Quit();
			return 0;
		}
	}
}
