// Stand-in for the Dialogue System's DialogueManager (the scene component and its static API), with
// DisplaySettings, Subtitle, CharacterInfo, Response, FormattedText, IBarkUI, BarkStarter,
// BarkSubtitleSetting, ConversationTrigger, SetEnabledOnDialogueEvent, DialogueTime and DialogueDebug.
// A conversation runs from the dialogue database: on each entry its Script runs, the line goes to the
// dialogue UI (player lines are not shown), and the entry's Sequence plays (NPC default Delay({{end}}),
// player default None()); when the sequence ends, or Continue is pressed, the first linked NPC entry whose
// conditions pass follows, else the passing player entries become response buttons (a single one with no
// menu text is taken at once), else the conversation ends. Participants get OnConversationStart/Line/End,
// barks send OnBarkStart/OnBarkEnd. Variable["Alert"], set by a script, is shown as an alert.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;

namespace PixelCrushers.DialogueSystem
{
	public static class DialogueTime
	{
		/// <summary>Real time, as the Dialogue System's default mode: conversations go on while the game is paused.</summary>
		public static float time => Time.realtimeSinceStartup;
	}

	public static class DialogueDebug
	{
		public enum DebugLevel { None, Error, Warning, Info }
		public static DebugLevel level = DebugLevel.Warning;
		public static bool LogErrors => level >= DebugLevel.Error;
		public static bool LogWarnings => level >= DebugLevel.Warning;
		public static bool LogInfo => level >= DebugLevel.Info;
		public static string Prefix => "Dialogue System";
	}

	public enum BarkSubtitleSetting { Show, Hide, Standard }

	public interface IBarkUI
	{
		bool IsPlaying { get; }
		void Bark(Subtitle subtitle);
	}

	public class CharacterInfo
	{
		public string Name;
		public Transform transform;
		public bool isPlayer;

		public CharacterInfo(string name, Transform transform, bool isPlayer)
		{
			Name = name;
			this.transform = transform;
			this.isPlayer = isPlayer;
		}
	}

	public class Subtitle
	{
		public CharacterInfo speakerInfo;
		public CharacterInfo listenerInfo;
		public FormattedText formattedText;
		public string sequence;
		public DialogueEntry dialogueEntry;

		public Subtitle(CharacterInfo speakerInfo, CharacterInfo listenerInfo, FormattedText formattedText, string sequence, DialogueEntry dialogueEntry)
		{
			this.speakerInfo = speakerInfo;
			this.listenerInfo = listenerInfo;
			this.formattedText = formattedText;
			this.sequence = sequence;
			this.dialogueEntry = dialogueEntry;
		}
	}

	public class Response
	{
		public FormattedText formattedText;
		public DialogueEntry destinationEntry;
		public bool enabled = true;

		public Response(FormattedText formattedText, DialogueEntry destinationEntry)
		{
			this.formattedText = formattedText;
			this.destinationEntry = destinationEntry;
		}
	}

	/// <summary>Text with its markup done: [lua(code)] and [var=Name] are replaced by their values; emphasis
	/// and control codes ([em1]..[/em1], [f], [auto], [pic=n]...) are dropped.</summary>
	public class FormattedText
	{
		static readonly Regex LuaTag = new Regex(@"\[lua\((.*?)\)\]");
		static readonly Regex VarTag = new Regex(@"\[var=([^\]]+)\]");
		static readonly Regex Codes = new Regex(@"\[/?(em\d|f|auto|nosubtitle|(position|pic|pica|picc|panel)=\d+)\]");

		public string text;

		public FormattedText(string text)
		{
			this.text = text;
		}

		/// <summary>
		/// emphasisSettings is ignored. The Dialogue System uses such settings to turn [em1] to
		/// [em4] into rich-text colour and style, while here those tags are only removed.
		/// </summary>
		public static FormattedText Parse(string rawText, EmphasisSetting[] emphasisSettings = null)
		{
			string s = rawText ?? string.Empty;
			if (s.IndexOf('[') < 0) return new FormattedText(s);
			s = VarTag.Replace(s, m => DialogueLua.GetVariable(m.Groups[1].Value).AsString);
			s = LuaTag.Replace(s, m => Lua.Run("return " + m.Groups[1].Value).AsString);
			return new FormattedText(Codes.Replace(s, string.Empty));
		}
	}

