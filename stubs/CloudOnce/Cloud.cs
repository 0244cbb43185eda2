// Stand-in for CloudOnce (Trollpants.CloudOnce: Cloud, Cloud.Storage; CloudPrefs.CloudString,
// PersistenceType). Sign-in succeeds locally. The cloud storage is a local file, cloud.json in
// Application.persistentDataPath, holding the CloudString values by key: Storage.Save writes them,
// Storage.Load reads them back and reports OnCloudLoadComplete a second later, as a network
// service answers. Sign-in and values are cleared on Engine.ResetHooks.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using Trollpants.CloudOnce.CloudPrefs;
using UnityEngine;

namespace Trollpants.CloudOnce
{
	public static class Cloud
	{
		public static event Action<bool> OnCloudLoadComplete;
		public static bool IsSignedIn { get; private set; }
		static List<Action> pending = new List<Action>();

		static Cloud()
		{
			Engine.ResetHooks += () =>
			{
				IsSignedIn = false;
				OnCloudLoadComplete = null;
				foreach (Action a in pending)
				{
					Engine.UpdateHooks -= a;
				}
				pending.Clear();
			};
		}

		/// <summary>Signs in at once; with autoCloudLoad the storage then loads (Storage.Load).</summary>
		public static void Initialize(bool cloudSaveEnabled, bool autoSignIn, bool autoCloudLoad)
		{
			IsSignedIn = true;
			Debug.Log("CloudOnce: signed in");
			if (autoCloudLoad)
			{
				Storage.Load();
			}
		}

		public static class Storage
		{
			static string FilePath => Path.Combine(Application.persistentDataPath, "cloud.json");

			public static void Save()
			{
				File.WriteAllText(FilePath, JsonSerializer.Serialize(CloudString.values));
			}

			/// <summary>Reads the stored values a second later, as a network service answers, then raises OnCloudLoadComplete.</summary>
			public static void Load()
			{
				Action later = null;
				float at = Time.realtimeSinceStartup + 1f;
				later = () =>
				{
					if (Time.realtimeSinceStartup < at)
					{
						return;
					}
					Engine.UpdateHooks -= later;
					pending.Remove(later);
					bool ok = true;
					try
					{
						if (File.Exists(FilePath))
						{
							foreach (KeyValuePair<string, string> p in JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(FilePath)))
							{
								CloudString.values[p.Key] = p.Value;
							}
						}
					}
					catch (JsonException)
					{
						ok = false;
					}
					OnCloudLoadComplete?.Invoke(ok);
				};
				pending.Add(later);
				Engine.UpdateHooks += later;
			}
		}
	}
}

namespace Trollpants.CloudOnce.CloudPrefs
{
	public enum PersistenceType
	{
		Latest
	}

	/// <summary>A string kept under a key; it reads its default until set or loaded.</summary>
	public class CloudString
	{
		internal static Dictionary<string, string> values = new Dictionary<string, string>();
		readonly string key;
		readonly string defaultValue;

		static CloudString()
		{
			Engine.ResetHooks += () => values.Clear();
		}

		public CloudString(string key, PersistenceType persistenceType, string defaultValue)
		{
			this.key = key;
			this.defaultValue = defaultValue;
		}

		public string Value
		{
			get { return values.TryGetValue(key, out string v) ? v : defaultValue; }
			set { values[key] = value; }
		}
	}
}
