// Stand-in for the Dialogue System's dialogue database (DialogueDatabase, Actor, Item, Conversation,
// DialogueEntry, EmphasisSetting). The database is a plain JSON file that ships with the game's code,
// src/Data/DialogueDatabase.json: embedded in the assembly as "DialogueDatabase.json", else read from a
// Data/ or src/Data/ folder found from the program's folder or the working folder upwards.
// Format: actors [{name, isPlayer, fields}], variables {Name: initial value}, items (quests)
// [{name, fields {Title, Description, State...}, entries [{text, state}]}], conversations
// [{title, actor, conversant, entries [{id, actor, isPlayer, text, menuText, conditions, script,
// sequence, links [ids], falseConditionAction "Block"|"Passthrough"}]}]. Entry 0, when present, is
// START: its links begin the conversation; without it the first entry does.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using UnityEngine;

namespace PixelCrushers.DialogueSystem
{
	[Serializable]
	public class EmphasisSetting
	{
		public Color color = Color.white;
		public bool bold, italic, underline;
	}

	public class Actor
	{
		public string name;
		public bool isPlayer;
		public Dictionary<string, object> fields = new Dictionary<string, object>();
	}

	public class QuestEntry
	{
		public string text = "";
		public string state = "unassigned";
	}

	public class Item
	{
		public string name;
		public Dictionary<string, object> fields = new Dictionary<string, object>();
		public List<QuestEntry> entries = new List<QuestEntry>();
	}

	public class DialogueEntry
	{
		public int id;
		public string actor;
		public bool isPlayer;
		public string text = "";
		public string menuText = "";
		public string conditions;
		public string script;
		public string sequence;
		public string falseConditionAction = "Block";
		public int[] links = new int[0];
	}

	public class Conversation
	{
		public int id;
		public string title;
		public string actor;
		public string conversant;
		public List<DialogueEntry> entries = new List<DialogueEntry>();

		public DialogueEntry GetDialogueEntry(int entryId) => entries.Find(e => e.id == entryId);

		internal int[] StartLinks
		{
			get
			{
				DialogueEntry start = GetDialogueEntry(0);
				if (start != null) return start.links ?? new int[0];
				return entries.Count > 0 ? new[] { entries[0].id } : new int[0];
			}
		}
	}

	public class DialogueDatabase
	{
		public EmphasisSetting[] emphasisSettings = { new EmphasisSetting(), new EmphasisSetting(), new EmphasisSetting(), new EmphasisSetting() };
		public List<Actor> actors = new List<Actor>();
		public Dictionary<string, object> variables = new Dictionary<string, object>();
		public List<Item> items = new List<Item>();
		public List<Conversation> conversations = new List<Conversation>();

		public Conversation GetConversation(string title) => conversations.Find(c => c.title == title);
		public Actor GetActor(string name) => actors.Find(a => a.name == name);

		internal const string ResourceName = "DialogueDatabase.json";

		internal static DialogueDatabase Load()
		{
			string json = ReadJson();
			if (json == null)
			{
				Debug.LogWarning(DialogueDebug.Prefix + ": " + ResourceName + " not found; the dialogue database is empty");
				return new DialogueDatabase();
			}
			JsonSerializerOptions options = new JsonSerializerOptions { IncludeFields = true, PropertyNameCaseInsensitive = true, ReadCommentHandling = JsonCommentHandling.Skip, AllowTrailingCommas = true };
			DialogueDatabase db = JsonSerializer.Deserialize<DialogueDatabase>(json, options);
			for (int i = 0; i < db.conversations.Count; i++) if (db.conversations[i].id == 0) db.conversations[i].id = i + 1;
			return db;
		}

		static string ReadJson()
		{
			using (Stream s = typeof(DialogueDatabase).Assembly.GetManifestResourceStream(ResourceName))
				if (s != null) using (StreamReader r = new StreamReader(s)) return r.ReadToEnd();
			foreach (string start in new[] { AppContext.BaseDirectory, Directory.GetCurrentDirectory() })
				for (DirectoryInfo d = new DirectoryInfo(start); d != null; d = d.Parent)
					foreach (string rel in new[] { "Data", "src/Data" })
					{
						string path = Path.Combine(d.FullName, rel, ResourceName);
						if (File.Exists(path)) return File.ReadAllText(path);
					}
			return null;
		}
	}
}
