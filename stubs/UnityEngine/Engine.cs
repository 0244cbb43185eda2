// The engine stand-in's frame loop (not a Unity type; the host and tests drive it): the live objects,
// lifecycle messages found by name through reflection (the most-derived declaring class wins; Start
// in the project's script execution order), SendMessage and kin, coroutines, Invoke, Destroy at
// frame end, and scene loading through the builders the host registers. Time advances by a fixed
// simulated step per frame.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	public static class Engine
	{
		public const float Step = 0.02f;
		static List<GameObject> objects = new List<GameObject>();
		static List<Behaviour> behaviours = new List<Behaviour>();
		static List<MonoBehaviour> toStart = new List<MonoBehaviour>();
		static List<Coroutine> coroutines = new List<Coroutine>();
		static List<InvokeCall> invokes = new List<InvokeCall>();
		static List<KeyValuePair<float, Object>> toDestroy = new List<KeyValuePair<float, Object>>();
		static HashSet<Component> awoken = new HashSet<Component>();
		static HashSet<Component> started = new HashSet<Component>();
		static List<Component> deferred;
		static Dictionary<int, Action> builders = new Dictionary<int, Action>();
		static Dictionary<string, int> sceneIndex = new Dictionary<string, int>();
		static Dictionary<Type, int> executionOrder = new Dictionary<Type, int>();
		static int pendingScene = -1;
		static AsyncOperation pendingOp;
		internal static int currentScene;
		public static int Frame { get; private set; }
		/// <summary>Run by other stand-ins each fixed step (physics), each frame after Update (tweens), and at frame end.</summary>
		public static event Action FixedStepHooks, UpdateHooks, FrameEndHooks, ResetHooks;

		class InvokeCall { public MonoBehaviour owner; public string method; public float at; public float repeat; }

		/// <summary>Clears every object and sets the data folder (PlayerPrefs, persistentDataPath).</summary>
		public static void Reset(string dataPath)
		{
			foreach (GameObject g in objects.ToList()) { g.destroyed = true; foreach (Component c in g.components) c.destroyed = true; }
			objects.Clear(); behaviours.Clear(); toStart.Clear(); coroutines.Clear(); invokes.Clear(); toDestroy.Clear();
			awoken.Clear(); started.Clear(); deferred = null; builders.Clear(); sceneIndex.Clear(); executionOrder.Clear(); pendingScene = -1; pendingOp = null;
			currentScene = 0; Frame = 0;
			Time.ResetClock();
			Input.Reset();
			Application.persistentDataPath = dataPath;
			System.IO.Directory.CreateDirectory(dataPath);
			PlayerPrefs.Load();
			ResetHooks?.Invoke();
		}

		public static void RegisterScene(int index, string name, Action builder) { builders[index] = builder; sceneIndex[name] = index; }
		/// <summary>The project's script execution order: a script set lower starts before the others,
		/// which stay at 0 in the order they were loaded.</summary>
		public static void ExecutionOrder(Type script, int order) { executionOrder[script] = order; }
		internal static string SceneName(int index) => sceneIndex.FirstOrDefault(p => p.Value == index).Key ?? "";
		internal static int SceneIndexOf(string name) => sceneIndex.TryGetValue(name, out int i) ? i : -1;

		/// <summary>Loads a scene at once: what is not DontDestroyOnLoad goes, the builder runs, then Awake/OnEnable.</summary>
		public static void LoadScene(int index)
		{
			foreach (GameObject g in objects.ToList()) if (g.tr.parent == null && !g.dontDestroy && !g.destroyed) DestroyNow(g);
			currentScene = index;
			Build(builders[index]);
			SceneManagement.SceneManager.Loaded();
		}

		/// <summary>Runs a builder with Awake deferred, as a scene load does: fields are set first, then every
		/// active component of the scene gets Awake and OnEnable. Prefabs made inside get none.</summary>
		public static void Build(Action builder)
		{
			List<Component> outer = deferred;
			deferred = new List<Component>();
			try { builder(); }
			finally
			{
				List<Component> list = deferred;
				deferred = outer;
				foreach (Component c in list) if (deferred != null) deferred.Add(c); else Activate(c);
			}
		}

		/// <summary>A GameObject kept outside the scene: no lifecycle, not found by Find*, cloned by Instantiate.</summary>
		public static GameObject Prefab(string name, params Type[] types)
		{
			GameObject g;
			List<Component> outer = deferred;
			deferred = new List<Component>();
			g = new GameObject(name, types);
			g.prefabRoot = true;
			deferred = outer;
			return g;
		}

		internal static void Register(GameObject g) { g.sceneId = currentScene; objects.Add(g); }
		internal static IEnumerable<GameObject> LiveObjects() => objects.Where(g => !g.destroyed && !g.IsPrefab);
		// As in Unity: objects on inactive GameObjects are skipped, disabled components are not.
		internal static IEnumerable<Object> FindAll(Type type)
		{
			if (type == typeof(GameObject)) return LiveObjects().Where(g => g.activeInHierarchy).Cast<Object>().ToList();
			return LiveObjects().Where(g => g.activeInHierarchy).SelectMany(g => g.components)
				.Where(c => !c.destroyed && type.IsInstanceOfType(c)).Cast<Object>().ToList();
		}

		internal static void ComponentAdded(Component c)
		{
			if (c is Behaviour b) behaviours.Add(b);
			if (c.go.IsPrefab) return;
			if (deferred != null) { deferred.Add(c); return; }
			Activate(c);
		}

		static void Activate(Component c)
		{
			if (c.destroyed || c.go.IsPrefab || !c.go.activeInHierarchy || awoken.Contains(c)) return;
			awoken.Add(c);
			Call(c, "Awake");
			if (c is Behaviour b && b.enabledValue && !c.destroyed && c.go.activeInHierarchy)
			{
				Call(c, "OnEnable");
				if (c is MonoBehaviour m) toStart.Add(m);
			}
		}

		internal static void ActivationChanged(GameObject g, bool now)
		{
			if (g.IsPrefab) return;
			List<Component> comps = g.tr.Walk(true).Where(x => x.activeInHierarchy == now).SelectMany(x => x.components).ToList();
			if (now)
			{
				foreach (Component c in comps)
				{
					if (!awoken.Contains(c)) { if (deferred != null) deferred.Add(c); else Activate(c); }
					else if (c is Behaviour b && b.enabledValue && !c.destroyed)
					{ Call(c, "OnEnable"); if (c is MonoBehaviour m && !started.Contains(m)) toStart.Add(m); }
				}
			}
			else
			{
				foreach (Component c in comps)
				{
					if (c is Behaviour b && b.enabledValue && awoken.Contains(c)) Call(c, "OnDisable");
					if (c is MonoBehaviour m) StopCoroutines(m, x => true);
				}
			}
		}

		internal static void Reparented(GameObject g, bool wasActive)
		{
			bool now = g.activeInHierarchy;
			if (wasActive != now) ActivationChanged(g, now);
		}

		internal static void EnabledChanged(Behaviour b, bool value)
		{
			if (b.go == null || !b.go.activeInHierarchy || b.go.IsPrefab) return;
			if (!awoken.Contains(b)) { if (value) Activate(b); return; }
			if (value) { Call(b, "OnEnable"); if (b is MonoBehaviour m && !started.Contains(m)) toStart.Add(m); }
			else Call(b, "OnDisable");
		}

		// ---- messages ----
		static Dictionary<(Type, string), MethodInfo[]> methodCache = new Dictionary<(Type, string), MethodInfo[]>();
		const BindingFlags All = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

		internal static MethodInfo[] Methods(Type type, string name)
		{
			if (methodCache.TryGetValue((type, name), out MethodInfo[] found)) return found;
			found = new MethodInfo[0];
			for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
			{
				MethodInfo[] ms = t.GetMethods(All).Where(m => m.Name == name && !m.IsGenericMethod).ToArray();
				if (ms.Length > 0) { found = ms; break; }
			}
			methodCache[(type, name)] = found;
			return found;
		}

		static object Convert(object value, Type to)
		{
			if (value == null) return to.IsValueType ? Activator.CreateInstance(to) : null;
			if (to.IsInstanceOfType(value)) return value;
			if (value is IConvertible && (to.IsPrimitive || to.IsEnum)) return to.IsEnum ? Enum.ToObject(to, value) : System.Convert.ChangeType(value, to);
			throw new ArgumentException("cannot pass " + value.GetType().Name + " as " + to.Name);
		}

		/// <summary>Calls a message on one component; false when it has no such method.</summary>
		internal static bool Call(Component c, string name, object arg = null, bool hasArg = false)
		{
			MethodInfo[] ms = Methods(c.GetType(), name);
			if (ms.Length == 0) return false;
			MethodInfo m = hasArg ? ms.FirstOrDefault(x => x.GetParameters().Length == 1 && (arg == null || x.GetParameters()[0].ParameterType.IsInstanceOfType(arg))) ?? ms.FirstOrDefault(x => x.GetParameters().Length == 1) : null;
			m = m ?? ms.FirstOrDefault(x => x.GetParameters().Length == 0) ?? ms.FirstOrDefault(x => x.GetParameters().Length == 1);
			if (m == null) return false;
			try
			{
				object[] args = m.GetParameters().Length == 0 ? null : new[] { Convert(arg, m.GetParameters()[0].ParameterType) };
				object r = m.Invoke(c, args);
				if (r is IEnumerator e && c is MonoBehaviour mb && c.go.activeInHierarchy) StartCoroutine(mb, e, null);
			}
			catch (TargetInvocationException ex) { Debug.LogException(ex.InnerException); }
			catch (ArgumentException ex) { Debug.LogException(ex); }
			return true;
		}

		internal static void Send(GameObject g, string name, object arg, bool hasArg, SendMessageOptions options)
		{
			bool got = false;
			foreach (Component c in g.components.ToList()) if (c is MonoBehaviour && !c.destroyed) got |= Call(c, name, arg, hasArg);
			if (!got && options == SendMessageOptions.RequireReceiver) Debug.LogError("SendMessage " + name + " has no receiver!");
		}
		internal static void Broadcast(GameObject g, string name, object arg, bool hasArg, SendMessageOptions options)
		{
			bool got = false;
			foreach (GameObject x in g.tr.Walk(false).ToList())
				foreach (Component c in x.components.ToList()) if (c is MonoBehaviour && !c.destroyed) got |= Call(c, name, arg, hasArg);
			if (!got && options == SendMessageOptions.RequireReceiver) Debug.LogError("BroadcastMessage " + name + " has no receiver!");
		}
		internal static void Upwards(GameObject g, string name, object arg, bool hasArg, SendMessageOptions options)
		{
			bool got = false;
			for (Transform t = g.tr; t != null; t = t.parent)
				foreach (Component c in t.gameObject.components.ToList()) if (c is MonoBehaviour && !c.destroyed) got |= Call(c, name, arg, hasArg);
			if (!got && options == SendMessageOptions.RequireReceiver) Debug.LogError("SendMessageUpwards " + name + " has no receiver!");
		}

		// ---- coroutines and invokes ----
		internal static IEnumerator CallRoutine(MonoBehaviour owner, string name, object arg)
		{
			MethodInfo m = Methods(owner.GetType(), name).FirstOrDefault(x => typeof(IEnumerator).IsAssignableFrom(x.ReturnType));
			if (m == null) { Debug.LogError("Coroutine '" + name + "' couldn't be started!"); return null; }
			ParameterInfo[] ps = m.GetParameters();
			object[] args = ps.Length == 0 ? null : new[] { Convert(arg, ps[0].ParameterType) };
			return (IEnumerator)m.Invoke(owner, args);
		}

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string name)
		{
			Coroutine co = new Coroutine { owner = owner, routine = routine, methodName = name };
			if (owner == null || !owner.go.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + owner?.name + "' is inactive!");
				co.done = true; return co;
			}
			co.stack.Push(routine);
			coroutines.Add(co);
			Advance(co);
			return co;
		}

		internal static void StopCoroutines(MonoBehaviour owner, Func<Coroutine, bool> which)
		{
			foreach (Coroutine c in coroutines.Where(c => c.owner == (object)owner && which(c)).ToList()) { c.done = true; coroutines.Remove(c); }
		}

		// Runs the coroutine until its next yield and records what it waits for.
		static void Advance(Coroutine co)
		{
			while (!co.done)
			{
				IEnumerator top = co.stack.Peek();
				bool more;
				try { more = top.MoveNext(); }
				catch (Exception ex) { Debug.LogException(ex); Finish(co); return; }
				if (co.done) return;
				if (!more)
				{
					co.stack.Pop();
					if (co.stack.Count == 0) { Finish(co); return; }
					continue;
				}
				object y = top.Current;
				if (y is IEnumerator nested && !(y is CustomYieldInstruction)) { co.stack.Push(nested); continue; }
				co.waitFor = y;
				if (y is WaitForSeconds w) co.resumeAt = Time.time + w.seconds;
				else if (y is WaitForSecondsRealtime wr) co.resumeAt = Time.realtimeSinceStartup + wr.seconds;
				return;
			}
		}
		static void Finish(Coroutine co) { co.done = true; coroutines.Remove(co); }

		static bool Ready(Coroutine co, string phase)
		{
			object y = co.waitFor;
			switch (y)
			{
				case WaitForEndOfFrame _: return phase == "end";
				case WaitForFixedUpdate _: return phase == "fixed";
				case WaitForSeconds _: return phase == "update" && Time.time >= co.resumeAt - 1e-5f;
				case WaitForSecondsRealtime _: return phase == "update" && Time.realtimeSinceStartup >= co.resumeAt - 1e-5f;
				case Coroutine c: return phase == "update" && c.done;
				case AsyncOperation a: return phase == "update" && a.isDone;
				case CustomYieldInstruction cy: return phase == "update" && !cy.keepWaiting;
				default: return phase == "update";
			}
		}

		static void RunCoroutines(string phase)
		{
			foreach (Coroutine co in coroutines.ToList())
			{
				if (co.done) continue;
				if (co.owner == null || !co.owner.go.activeInHierarchy) { Finish(co); continue; }
				if (Ready(co, phase)) Advance(co);
			}
		}

		internal static void AddInvoke(MonoBehaviour owner, string method, float time, float repeat)
		{
			invokes.Add(new InvokeCall { owner = owner, method = method, at = Time.time + time, repeat = repeat });
		}
		internal static void CancelInvoke(MonoBehaviour owner, string method) { invokes.RemoveAll(i => i.owner == (object)owner && (method == null || i.method == method)); }
		internal static bool IsInvoking(MonoBehaviour owner, string method) => invokes.Any(i => i.owner == (object)owner && (method == null || i.method == method));

		static void RunInvokes()
		{
			foreach (InvokeCall i in invokes.OrderBy(x => x.at).ToList())
			{
				if (!invokes.Contains(i)) continue;
				if (i.owner == null) { invokes.Remove(i); continue; }
				if (Time.time < i.at - 1e-5f) continue;
				if (i.repeat > 0f) i.at += i.repeat; else invokes.Remove(i);
				if (!Call(i.owner, i.method)) Debug.LogError("Trying to Invoke method: " + i.owner.GetType().Name + "." + i.method + " couldn't be called.");
			}
		}

		// ---- destroy ----
		internal static void Destroy(Object obj, float t)
		{
			if (obj == null) return;
			toDestroy.Add(new KeyValuePair<float, Object>(Time.time + t, obj));
		}

		internal static void DestroyNow(Object obj)
		{
			if (obj == null) return;
			if (obj is GameObject g)
			{
				List<GameObject> all = g.tr.Walk(true).ToList();
				if (g.activeInHierarchy && !g.IsPrefab)
					foreach (GameObject x in all) if (x.activeInHierarchy) foreach (Component c in x.components.ToList()) if (c is Behaviour b && b.enabledValue && awoken.Contains(c)) Call(c, "OnDisable");
				foreach (GameObject x in all)
				{
					foreach (Component c in x.components.ToList()) KillComponent(c);
					x.destroyed = true;
				}
				if (g.tr.parentT != null) g.tr.parentT.children.Remove(g.tr);
				objects.RemoveAll(x => x.destroyed);
			}
			else if (obj is Component c)
			{
				if (c is Transform) return;
				if (c is Behaviour b && b.enabledValue && awoken.Contains(c) && c.go.activeInHierarchy) Call(c, "OnDisable");
				KillComponent(c);
				c.go.components.Remove(c);
			}
			else obj.destroyed = true;
		}

		static void KillComponent(Component c)
		{
			if (c.destroyed) return;
			if (awoken.Contains(c) && !(c is Transform)) Call(c, "OnDestroy");
			c.destroyed = true;
			if (c is MonoBehaviour m) { StopCoroutines(m, x => true); invokes.RemoveAll(i => i.owner == (object)m); }
			if (c is Behaviour b) behaviours.Remove(b);
			awoken.Remove(c); started.Remove(c);
		}

		// ---- scenes ----
		internal static AsyncOperation LoadAsync(int index)
		{
			pendingScene = index;
			pendingOp = new AsyncOperation { progress = 0.1f };
			return pendingOp;
		}
		internal static void LoadAtFrameEnd(int index) { pendingScene = index; pendingOp = new AsyncOperation { progress = 0.9f }; }

		// ---- the frame ----
		/// <summary>Runs one frame: Start, FixedUpdate and physics, Update, coroutines, Invoke, LateUpdate, end of frame, destroys, scene load.</summary>
		public static void Tick()
		{
			Frame++;
			Time.Advance(Step);
			RunStarts();
			if (Time.timeScale > 0f)
			{
				// FixedUpdate runs exactly once per frame here, with the fixed step equal to the
				// frame step, unlike Unity, where one frame may run it zero or several times.
				foreach (Behaviour b in Live()) if (b.isActiveAndEnabled && awoken.Contains(b)) Call(b, "FixedUpdate");
				FixedStepHooks?.Invoke();
				RunCoroutines("fixed");
			}
			foreach (Behaviour b in Live()) if (b.isActiveAndEnabled && started.Contains(b)) Call(b, "Update");
			RunCoroutines("update");
			RunInvokes();
			UpdateHooks?.Invoke();
			RunStarts();
			foreach (Behaviour b in Live()) if (b.isActiveAndEnabled && started.Contains(b)) Call(b, "LateUpdate");
			RunCoroutines("end");
			FrameEndHooks?.Invoke();
			Input.EndFrame();
			foreach (KeyValuePair<float, Object> d in toDestroy.ToList())
				if (Time.time >= d.Key - 1e-5f) { toDestroy.Remove(d); DestroyNow(d.Value); }
			if (pendingScene >= 0)
			{
				// An async load takes a few frames, as loading a scene's assets would.
				if (pendingOp.progress < 0.9f) pendingOp.progress = Math.Min(0.9f, pendingOp.progress + 0.05f);
				else
				{
					int s = pendingScene; AsyncOperation op = pendingOp; pendingScene = -1;
					LoadScene(s);
					op.progress = 1f; op.isDone = true;
				}
			}
		}

		public static void Run(float seconds) { int n = Mathf.CeilToInt(seconds / Step - 1e-4f); for (int i = 0; i < n; i++) Tick(); }

		static IEnumerable<Behaviour> Live() => behaviours.ToList().Where(b => !b.destroyed && !b.go.destroyed);

		static void RunStarts()
		{
			while (toStart.Count > 0)
			{
				List<MonoBehaviour> now = toStart.OrderBy(m => executionOrder.TryGetValue(m.GetType(), out int o) ? o : 0).ToList(); toStart.Clear();
				foreach (MonoBehaviour m in now)
				{
					if (m.destroyed || started.Contains(m) || !m.isActiveAndEnabled) continue;
					started.Add(m);
					Call(m, "Start");
				}
			}
		}

		/// <summary>Sends a message to every live scene component (OnApplicationPause and the like).</summary>
		public static void SendToAll(string name, object arg)
		{
			foreach (Behaviour b in Live()) if (b.go.activeInHierarchy && awoken.Contains(b)) Call(b, name, arg, true);
		}
	}
}
