// Test helper: starts the game as the host does (its scenes, its commands) in a fresh data folder;
// Restart() starts it again on the same folder, as a second run of the program would.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using GameHost;
using UnityEngine;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace GameTests
{
	public sealed class Session
	{
		public readonly string Data;
		public readonly List<string> Logs = new List<string>();
		/// <summary>The errors and exceptions logged (an exception thrown in a script is logged, as in Unity).</summary>
		public readonly List<string> Errors = new List<string>();

		public Session(string data = null)
		{
			Data = data ?? Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
			FreshStatics();
			UnityEngine.Debug.Quiet = Environment.GetEnvironmentVariable("GAME_LOG") == null;
			Game.Start(Data);
			UnityEngine.Debug.Logged += OnLog;
		}

		void OnLog(LogType type, string text)
		{
			Logs.Add(text);
			// The DLC download's failure is the game's own no-network path (DLC.GetDLC throws on a
			// download error), logged at every start here: not a fault.
			if (text.StartsWith("Exception: WWW download had an error")) return;
			if (type == LogType.Error || type == LogType.Exception) Errors.Add(text);
		}

		public Session Restart()
		{
			UnityEngine.Debug.Logged -= OnLog;
			return new Session(Data);
		}

		public string Do(string command) => Commands.Execute(command);
		public string Look() => Commands.Look();
		public void Wait(float seconds) { Engine.Run(seconds); }

		/// <summary>A save whose player stood at a place (a part's district): the game puts him back there.</summary>
		public Session At(Vector3 place)
		{
			dalreno.Singleton<ASS>.Instance.Set("playerPos", place);
			return this;
		}

		/// <summary>Title screen to the game scene, as a player starts it; unless intro is asked
		/// for, as a returning player whose save has the first-run intro shown.</summary>
		public Session Play(bool intro = false)
		{
			if (!intro) dalreno.Singleton<ASS>.Instance.SetInt("IntroShown", 1);
			Do("click Play");
			for (int i = 0; i < 1000 && UnityEngine.SceneManagement.SceneManager.GetActiveScene().buildIndex != 1; i++) Engine.Tick();
			Engine.Tick();
			return this;
		}

		// A new run of the program starts with the game's static fields as first set: their first
		// values are kept before the first start and put back before each later one (the engine
		// stand-ins reset their own state in Engine.Reset).
		static Dictionary<FieldInfo, object> firstValues;

		static void FreshStatics()
		{
			if (firstValues == null)
			{
				firstValues = new Dictionary<FieldInfo, object>();
				foreach (Type t in typeof(ASS).Assembly.GetTypes())
					if ((t.Namespace == null || t.Namespace == "dalreno") && !t.ContainsGenericParameters)
						foreach (FieldInfo f in t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
							if (!f.IsLiteral && !f.IsInitOnly) firstValues[f] = f.GetValue(null);
				return;
			}
			foreach (KeyValuePair<FieldInfo, object> p in firstValues) p.Key.SetValue(null, p.Value);
		}
	}
}
