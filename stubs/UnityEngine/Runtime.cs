// Stand-in for UnityEngine's runtime services: Time (simulated fixed step), Debug (to the console),
// PlayerPrefs (a file in the data folder), Application, Screen, SystemInfo, Input (fed by the host),
// SceneManager, LayerMask, and the Android device calls, answered as an Android device would.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
	/// <summary>
	/// Game code reads these static services. Engine advances Time one simulated step at a time.
	/// PlayerPrefs reads a text file under persistentDataPath and writes it back. Application,
	/// Screen, SystemInfo and the Android calls mostly return fixed answers.
	/// </summary>
	public static class Time
	{
		static float scale = 1f;
		public static float time { get; private set; }
		public static float unscaledTime { get; private set; }
		public static float deltaTime { get; private set; }
		public static float unscaledDeltaTime { get; private set; }
		/// <summary>
		/// No smoothing is done here, unlike Unity's smoothed value.
		/// </summary>
		public static float smoothDeltaTime => deltaTime;
		public static float fixedDeltaTime { get; set; } = Engine.Step;
		public static float fixedTime => time;
		/// <summary>
		/// This grows by the simulated step in Advance, not by the wall clock as in Unity.
		/// </summary>
		public static float realtimeSinceStartup { get; private set; }
		/// <summary>
		/// This is never reset on a scene load, unlike Unity; only ResetClock zeroes it.
		/// </summary>
		public static float timeSinceLevelLoad => time;
		public static int frameCount => Engine.Frame;
		public static float timeScale { get { return scale; } set { scale = Math.Max(0f, value); } }
		internal static void ResetClock() { time = unscaledTime = deltaTime = unscaledDeltaTime = realtimeSinceStartup = 0f; scale = 1f; }
		internal static void Advance(float step)
		{
			unscaledDeltaTime = step; deltaTime = step * scale;
			time += deltaTime; unscaledTime += step; realtimeSinceStartup += step;
		}
	}

	public enum LogType { Error, Assert, Warning, Log, Exception }

	public static class Debug
	{
		/// <summary>Every line logged, for the host and tests; printed to the console as it happens.</summary>
		public static event Action<LogType, string> Logged;
		public static bool Quiet;
		static void Write(LogType type, string text)
		{
			Logged?.Invoke(type, text);
			if (Quiet) return;
			string prefix = type == LogType.Error || type == LogType.Exception ? "ERROR: " : type == LogType.Warning ? "WARNING: " : "";
			Console.WriteLine(prefix + text);
		}
		public static void Log(object message) { Write(LogType.Log, message?.ToString() ?? "Null"); }
		public static void Log(object message, Object context) { Log(message); }
		public static void LogFormat(string format, params object[] args) { Log(string.Format(format, args)); }
		public static void LogWarning(object message) { Write(LogType.Warning, message?.ToString() ?? "Null"); }
		public static void LogWarning(object message, Object context) { LogWarning(message); }
		public static void LogWarningFormat(string format, params object[] args) { LogWarning(string.Format(format, args)); }
		public static void LogError(object message) { Write(LogType.Error, message?.ToString() ?? "Null"); }
		public static void LogError(object message, Object context) { LogError(message); }
		public static void LogErrorFormat(string format, params object[] args) { LogError(string.Format(format, args)); }
		public static void LogException(Exception e) { Write(LogType.Exception, e.GetType().Name + ": " + e.Message + "\n" + e.StackTrace); }
		public static void LogException(Exception e, Object context) { LogException(e); }
		public static void DrawRay(Vector3 start, Vector3 dir) { }
		public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
		public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration) { }
		public static void DrawLine(Vector3 a, Vector3 b) { }
		public static void DrawLine(Vector3 a, Vector3 b, Color color) { }
		public static void DrawLine(Vector3 a, Vector3 b, Color color, float duration) { }
		public static void Break() { }
		public static bool isDebugBuild => false;
	}

	public static class PlayerPrefs
	{
		static Dictionary<string, string> values = new Dictionary<string, string>();
		static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt");
		internal static void Load()
		{
			values = new Dictionary<string, string>();
			if (!File.Exists(FilePath)) return;
			foreach (string line in File.ReadAllLines(FilePath))
			{
				int i = line.IndexOf('=');
				if (i > 0) values[Uri.UnescapeDataString(line.Substring(0, i))] = Uri.UnescapeDataString(line.Substring(i + 1));
			}
		}
		public static void Save() { File.WriteAllLines(FilePath, values.Select(p => Uri.EscapeDataString(p.Key) + "=" + Uri.EscapeDataString(p.Value))); }
		/// <summary>
		/// Every Set, DeleteKey and DeleteAll writes the file at once; Unity keeps changes in
		/// memory until Save or quit.
		/// </summary>
		static void Set(string key, string v) { values[key] = v; Save(); }
		public static void SetInt(string key, int v) { Set(key, "i" + v); }
		public static void SetFloat(string key, float v) { Set(key, "f" + v.ToString(System.Globalization.CultureInfo.InvariantCulture)); }
		public static void SetString(string key, string v) { Set(key, "s" + v); }
		public static int GetInt(string key, int d = 0) => values.TryGetValue(key, out string v) && v[0] == 'i' ? int.Parse(v.Substring(1)) : d;
		public static float GetFloat(string key, float d = 0f) => values.TryGetValue(key, out string v) && v[0] == 'f' ? float.Parse(v.Substring(1), System.Globalization.CultureInfo.InvariantCulture) : d;
		public static string GetString(string key, string d = "") => values.TryGetValue(key, out string v) && v[0] == 's' ? v.Substring(1) : d;
		public static bool HasKey(string key) => values.ContainsKey(key);
		public static void DeleteKey(string key) { values.Remove(key); Save(); }
		public static void DeleteAll() { values.Clear(); Save(); }
	}

	public enum RuntimePlatform { OSXEditor, OSXPlayer, WindowsPlayer, WindowsEditor, IPhonePlayer, Android, LinuxPlayer, LinuxEditor }
	public enum SystemLanguage { English }
	public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

	public static class Application
	{
		public static string persistentDataPath { get; internal set; } = Path.GetTempPath();
		/// <summary>
		/// All these paths name one folder here; in Unity they are separate locations.
		/// </summary>
		public static string dataPath => persistentDataPath;
		public static string temporaryCachePath => persistentDataPath;
		public static string streamingAssetsPath => persistentDataPath;
		/// <summary>The game is a mobile game: the host plays it as the Android build.</summary>
		public static RuntimePlatform platform { get; set; } = RuntimePlatform.Android;
		public static bool isPlaying => true;
		public static bool isEditor => false;
		public static bool isMobilePlatform => true;
		public static string version => "1.0";
		public static string bundleIdentifier => "game";
		public static int targetFrameRate { get; set; } = 30;
		public static bool runInBackground { get; set; }
		public static SystemLanguage systemLanguage => SystemLanguage.English;
		public static NetworkReachability internetReachability => NetworkReachability.NotReachable;
		public static int loadedLevel => Engine.currentScene;
		public static string loadedLevelName => Engine.SceneName(Engine.currentScene);
		/// <summary>Set when the game asks to quit; the host then stops.</summary>
		public static bool QuitRequested { get; set; }
		static Application() { Engine.ResetHooks += () => QuitRequested = false; }
		public static void Quit() { Debug.Log("Application.Quit"); QuitRequested = true; }
		/// <summary>
		/// This only logs the URL; nothing is opened.
		/// </summary>
		public static void OpenURL(string url) { Debug.Log("OpenURL " + url); }
		[Obsolete] public static void LoadLevel(int index) { Engine.LoadAtFrameEnd(index); }
		[Obsolete] public static void LoadLevel(string name) { Engine.LoadAtFrameEnd(Engine.SceneIndexOf(name)); }
	}

	public static class SleepTimeout { public const int NeverSleep = -1; public const int SystemSetting = -2; }
	public enum ScreenOrientation { Portrait, LandscapeLeft, LandscapeRight, AutoRotation }

	public static class Screen
	{
		public static int width { get; set; } = 1280;
		public static int height { get; set; } = 720;
		public static float dpi => 320f;
		public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
		public static ScreenOrientation orientation { get; set; } = ScreenOrientation.LandscapeLeft;
		public static bool fullScreen { get; set; } = true;
		/// <summary>
		/// The full argument is ignored, so fullScreen keeps its value; Unity also switches
		/// fullscreen mode.
		/// </summary>
		public static void SetResolution(int w, int h, bool full) { width = w; height = h; }
	}

	public static class SystemInfo
	{
		public static int systemMemorySize => 4096;
		public static int graphicsMemorySize => 1024;
		public static int processorCount => Environment.ProcessorCount;
		public static string deviceModel => "Console host";
		public static string deviceUniqueIdentifier => "host";
		public static string operatingSystem => "Android OS 9 / API-28";
		public static bool supportsImageEffects => true;
		public static bool supportsRenderTextures => true;
	}

	public struct LayerMask
	{
		int mask;
		public int value { get { return mask; } set { mask = value; } }
		public static implicit operator int(LayerMask m) => m.mask;
		public static implicit operator LayerMask(int i) => new LayerMask { mask = i };
		// The built-in layers, then the game's own (the names its scripts ask for).
		static readonly string[] names = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "", "Player", "NPCs", "Props", "Traffic AI", "DMMap", "Ground" };
		public static int NameToLayer(string name) => Array.IndexOf(names, name);
		public static string LayerToName(int layer) => layer >= 0 && layer < names.Length ? names[layer] : "";
		public static int GetMask(params string[] layers) { int m = 0; foreach (string l in layers) { int i = NameToLayer(l); if (i >= 0) m |= 1 << i; } return m; }
	}

	// ---- Android device calls (ASS.GetInternal asks for the files dir, LoadManager for the SDK level) ----
	public class AndroidJavaObject : IDisposable
	{
		protected readonly string className;
		public AndroidJavaObject(string className, params object[] args) { this.className = className; }
		/// <summary>
		/// Fields always read as the default here, and calls run no Java; Make answers only the
		/// files-dir path.
		/// </summary>
		public T Get<T>(string field) => default(T);
		public T GetStatic<T>(string field) => Make<T>(className + "." + field);
		public T Call<T>(string method, params object[] args) => Make<T>(className + "." + method);
		public void Call(string method, params object[] args) { }
		public T CallStatic<T>(string method, params object[] args) => Make<T>(className + "." + method);
		public void CallStatic(string method, params object[] args) { }
		public void Dispose() { }
		static T Make<T>(string what)
		{
			if (typeof(T) == typeof(AndroidJavaObject)) return (T)(object)new AndroidJavaObject(what.EndsWith("getFilesDir") ? "java.io.File" : what);
			// The app's private files dir is a folder under persistentDataPath.
			if (typeof(T) == typeof(string) && what == "java.io.File.getCanonicalPath")
			{
				string dir = Path.Combine(Application.persistentDataPath, "files");
				Directory.CreateDirectory(dir);
				return (T)(object)dir;
			}
			return default(T);
		}
	}
	public class AndroidJavaClass : AndroidJavaObject { public AndroidJavaClass(string className) : base(className) { } }
	public static class AndroidJNI
	{
		public static IntPtr FindClass(string name) => new IntPtr(1);
		public static IntPtr GetStaticFieldID(IntPtr cls, string name, string sig) => new IntPtr(2);
		// Android 9 (API 28).
		public static int GetStaticIntField(IntPtr cls, IntPtr field) => 28;
	}
}

