// The console start: it does the Unity host's part. It builds the scenes in code, loads the title
// scene, and turns typed commands into the touches a player would make (see README).
using System;
using System.IO;

namespace GameHost
{
	public static class Program
	{
		public static int Main(string[] args)
		{
			string data = Environment.GetEnvironmentVariable("HOST_DATA");
			for (int i = 0; i + 1 < args.Length; i++) if (args[i] == "--data") data = args[i + 1];
			data = Path.GetFullPath(data ?? "save");
			Game.Start(data);
			string line;
			while ((line = Console.ReadLine()) != null)
			{
				string output = Commands.Execute(line);
				if (output.Length > 0) Console.Write(output);
				if (UnityEngine.Application.QuitRequested) return 0;
				if (output == Commands.QuitText) break;
			}
			// Leaving the app puts it in the background first, as a phone does: the game saves then.
			UnityEngine.Engine.SendToAll("OnApplicationPause", true);
			return 0;
		}
	}
}