	[Serializable]
	public class DisplaySettings
	{
		[Serializable]
		public class InputSettings
		{
			/// <summary>Seconds a response menu waits before choosing the first response; 0 waits forever.</summary>
			public float responseTimeout = 0f;
		}

		public InputSettings inputSettings = new InputSettings();
		public float subtitleCharsPerSecond = 30f;
		public float minSubtitleSeconds = 2f;
		public string defaultSequence = "Delay({{end}})";

		internal float Duration(string text) => Math.Max(minSubtitleSeconds, (text ?? "").Length / Math.Max(1f, subtitleCharsPerSecond));
	}

	/// <summary>Barks a line of its conversation at a target (the game's NPCs call TryBark).</summary>
	public class BarkStarter : MonoBehaviour
	{
		public string conversation;

		public void TryBark(Transform target)
		{
			if (!enabled || string.IsNullOrEmpty(conversation) || DialogueManager.IsConversationActive) return;
			DialogueManager.Bark(conversation, transform, target);
		}
	}

	/// <summary>Starts its conversation when used (the OnUse message a usable's button sends): the user is the
	/// actor unless one is set, this object the conversant unless one is set.</summary>
	public class ConversationTrigger : MonoBehaviour
	{
		public string conversation;
		public Transform actor;
		public Transform conversant;

		public void OnUse(Transform user)
		{
			if (!enabled || string.IsNullOrEmpty(conversation)) return;
			DialogueManager.StartConversation(conversation, actor != null ? actor : user, conversant != null ? conversant : transform);
		}
	}

	/// <summary>Sets its targets' enabled state when its object's actions start (the TryStartActions message,
	/// with the actor) and the other state when they end (TryEndActions).</summary>
	public class SetEnabledOnDialogueEvent : MonoBehaviour
	{
		public Behaviour[] targets = new Behaviour[0];
		public bool stateOnStart;

		public void TryStartActions(Transform actor) { foreach (Behaviour b in targets) b.enabled = stateOnStart; }
		public void TryEndActions(Transform actor) { foreach (Behaviour b in targets) b.enabled = !stateOnStart; }
	}

	public class DialogueManager : MonoBehaviour
	{
		public DisplaySettings displaySettings = new DisplaySettings();
		public UnityUIDialogueUI dialogueUI;

		static DialogueManager instance;
		static DialogueDatabase database;
		internal static ConversationRunner conversation;
		static readonly List<BarkRun> barks = new List<BarkRun>();

		static DialogueManager()
		{
			Engine.ResetHooks += () =>
			{
				instance = null;
				database = null;
				conversation = null;
				barks.Clear();
				DialogueDebug.level = DialogueDebug.DebugLevel.Warning;
			};
		}

		/// <summary>The scene's Dialogue Manager; one is made when the scene has none.</summary>
		public static DialogueManager Instance
		{
			get
			{
				if (instance == null) instance = FindObjectOfType<DialogueManager>();
				if (instance == null) instance = new GameObject("Dialogue Manager").AddComponent<DialogueManager>();
				return instance;
			}
		}

		public static DialogueDatabase MasterDatabase => database ?? (database = DialogueDatabase.Load());
		public static DisplaySettings DisplaySettings => Instance.displaySettings;
		public static bool IsConversationActive => conversation != null;

		void Awake()
		{
			instance = this;
		}

		void OnDestroy()
		{
			if (instance != this) return;
			instance = null;
			conversation = null;
			barks.Clear();
		}

		void Update()
		{
			if (instance != this) return;
			if (conversation != null) conversation.Update();
			foreach (BarkRun b in barks.ToArray())
			{
				if (!b.Done) continue;
				barks.Remove(b);
				b.Finish();
			}
		}

