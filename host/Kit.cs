// Small builders for the scenes the host makes in code: plain GameObjects, UI Texts, Images and
// Buttons (wired to the handler the scene file would wire them to), blank placeholder art.
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace GameHost
{
	public static class Kit
	{
		public static GameObject Obj(string name, GameObject parent = null, params Type[] types)
		{
			GameObject g = new GameObject(name, types);
			if (parent != null) g.transform.SetParent(parent.transform, false);
			return g;
		}

		public static T Add<T>(string name, GameObject parent = null) where T : Component => Obj(name, parent).AddComponent<T>();

		public static GameObject UI(string name, GameObject parent) => Obj(name, parent, typeof(RectTransform));

		public static Text Text(string name, GameObject parent, string text = "")
		{
			Text t = UI(name, parent).AddComponent<Text>();
			t.text = text;
			return t;
		}

		public static Image Image(string name, GameObject parent) => UI(name, parent).AddComponent<Image>();

		/// <summary>A UI object with one component (a panel's script, an ETC control...).</summary>
		public static T UIAdd<T>(string name, GameObject parent) where T : Component => UI(name, parent).AddComponent<T>();

		public static CanvasGroup Group(string name, GameObject parent, float alpha)
		{
			CanvasGroup g = UIAdd<CanvasGroup>(name, parent);
			g.alpha = alpha;
			return g;
		}

		/// <summary>A blank prefab (kept outside the scene) of the given name.</summary>
		public static Transform Blank(string name) => Engine.Prefab(name).transform;

		public static Button Button(string name, GameObject parent, string label, UnityAction onClick)
		{
			GameObject g = UI(name, parent);
			Button b = g.AddComponent<Button>();
			b.targetGraphic = g.AddComponent<Image>();
			if (label != null) Text("Label", g, label);
			if (onClick != null) b.onClick.AddListener(onClick);
			return b;
		}

		/// <summary>A person's body: a capsule 1.8 m tall standing on the object's origin (the feet).</summary>
		public static void Person(CapsuleCollider c)
		{
			c.center = new Vector3(0f, 0.9f, 0f);
			c.radius = 0.3f;
			c.height = 1.8f;
		}

		/// <summary>Blank placeholder art.</summary>
		public static Sprite Sprite(string name) => new Sprite { name = name };
	}
}
