// Stand-in for UnityEngine's animation: Animator (stores its parameters and layer weights; nothing
// plays, so state queries answer false) and the legacy Animation component.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum AnimatorUpdateMode { Normal, AnimatePhysics, UnscaledTime }

	public struct AnimatorStateInfo
	{
		public bool IsTag(string tag) => false;
	}

	public partial class Animator : Behaviour
	{
		readonly Dictionary<string, object> parameters = new Dictionary<string, object>();
		readonly Dictionary<int, float> weights = new Dictionary<int, float>();
		public AnimatorUpdateMode updateMode;
		/// <summary>The layers of the controller the scene gives it.</summary>
		public int layerCount = 1;

		public void SetBool(string name, bool value) { parameters[name] = value; }
		public bool GetBool(string name) => parameters.TryGetValue(name, out object v) && v is bool b && b;
		public void SetFloat(string name, float value) { parameters[name] = value; }
		public void SetTrigger(string name) { parameters[name] = true; }
		public void SetLayerWeight(int layer, float weight) { weights[layer] = weight; }
		public float GetLayerWeight(int layer) => weights.TryGetValue(layer, out float w) ? w : layer == 0 ? 1f : 0f;
		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layer) => new AnimatorStateInfo();
	}

	public class Animation : Behaviour { }
}