		internal UnityUIDialogueUI UI
		{
			get
			{
				if (dialogueUI == null) dialogueUI = FindObjectOfType<UnityUIDialogueUI>();
				if (dialogueUI == null)
				{
					GameObject ui = new GameObject("Dialogue UI");
					ui.transform.SetParent(transform, false);
					dialogueUI = ui.AddComponent<UnityUIDialogueUI>();
				}
				return dialogueUI;
			}
		}

		public static void StartConversation(string title, Transform actor, Transform conversant)
		{
			Conversation c = MasterDatabase.GetConversation(title);
			if (c == null)
			{
				if (DialogueDebug.LogWarnings) Debug.LogWarning(DialogueDebug.Prefix + ": Conversation '" + title + "' not found in database.");
				return;
			}
			if (conversation != null)
			{
				if (DialogueDebug.LogWarnings) Debug.LogWarning(DialogueDebug.Prefix + ": Another conversation is already active. Not starting '" + title + "'.");
				return;
			}
			conversation = new ConversationRunner(Instance, c, actor, conversant);
			conversation.Begin();
		}

		public static void StartConversation(string title, Transform actor)
		{
			StartConversation(title, actor, null);
		}

		public static void StartConversation(string title)
		{
			StartConversation(title, null, null);
		}

		public static void StopConversation()
		{
			if (conversation != null) conversation.End();
		}

		internal static void OnResponse(Response response)
		{
			if (conversation != null) conversation.Choose(response);
		}

		internal static void OnContinue()
		{
			if (conversation != null) conversation.Continue();
		}

		/// <summary>Barks one of the conversation's first lines (chosen at random among those whose conditions pass).</summary>
		public static void Bark(string conversationTitle, Transform speaker, Transform listener)
		{
			Conversation c = MasterDatabase.GetConversation(conversationTitle);
			if (c == null || speaker == null)
			{
				if (DialogueDebug.LogWarnings) Debug.LogWarning(DialogueDebug.Prefix + ": Can't bark '" + conversationTitle + "'" + (c == null ? ": no such conversation" : ": no speaker"));
				return;
			}
			List<DialogueEntry> lines = c.StartLinks.Select(c.GetDialogueEntry).Where(e => e != null && Lua.IsTrue(e.conditions)).ToList();
			if (lines.Count == 0) return;
			DialogueEntry entry = lines[UnityEngine.Random.Range(0, lines.Count)];
			Lua.Run(entry.script);
			FormattedText text = FormattedText.Parse(entry.text);
			string speakerName = entry.actor ?? c.conversant ?? speaker.name;
			Subtitle subtitle = new Subtitle(new CharacterInfo(speakerName, speaker, false), new CharacterInfo(listener != null ? listener.name : "", listener, false), text, entry.sequence, entry);
			Debug.Log("Bark: " + speakerName + ": \"" + text.text + "\"");
			speaker.BroadcastMessage("OnBarkStart", listener, SendMessageOptions.DontRequireReceiver);
			if (listener != null && listener != speaker) listener.BroadcastMessage("OnBarkStart", speaker, SendMessageOptions.DontRequireReceiver);
			IBarkUI ui = speaker.GetComponentInChildren<IBarkUI>();
			if (ui == null && DialogueDebug.LogWarnings) Debug.LogWarning(DialogueDebug.Prefix + ": " + speaker.name + " has no bark UI");
			try
			{
				if (ui != null) ui.Bark(subtitle);
			}
			catch (Exception e)
			{
				Debug.LogException(e);
			}
			DisplaySettings settings = Instance.displaySettings;
			Sequencer sequencer = Sequencer.Play(Instance, string.IsNullOrEmpty(entry.sequence) ? settings.defaultSequence : entry.sequence, speaker, listener, settings.Duration(text.text));
			barks.Add(new BarkRun { speaker = speaker, listener = listener, ui = ui, sequencer = sequencer });
		}

