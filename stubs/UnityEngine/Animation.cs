// Stand-in for UnityEngine's animation: Animator (stores its parameters and layer weights; nothing
// plays, so state queries answer false) and the legacy Animation component. The clips' animation
// events come from placeholder data the scene gives an Animator: a trigger's clip raises its events
// on the Animator's object at their times after the trigger, while the Animator is enabled.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum AnimatorUpdateMode { Normal, AnimatePhysics, UnscaledTime }

	public struct AnimatorStateInfo
	{
		public bool IsTag(string tag) => false;
	}

	/// <summary>An event of a clip: the message sent, with its int argument, at a time into the clip;
	/// with no message, the clip's key of its object's active state (intParameter 0: off).</summary>
	public class AnimationEvent
	{
		public float time;
		public string functionName;
		public int intParameter;
	}

	public partial class Animator : Behaviour
	{
		static readonly List<KeyValuePair<float, KeyValuePair<Animator, AnimationEvent>>> due = new List<KeyValuePair<float, KeyValuePair<Animator, AnimationEvent>>>();
		static Animator()
		{
			Engine.UpdateHooks += RaiseEvents;
			Engine.ResetHooks += due.Clear;
		}

		/// <summary>The placeholder animation data: for a trigger, the events of the clip it starts.</summary>
		public Dictionary<string, AnimationEvent[]> clipEvents = new Dictionary<string, AnimationEvent[]>();

		readonly Dictionary<string, object> parameters = new Dictionary<string, object>();
		readonly Dictionary<int, float> weights = new Dictionary<int, float>();
		public AnimatorUpdateMode updateMode;
		/// <summary>The layers of the controller the scene gives it.</summary>
		public int layerCount = 1;

		public void SetBool(string name, bool value) { parameters[name] = value; }
		public bool GetBool(string name) => parameters.TryGetValue(name, out object v) && v is bool b && b;
		public void SetFloat(string name, float value) { parameters[name] = value; }
		public void SetTrigger(string name)
		{
			parameters[name] = true;
			if (clipEvents.TryGetValue(name, out AnimationEvent[] events))
				foreach (AnimationEvent e in events) due.Add(new KeyValuePair<float, KeyValuePair<Animator, AnimationEvent>>(Time.time + e.time, new KeyValuePair<Animator, AnimationEvent>(this, e)));
		}
		public void SetLayerWeight(int layer, float weight) { weights[layer] = weight; }
		public float GetLayerWeight(int layer) => weights.TryGetValue(layer, out float w) ? w : layer == 0 ? 1f : 0f;
		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layer) => new AnimatorStateInfo();

		// After Update each frame, as Unity's animation update: the events whose time has come.
		static void RaiseEvents()
		{
			foreach (KeyValuePair<float, KeyValuePair<Animator, AnimationEvent>> d in due.ToArray())
			{
				if (Time.time < d.Key - 1e-5f) continue;
				due.Remove(d);
				Animator a = d.Value.Key;
				AnimationEvent e = d.Value.Value;
				if (a.destroyed || !a.isActiveAndEnabled) continue;
				if (e.functionName == null) a.gameObject.SetActive(e.intParameter != 0);
				else Engine.Send(a.gameObject, e.functionName, e.intParameter, true, SendMessageOptions.RequireReceiver);
			}
		}
	}

	public class Animation : Behaviour { }
}
