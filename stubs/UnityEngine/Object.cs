// Stand-in for UnityEngine's object model: Object, GameObject, Component, Behaviour, MonoBehaviour.
// Plain objects with Unity's rules (== null after Destroy, Find* skip inactive and prefab objects,
// Instantiate copies serialized fields and remaps references inside the copied hierarchy).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	/// <summary>
	/// Game code sees Unity's object model, built from plain objects. A GameObject keeps its
	/// Transform as the first entry of its component list, along with its own active flag.
	/// Component forwards each call to its GameObject. Destruction, lifecycle, messages, coroutines
	/// and invokes are handed to Engine, and copying is handed to Cloner.
	/// </summary>
	public enum HideFlags { None = 0, HideInHierarchy = 1, HideInInspector = 2, DontSave = 52, HideAndDontSave = 61 }
	public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

	public partial class Object
	{
		static int nextId;
		readonly int id = ++nextId;
		internal bool destroyed;
		string objName = "";
		public virtual string name { get { return objName; } set { objName = value; } }
		public HideFlags hideFlags;
		public int GetInstanceID() => id;

		static bool IsNull(Object o) => ReferenceEquals(o, null) || o.destroyed;
		public static bool operator ==(Object a, Object b)
		{
			bool an = IsNull(a), bn = IsNull(b);
			if (an || bn) return an && bn;
			return ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) => !(a == b);
		public static implicit operator bool(Object o) => !IsNull(o);
		public override bool Equals(object o) => o is Object u ? this == u : (o == null && destroyed);
		public override int GetHashCode() => id;
		/// <summary>
		/// This gives the short type name, such as "Player (GameObject)"; Unity prints the full
		/// name, "Player (UnityEngine.GameObject)".
		/// </summary>
		public override string ToString() => name + " (" + GetType().Name + ")";

		public static void Destroy(Object obj) { Engine.Destroy(obj, 0f); }
		public static void Destroy(Object obj, float t) { Engine.Destroy(obj, t); }
		public static void DestroyImmediate(Object obj) { Engine.DestroyNow(obj); }
		/// <summary>
		/// allowAssets is ignored in this stub; Unity refuses to destroy an asset unless it is
		/// true.
		/// </summary>
		public static void DestroyImmediate(Object obj, bool allowAssets) { Engine.DestroyNow(obj); }
		public static void DontDestroyOnLoad(Object obj)
		{
			GameObject go = obj is Component c ? c.gameObject : obj as GameObject;
			// Passing a child marks its root here; Unity keeps only root objects or components on
			// them, and for a child it warns and does nothing.
			if (go != null) go.transform.root.gameObject.dontDestroy = true;
		}

		public static T Instantiate<T>(T original) where T : Object => (T)Cloner.Clone(original, null, null, null, true);
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => (T)Cloner.Clone(original, position, rotation, null, true);
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object => (T)Cloner.Clone(original, position, rotation, parent, true);
		public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Cloner.Clone(original, null, null, parent, false);
		public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object => (T)Cloner.Clone(original, null, null, parent, worldPositionStays);
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) => Cloner.Clone(original, position, rotation, null, true);

		public static T FindObjectOfType<T>() where T : Object => (T)FindObjectOfType(typeof(T));
		public static Object FindObjectOfType(Type type) => Engine.FindAll(type).FirstOrDefault();
		public static T[] FindObjectsOfType<T>() where T : Object => (T[])FindObjectsOfType(typeof(T));
		// The array is of the asked element type, so callers may cast it to T[].
		public static Object[] FindObjectsOfType(Type type)
		{
			List<Object> found = Engine.FindAll(type).ToList();
			Array arr = Array.CreateInstance(type, found.Count);
			for (int i = 0; i < found.Count; i++) arr.SetValue(found[i], i);
			return (Object[])arr;
		}
	}

	public sealed partial class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal Transform tr;
		internal bool activeSelfValue = true;
		internal bool prefabRoot;
		internal bool dontDestroy;
		internal int sceneId;
		string tagValue = "Untagged";

		public GameObject() : this("New Game Object") { }
		public GameObject(string name) : this(name, new Type[0]) { }
		public GameObject(string name, params Type[] types)
		{
			this.name = name;
			bool rect = types.Contains(typeof(RectTransform));
			tr = rect ? new RectTransform() : new Transform();
			tr.go = this;
			components.Add(tr);
			Engine.Register(this);
			foreach (Type t in types) if (t != typeof(Transform) && t != typeof(RectTransform)) AddComponent(t);
		}

		public Transform transform => tr;
		public GameObject gameObject => this;
		public bool activeSelf => activeSelfValue;
		public bool activeInHierarchy => !destroyed && activeSelfValue && (tr.parent == null || tr.parent.gameObject.activeInHierarchy);
		public bool isStatic;
		public int layer;
		/// <summary>
		/// Any string is accepted as a tag in this stub, unlike Unity, which throws when the tag is
		/// not defined.
		/// </summary>
		public string tag { get { return tagValue; } set { tagValue = value; } }
		public bool CompareTag(string t) => tagValue == t;
		public Scene scene => new Scene { buildIndex = sceneId, name = SceneManager.NameOf(sceneId) };
		// A prefab is kept outside the scene: no lifecycle, not found by Find*.
		public bool IsPrefab { get { Transform t = tr; while (t != null) { if (t.gameObject.prefabRoot) return true; t = t.parent; } return false; } }

		public void SetActive(bool value)
		{
			if (activeSelfValue == value) return;
			bool was = activeInHierarchy;
			activeSelfValue = value;
			bool now = activeInHierarchy;
			if (was != now) Engine.ActivationChanged(this, now);
		}
		[Obsolete] public bool active { get { return activeSelf; } set { SetActive(value); } }
		[Obsolete] public void SetActiveRecursively(bool v) { SetActive(v); }

		public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
		public Component AddComponent(Type type)
		{
			if (type == typeof(RectTransform) || type == typeof(Transform))
			{
				if (type == typeof(RectTransform) && !(tr is RectTransform)) tr.MakeRect();
				return tr;
			}
			// RequireComponent is not honoured here: no required component is added alongside,
			// whereas Unity adds it.
			Component c = (Component)Activator.CreateInstance(type, true);
			c.go = this;
			Cloner.FillNulls(c);
			components.Add(c);
			Engine.ComponentAdded(c);
			return c;
		}

		public T GetComponent<T>() { foreach (Component c in components) if (!c.destroyed && c is T t) return t; return default(T); }
		public Component GetComponent(Type type) { foreach (Component c in components) if (!c.destroyed && type.IsInstanceOfType(c)) return c; return null; }
		public Component GetComponent(string type) { foreach (Component c in components) if (!c.destroyed && c.GetType().Name == type) return c; return null; }
		public T[] GetComponents<T>() => components.Where(c => !c.destroyed).OfType<T>().ToArray();
		public Component[] GetComponents(Type type) => components.Where(c => !c.destroyed && type.IsInstanceOfType(c)).ToArray();
		public T GetComponentInChildren<T>() => GetComponentInChildren<T>(false);
		public T GetComponentInChildren<T>(bool includeInactive) => tr.Walk(includeInactive).SelectMany(g => g.components).Where(c => !c.destroyed).OfType<T>().FirstOrDefault();
		public Component GetComponentInChildren(Type type) => tr.Walk(false).SelectMany(g => g.components).FirstOrDefault(c => !c.destroyed && type.IsInstanceOfType(c));
		public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);
		public T[] GetComponentsInChildren<T>(bool includeInactive) => tr.Walk(includeInactive).SelectMany(g => g.components).Where(c => !c.destroyed).OfType<T>().ToArray();
		public Component[] GetComponentsInChildren(Type type, bool includeInactive = false) => tr.Walk(includeInactive).SelectMany(g => g.components).Where(c => !c.destroyed && type.IsInstanceOfType(c)).ToArray();
		public T GetComponentInParent<T>() { for (Transform t = tr; t != null; t = t.parent) { if (!t.gameObject.activeInHierarchy) continue; T c = t.gameObject.GetComponent<T>(); if (c != null && !(c is Object o && o == null)) return c; } return default(T); }
		public T[] GetComponentsInParent<T>(bool includeInactive = false) { List<T> r = new List<T>(); for (Transform t = tr; t != null; t = t.parent) if (includeInactive || t.gameObject.activeInHierarchy) r.AddRange(t.gameObject.GetComponents<T>()); return r.ToArray(); }

		public void SendMessage(string method) { Engine.Send(this, method, null, false, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string method, object value) { Engine.Send(this, method, value, true, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string method, SendMessageOptions options) { Engine.Send(this, method, null, false, options); }
		public void SendMessage(string method, object value, SendMessageOptions options) { Engine.Send(this, method, value, true, options); }
		public void BroadcastMessage(string method) { Engine.Broadcast(this, method, null, false, SendMessageOptions.RequireReceiver); }
		public void BroadcastMessage(string method, object value) { Engine.Broadcast(this, method, value, true, SendMessageOptions.RequireReceiver); }
		public void BroadcastMessage(string method, SendMessageOptions options) { Engine.Broadcast(this, method, null, false, options); }
		public void BroadcastMessage(string method, object value, SendMessageOptions options) { Engine.Broadcast(this, method, value, true, options); }
		public void SendMessageUpwards(string method) { Engine.Upwards(this, method, null, false, SendMessageOptions.RequireReceiver); }
		public void SendMessageUpwards(string method, object value) { Engine.Upwards(this, method, value, true, SendMessageOptions.RequireReceiver); }
		public void SendMessageUpwards(string method, SendMessageOptions options) { Engine.Upwards(this, method, null, false, options); }
		public void SendMessageUpwards(string method, object value, SendMessageOptions options) { Engine.Upwards(this, method, value, true, options); }

		public static GameObject Find(string name)
		{
			if (name.Contains("/"))
			{
				string[] parts = name.Trim('/').Split('/');
				foreach (GameObject g in Engine.LiveObjects()) if (g.tr.parent == null && g.name == parts[0] && g.activeInHierarchy)
					{ Transform t = g.tr.Find(string.Join("/", parts.Skip(1))); if (parts.Length == 1) return g; if (t != null && t.gameObject.activeInHierarchy) return t.gameObject; }
				return null;
			}
			return Engine.LiveObjects().FirstOrDefault(g => g.name == name && g.activeInHierarchy);
		}
		public static GameObject FindWithTag(string tag) => FindGameObjectWithTag(tag);
		public static GameObject FindGameObjectWithTag(string tag) => Engine.LiveObjects().FirstOrDefault(g => g.tagValue == tag && g.activeInHierarchy);
		public static GameObject[] FindGameObjectsWithTag(string tag) => Engine.LiveObjects().Where(g => g.tagValue == tag && g.activeInHierarchy).ToArray();
	}

	public partial class Component : Object
	{
		internal GameObject go;
		public GameObject gameObject => go;
		public Transform transform => go?.tr;
		public override string name { get { return go != null ? go.name : base.name; } set { if (go != null) go.name = value; else base.name = value; } }
		public string tag { get { return go.tag; } set { go.tag = value; } }
		public bool CompareTag(string t) => go.CompareTag(t);
		public T GetComponent<T>() => go.GetComponent<T>();
		public Component GetComponent(Type type) => go.GetComponent(type);
		public Component GetComponent(string type) => go.GetComponent(type);
		public T[] GetComponents<T>() => go.GetComponents<T>();
		public Component[] GetComponents(Type type) => go.GetComponents(type);
		public T GetComponentInChildren<T>() => go.GetComponentInChildren<T>();
		public T GetComponentInChildren<T>(bool includeInactive) => go.GetComponentInChildren<T>(includeInactive);
		public Component GetComponentInChildren(Type type) => go.GetComponentInChildren(type);
		public T[] GetComponentsInChildren<T>() => go.GetComponentsInChildren<T>();
		public T[] GetComponentsInChildren<T>(bool includeInactive) => go.GetComponentsInChildren<T>(includeInactive);
		public Component[] GetComponentsInChildren(Type type, bool includeInactive = false) => go.GetComponentsInChildren(type, includeInactive);
		public T GetComponentInParent<T>() => go.GetComponentInParent<T>();
		public T[] GetComponentsInParent<T>(bool includeInactive = false) => go.GetComponentsInParent<T>(includeInactive);
		public void SendMessage(string method) { go.SendMessage(method); }
		public void SendMessage(string method, object value) { go.SendMessage(method, value); }
		public void SendMessage(string method, SendMessageOptions options) { go.SendMessage(method, options); }
		public void SendMessage(string method, object value, SendMessageOptions options) { go.SendMessage(method, value, options); }
		public void BroadcastMessage(string method) { go.BroadcastMessage(method); }
		public void BroadcastMessage(string method, object value) { go.BroadcastMessage(method, value); }
		public void BroadcastMessage(string method, SendMessageOptions options) { go.BroadcastMessage(method, options); }
		public void BroadcastMessage(string method, object value, SendMessageOptions options) { go.BroadcastMessage(method, value, options); }
		public void SendMessageUpwards(string method) { go.SendMessageUpwards(method); }
		public void SendMessageUpwards(string method, object value) { go.SendMessageUpwards(method, value); }
		public void SendMessageUpwards(string method, SendMessageOptions options) { go.SendMessageUpwards(method, options); }
		public void SendMessageUpwards(string method, object value, SendMessageOptions options) { go.SendMessageUpwards(method, value, options); }
	}

	public partial class Behaviour : Component
	{
		internal bool enabledValue = true;
		public bool enabled
		{
			get { return enabledValue; }
			set
			{
				if (enabledValue == value) return;
				enabledValue = value;
				Engine.EnabledChanged(this, value);
			}
		}
		public bool isActiveAndEnabled => enabledValue && go != null && go.activeInHierarchy;
	}

	public partial class MonoBehaviour : Behaviour
	{
		public bool useGUILayout = true;
		public static void print(object message) { Debug.Log(message); }

		public Coroutine StartCoroutine(IEnumerator routine) => Engine.StartCoroutine(this, routine, null);
		public Coroutine StartCoroutine(string methodName) => StartCoroutine(methodName, null);
		public Coroutine StartCoroutine(string methodName, object value)
		{
			IEnumerator routine = Engine.CallRoutine(this, methodName, value);
			return routine == null ? null : Engine.StartCoroutine(this, routine, methodName);
		}
		[Obsolete] public Coroutine StartCoroutine_Auto(IEnumerator routine) => StartCoroutine(routine);
		public void StopCoroutine(string methodName) { Engine.StopCoroutines(this, c => c.methodName == methodName); }
		public void StopCoroutine(IEnumerator routine) { Engine.StopCoroutines(this, c => c.routine == routine); }
		public void StopCoroutine(Coroutine routine) { Engine.StopCoroutines(this, c => c == routine); }
		public void StopAllCoroutines() { Engine.StopCoroutines(this, c => true); }

		public void Invoke(string methodName, float time) { Engine.AddInvoke(this, methodName, time, -1f); }
		public void InvokeRepeating(string methodName, float time, float repeatRate) { Engine.AddInvoke(this, methodName, time, repeatRate); }
		public void CancelInvoke() { Engine.CancelInvoke(this, null); }
		public void CancelInvoke(string methodName) { Engine.CancelInvoke(this, methodName); }
		public bool IsInvoking() => Engine.IsInvoking(this, null);
		public bool IsInvoking(string methodName) => Engine.IsInvoking(this, methodName);
	}

	public class YieldInstruction { }
	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour owner;
		internal string methodName;
		internal IEnumerator routine;
		internal Stack<IEnumerator> stack = new Stack<IEnumerator>();
		internal bool done;
		internal object waitFor;
		internal float resumeAt;
	}
	public sealed class WaitForSeconds : YieldInstruction { internal float seconds; public WaitForSeconds(float seconds) { this.seconds = seconds; } }
	/// <summary>
	/// This derives from YieldInstruction here; in Unity it is a CustomYieldInstruction.
	/// </summary>
	public sealed class WaitForSecondsRealtime : YieldInstruction { internal float seconds; public WaitForSecondsRealtime(float seconds) { this.seconds = seconds; } }
	public sealed class WaitForEndOfFrame : YieldInstruction { }
	public sealed class WaitForFixedUpdate : YieldInstruction { }
	public abstract class CustomYieldInstruction : IEnumerator
	{
		public abstract bool keepWaiting { get; }
		public object Current => null;
		public bool MoveNext() => keepWaiting;
		public void Reset() { }
	}
	public class AsyncOperation : YieldInstruction
	{
		public bool isDone { get; internal set; }
		public float progress { get; internal set; }
		public bool allowSceneActivation { get; set; } = true;
		public int priority { get; set; }
	}

	[AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
	[AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
	[AttributeUsage(AttributeTargets.Field)] public sealed class HeaderAttribute : Attribute { public HeaderAttribute(string h) { } }
	[AttributeUsage(AttributeTargets.Field)] public sealed class TooltipAttribute : Attribute { public TooltipAttribute(string t) { } }
	[AttributeUsage(AttributeTargets.Field)] public sealed class SpaceAttribute : Attribute { public SpaceAttribute() { } public SpaceAttribute(float h) { } }
	[AttributeUsage(AttributeTargets.Field)] public sealed class RangeAttribute : Attribute { public RangeAttribute(float min, float max) { } }
	[AttributeUsage(AttributeTargets.Field)] public sealed class MultilineAttribute : Attribute { public MultilineAttribute() { } public MultilineAttribute(int l) { } }
	[AttributeUsage(AttributeTargets.Field)] public sealed class TextAreaAttribute : Attribute { public TextAreaAttribute() { } public TextAreaAttribute(int a, int b) { } }
	[AttributeUsage(AttributeTargets.Field)] public sealed class ContextMenuItemAttribute : Attribute { public ContextMenuItemAttribute(string n, string f) { } }
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)] public sealed class RequireComponent : Attribute { public RequireComponent(Type t) { } public RequireComponent(Type a, Type b) { } }
	[AttributeUsage(AttributeTargets.Class)] public sealed class AddComponentMenu : Attribute { public AddComponentMenu(string m) { } }
	[AttributeUsage(AttributeTargets.Class)] public sealed class ExecuteInEditMode : Attribute { }
	[AttributeUsage(AttributeTargets.Class)] public sealed class DisallowMultipleComponent : Attribute { }
	[AttributeUsage(AttributeTargets.Class)] public sealed class ImageEffectAllowedInSceneView : Attribute { }
	[AttributeUsage(AttributeTargets.Method)] public sealed class ContextMenu : Attribute { public ContextMenu(string m) { } }
	[AttributeUsage(AttributeTargets.Method)] public sealed class ImageEffectOpaque : Attribute { }
	[AttributeUsage(AttributeTargets.Method)] public sealed class ImageEffectTransformsToLDR : Attribute { }
}