		public static void Bark(string conversationTitle, Transform speaker)
		{
			Bark(conversationTitle, speaker, null);
		}

		public static void ShowAlert(string message)
		{
			ShowAlert(message, DisplaySettings.Duration(message));
		}

		public static void ShowAlert(string message, float duration)
		{
			string text = FormattedText.Parse(message).text;
			Debug.Log("Alert: " + text);
			Instance.UI.ShowAlert(text, duration);
		}

		public static Sequencer PlaySequence(string sequence)
		{
			return PlaySequence(sequence, null, null);
		}

		public static Sequencer PlaySequence(string sequence, Transform speaker, Transform listener)
		{
			return Sequencer.Play(Instance, sequence, speaker, listener, 0f);
		}

		/// <summary>Shows Variable["Alert"] when a script has set it, and clears it.</summary>
		internal static void CheckAlert()
		{
			string alert = DialogueLua.GetVariable("Alert").AsString;
			if (string.IsNullOrEmpty(alert)) return;
			DialogueLua.SetVariable("Alert", "");
			ShowAlert(alert);
		}

		/// <summary>Quest changes tell the Dialogue Manager's hierarchy to redraw trackers.</summary>
		internal static void SendUpdateTracker()
		{
			if (instance != null) instance.BroadcastMessage("UpdateTracker", SendMessageOptions.DontRequireReceiver);
		}

		class BarkRun
		{
			public Transform speaker, listener;
			public IBarkUI ui;
			public Sequencer sequencer;

			public bool Done => (sequencer == null || !sequencer.IsPlaying) && (ui == null || (ui is UnityEngine.Object o && o == null) || !ui.IsPlaying);

			public void Finish()
			{
				if (speaker != null) speaker.BroadcastMessage("OnBarkEnd", listener, SendMessageOptions.DontRequireReceiver);
				if (listener != null && listener != speaker) listener.BroadcastMessage("OnBarkEnd", speaker, SendMessageOptions.DontRequireReceiver);
			}
		}
	}

	/// <summary>One running conversation.</summary>
	class ConversationRunner
	{
		readonly DialogueManager manager;
		readonly Conversation conv;
		readonly Transform actor, conversant;
		readonly UnityUIDialogueUI ui;
		readonly bool playerIsActor;
		DialogueEntry current;
		Subtitle subtitle;
		Sequencer sequencer;
		Response[] menu;
		float menuStart;

		public ConversationRunner(DialogueManager manager, Conversation conv, Transform actor, Transform conversant)
		{
			this.manager = manager;
			this.conv = conv;
			this.actor = actor;
			this.conversant = conversant;
			ui = manager.UI;
			Actor a = DialogueManager.MasterDatabase.GetActor(conv.actor);
			Actor c = DialogueManager.MasterDatabase.GetActor(conv.conversant);
			playerIsActor = (a != null && a.isPlayer) || !(c != null && c.isPlayer);
		}

		bool Active => DialogueManager.conversation == this;

		bool IsPlayer(DialogueEntry e) => e.isPlayer || (DialogueManager.MasterDatabase.GetActor(e.actor)?.isPlayer ?? false);

		bool SpokenByActor(DialogueEntry e)
		{
			if (e.actor != null && e.actor == conv.actor) return true;
			if (e.actor != null && e.actor == conv.conversant) return false;
			return IsPlayer(e) == playerIsActor;
		}

		string Name(string dbName, Transform t) => dbName ?? (t != null ? t.name : "");

		public void Begin()
		{
			DialogueLua.SetVariable("Actor", Name(conv.actor, actor));
			DialogueLua.SetVariable("Conversant", Name(conv.conversant, conversant));
			ui.Open();
			Inform("OnConversationStart", null);
			if (Active) FollowLinks(conv.StartLinks);
		}

