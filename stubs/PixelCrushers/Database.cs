// Stand-in for the Dialogue System's dialogue database (DialogueDatabase, Actor, Item, Conversation,
// DialogueEntry, EmphasisSetting). The database is a plain JSON file that ships with the game's code,
// src/Data/Dialogue*.json (each job's conversations in a file of its own), embedded in the assembly
// and merged.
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

		/// <summary>Every src/Data/Dialogue*.json embedded in the assembly, merged in name order.</summary>
		internal static DialogueDatabase Load()
		{
			DialogueDatabase db = new DialogueDatabase();
			JsonSerializerOptions options = new JsonSerializerOptions { IncludeFields = true, PropertyNameCaseInsensitive = true, ReadCommentHandling = JsonCommentHandling.Skip, AllowTrailingCommas = true };
			System.Reflection.Assembly asm = typeof(DialogueDatabase).Assembly;
			string[] names = Array.FindAll(asm.GetManifestResourceNames(), n => n.StartsWith("Dialogue") && n.EndsWith(".json"));
			Array.Sort(names, StringComparer.Ordinal);
			foreach (string name in names)
				using (StreamReader r = new StreamReader(asm.GetManifestResourceStream(name)))
				{
					DialogueDatabase part = JsonSerializer.Deserialize<DialogueDatabase>(r.ReadToEnd(), options);
					foreach (Actor a in part.actors) if (db.GetActor(a.name) == null) db.actors.Add(a);
					foreach (KeyValuePair<string, object> v in part.variables) db.variables[v.Key] = v.Value;
					db.items.AddRange(part.items);
					db.conversations.AddRange(part.conversations);
				}
			for (int i = 0; i < db.conversations.Count; i++) if (db.conversations[i].id == 0) db.conversations[i].id = i + 1;
			return db;
		}
	}
}