namespace UnityEngine.SceneManagement
{
	public struct Scene
	{
		public int buildIndex;
		public string name;
		public bool IsValid() => true;
		public bool isLoaded => true;
	}
	public enum LoadSceneMode { Single, Additive }
	public static class SceneManager
	{
		internal static string NameOf(int index) => Engine.SceneName(index);
		public static AsyncOperation LoadSceneAsync(int index) => Engine.LoadAsync(index);
		public static AsyncOperation LoadSceneAsync(string name) => Engine.LoadAsync(Engine.SceneIndexOf(name));
		public static void LoadScene(int index) { Engine.LoadAtFrameEnd(index); }
		public static void LoadScene(string name) { Engine.LoadAtFrameEnd(Engine.SceneIndexOf(name)); }
		public static Scene GetActiveScene() => new Scene { buildIndex = Engine.currentScene, name = NameOf(Engine.currentScene) };
		/// <summary>Raised once a loaded scene's objects have had Awake and OnEnable, before their Start.</summary>
		public static event Events.UnityAction<Scene, LoadSceneMode> sceneLoaded;
		internal static void Loaded() => sceneLoaded?.Invoke(GetActiveScene(), LoadSceneMode.Single);
		static SceneManager() { Engine.ResetHooks += () => sceneLoaded = null; }
	}
}