		void Inform(string message, Subtitle line)
		{
			if (actor != null) actor.BroadcastMessage(message, line ?? (object)(conversant ?? actor), SendMessageOptions.DontRequireReceiver);
			if (conversant != null && conversant != actor) conversant.BroadcastMessage(message, line ?? (object)(actor ?? conversant), SendMessageOptions.DontRequireReceiver);
			if (manager != null && manager.transform != actor && manager.transform != conversant) manager.BroadcastMessage(message, line ?? (object)actor, SendMessageOptions.DontRequireReceiver);
		}

		void Enter(DialogueEntry e)
		{
			current = e;
			Lua.Run(e.script);
			DialogueManager.CheckAlert();
			if (!Active) return;
			bool byActor = SpokenByActor(e);
			bool player = IsPlayer(e);
			CharacterInfo speaker = new CharacterInfo(Name(e.actor ?? (byActor ? conv.actor : conv.conversant), byActor ? actor : conversant), byActor ? actor : conversant, player);
			CharacterInfo listener = new CharacterInfo(Name(byActor ? conv.conversant : conv.actor, byActor ? conversant : actor), byActor ? conversant : actor, !player);
			subtitle = new Subtitle(speaker, listener, FormattedText.Parse(e.text), e.sequence, e);
			Debug.Log("Dialogue: " + speaker.Name + ": \"" + subtitle.formattedText.text + "\"");
			if (!player) ui.ShowSubtitle(subtitle);
			Inform("OnConversationLine", subtitle);
			if (!Active || current != e) return;
			DisplaySettings settings = manager.displaySettings;
			string sequence = !string.IsNullOrEmpty(e.sequence) ? e.sequence : player ? "None()" : settings.defaultSequence;
			sequencer = Sequencer.Play(manager, sequence, speaker.transform, listener.transform, settings.Duration(subtitle.formattedText.text));
		}

		public void Update()
		{
			if (menu != null)
			{
				float timeout = manager.displaySettings.inputSettings.responseTimeout;
				if (timeout > 0f && DialogueTime.time >= menuStart + timeout) Choose(menu[0]);
			}
			else if (current != null && (sequencer == null || !sequencer.IsPlaying)) LineDone();
		}

		public void Continue()
		{
			if (menu == null && current != null) LineDone();
		}

		void LineDone()
		{
			if (sequencer != null) sequencer.Stop();
			sequencer = null;
			DialogueEntry from = current;
			current = null;
			FollowLinks(from.links);
		}

		void FollowLinks(int[] links)
		{
			List<DialogueEntry> npc = new List<DialogueEntry>(), pc = new List<DialogueEntry>();
			Gather(links, npc, pc, 0);
			if (npc.Count > 0) Enter(npc[0]);
			else if (pc.Count == 1 && string.IsNullOrEmpty(pc[0].menuText)) Enter(pc[0]);
			else if (pc.Count > 0)
			{
				menu = pc.Select(e => new Response(FormattedText.Parse(string.IsNullOrEmpty(e.menuText) ? e.text : e.menuText), e)).ToArray();
				menuStart = DialogueTime.time;
				ui.ShowResponses(subtitle, menu, manager.displaySettings.inputSettings.responseTimeout);
			}
			else End();
		}

		void Gather(int[] links, List<DialogueEntry> npc, List<DialogueEntry> pc, int depth)
		{
			if (links == null || depth > 32) return;
			foreach (int id in links)
			{
				DialogueEntry e = conv.GetDialogueEntry(id);
				if (e == null) continue;
				if (Lua.IsTrue(e.conditions)) (IsPlayer(e) ? pc : npc).Add(e);
				else if (e.falseConditionAction == "Passthrough") Gather(e.links, npc, pc, depth + 1);
			}
		}

		public void Choose(Response response)
		{
			if (!Active || menu == null || !menu.Contains(response)) return;
			menu = null;
			ui.HideResponses();
			Enter(response.destinationEntry);
		}

		public void End()
		{
			if (!Active) return;
			DialogueManager.conversation = null;
			if (sequencer != null) sequencer.Stop();
			current = null;
			menu = null;
			if (ui != null) ui.Close();
			Inform("OnConversationEnd", null);
		}
	}
}
