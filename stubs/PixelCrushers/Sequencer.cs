// Stand-in for the Dialogue System's Sequencer, SequencerCommand (the base class of the game's commands)
// and the built-in commands None(), Delay(seconds), SetActive(subject[,true|false|flip]) and
// WaitForMessage(message). A sequence is "Command(params)[@seconds|@Message(m)][->Message(m)]; ...",
// with {{end}} for the line's duration. Each command is the class SequencerCommand + name, added to the
// sequencer's GameObject when its time comes; it ends when it calls Stop(). A sequence plays until every
// command has ended.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using PixelCrushers.DialogueSystem.SequencerCommands;

namespace PixelCrushers.DialogueSystem
{
	public class Sequencer : MonoBehaviour
	{
		class Queued
		{
			public string name, waitFor, endMessage;
			public string[] args;
			public float at;
		}

		/// <summary>
		/// The optional required keyword is matched and then dropped. In the Dialogue System, a
		/// command marked required still runs when the sequence is stopped early. Here Stop clears
		/// every queued command without launching it, required or not.
		/// </summary>
		static readonly Regex CommandSyntax = new Regex(@"^\s*(?:required\s+)?(\w+)\s*\((.*?)\)\s*(?:@\s*(?:Message\((.*?)\)|([\d.]+)))?\s*(?:->\s*Message\((.*?)\))?\s*$");
		static readonly List<Sequencer> playing = new List<Sequencer>();
		static readonly Dictionary<string, Type> commandTypes = new Dictionary<string, Type>();
		readonly List<Queued> queued = new List<Queued>();
		readonly List<SequencerCommand> running = new List<SequencerCommand>();

		static Sequencer()
		{
			Engine.ResetHooks += () => playing.Clear();
		}

		public Transform Speaker { get; private set; }
		public Transform Listener { get; private set; }
		public bool IsPlaying => queued.Count > 0 || running.Exists(c => !c.done && c != null);

		/// <summary>Tells every playing sequence that the message happened (commands waiting @Message or in WaitForMessage).</summary>
		public static void Message(string message)
		{
			foreach (Sequencer s in playing.ToArray()) s.OnMessage(message);
		}

		internal static Sequencer Play(DialogueManager host, string sequence, Transform speaker, Transform listener, float end)
		{
			Sequencer s = host.gameObject.AddComponent<Sequencer>();
			s.Speaker = speaker;
			s.Listener = listener;
			playing.Add(s);
			string text = (sequence ?? "").Replace("{{default}}", host.displaySettings.defaultSequence).Replace("{{end}}", end.ToString(CultureInfo.InvariantCulture));
			foreach (string part in text.Split(';', '\n'))
			{
				if (part.Trim().Length == 0 || part.Trim().StartsWith("//")) continue;
				Match m = CommandSyntax.Match(part);
				if (!m.Success)
				{
					if (DialogueDebug.LogWarnings) Debug.LogWarning(DialogueDebug.Prefix + ": Sequencer: can't parse '" + part.Trim() + "'");
					continue;
				}
				s.queued.Add(new Queued
				{
					name = m.Groups[1].Value,
					args = m.Groups[2].Value.Trim().Length == 0 ? new string[0] : m.Groups[2].Value.Split(',').Select(a => a.Trim()).ToArray(),
					waitFor = m.Groups[3].Success ? m.Groups[3].Value.Trim() : null,
					at = DialogueTime.time + (m.Groups[4].Success ? float.Parse(m.Groups[4].Value, CultureInfo.InvariantCulture) : 0f),
					endMessage = m.Groups[5].Success ? m.Groups[5].Value.Trim() : null
				});
			}
			s.StartDue();
			return s;
		}

		void StartDue()
		{
			foreach (Queued q in queued.ToArray()) if (q.waitFor == null && q.at <= DialogueTime.time + 1e-4f) Launch(q);
		}

		void Launch(Queued q)
		{
			queued.Remove(q);
			if (!commandTypes.TryGetValue(q.name, out Type type))
			{
				type = typeof(Sequencer).Assembly.GetTypes().FirstOrDefault(t => t.Name == "SequencerCommand" + q.name && typeof(SequencerCommand).IsAssignableFrom(t) && !t.IsAbstract);
				commandTypes[q.name] = type;
			}
			if (type == null)
			{
				if (DialogueDebug.LogWarnings) Debug.LogWarning(DialogueDebug.Prefix + ": Sequencer: can't find sequencer command " + q.name + "() (class SequencerCommand" + q.name + ")");
				return;
			}
			SequencerCommand command = (SequencerCommand)gameObject.AddComponent(type);
			command.Initialize(this, q.args, q.endMessage);
			running.Add(command);
		}

		void OnMessage(string message)
		{
			foreach (Queued q in queued.ToArray()) if (q.waitFor == message) Launch(q);
			foreach (SequencerCommand c in running.ToArray()) (c as SequencerCommandWaitForMessage)?.Receive(message);
		}

		void Update()
		{
			StartDue();
			foreach (SequencerCommand c in running.ToArray())
			{
				if (!c.done && c != null) continue;
				running.Remove(c);
				if (c.endMessage != null) OnMessage(c.endMessage);
			}
			if (!IsPlaying) Finish();
		}

		/// <summary>Ends every command and the sequence.</summary>
		public void Stop()
		{
			queued.Clear();
			foreach (SequencerCommand c in running.ToArray()) c.Stop();
			running.Clear();
			Finish();
		}

		void Finish()
		{
			playing.Remove(this);
			if (this != null) Destroy(this);
		}

		void OnDestroy()
		{
			playing.Remove(this);
		}

		/// <summary>"speaker", "listener", or a GameObject's name (inactive objects too).</summary>
		internal Transform FindSubject(string specifier)
		{
			if (string.IsNullOrEmpty(specifier)) return null;
			if (string.Equals(specifier, "speaker", StringComparison.OrdinalIgnoreCase)) return Speaker;
			if (string.Equals(specifier, "listener", StringComparison.OrdinalIgnoreCase)) return Listener;
			GameObject g = Tools.GameObjectHardFind(specifier);
			return g != null ? g.transform : null;
		}
	}

	public class SequencerCommand : MonoBehaviour
	{
		internal bool done;
		internal string endMessage;

		protected Sequencer Sequencer { get; private set; }
		protected string[] Parameters { get; private set; } = new string[0];
		protected Transform Speaker => Sequencer != null ? Sequencer.Speaker : null;
		protected Transform Listener => Sequencer != null ? Sequencer.Listener : null;

		internal void Initialize(Sequencer sequencer, string[] parameters, string endMessage)
		{
			Sequencer = sequencer;
			Parameters = parameters ?? new string[0];
			this.endMessage = endMessage;
		}

		protected string GetParameter(int i, string defaultValue = null) => i >= 0 && i < Parameters.Length ? Parameters[i] : defaultValue;

		protected float GetParameterAsFloat(int i, float defaultValue = 0f) =>
			float.TryParse(GetParameter(i), NumberStyles.Float, CultureInfo.InvariantCulture, out float f) ? f : defaultValue;

		/// <summary>The transform the parameter names: speaker, listener or a GameObject; null when not found.</summary>
		protected Transform GetSubject(int i, Transform defaultSubject = null) => (Sequencer != null ? Sequencer.FindSubject(GetParameter(i)) : null) ?? defaultSubject;

		/// <summary>Ends the command.</summary>
		public void Stop()
		{
			if (done) return;
			done = true;
			if (this != null) Destroy(this);
		}
	}
}

namespace PixelCrushers.DialogueSystem.SequencerCommands
{
	public class SequencerCommandNone : SequencerCommand
	{
		public void Start()
		{
			Stop();
		}
	}

	public class SequencerCommandDelay : SequencerCommand
	{
		float stopTime;

		public void Start()
		{
			stopTime = DialogueTime.time + GetParameterAsFloat(0);
		}

		public void Update()
		{
			if (DialogueTime.time >= stopTime - 1e-4f) Stop();
		}
	}

	public class SequencerCommandSetActive : SequencerCommand
	{
		public void Start()
		{
			Transform subject = GetSubject(0);
			string state = GetParameter(1, "true");
			if (subject == null)
			{
				if (DialogueDebug.LogWarnings) Debug.LogWarning(DialogueDebug.Prefix + ": Sequencer: SetActive(): can't find " + GetParameter(0));
			}
			else
			{
				bool flip = string.Equals(state, "flip", StringComparison.OrdinalIgnoreCase);
				subject.gameObject.SetActive(flip ? !subject.gameObject.activeSelf : !string.Equals(state, "false", StringComparison.OrdinalIgnoreCase));
			}
			Stop();
		}
	}

	/// <summary>Ends when Sequencer.Message(parameter 0) is sent.</summary>
	public class SequencerCommandWaitForMessage : SequencerCommand
	{
		internal void Receive(string message)
		{
			if (message == GetParameter(0)) Stop();
		}
	}
}
