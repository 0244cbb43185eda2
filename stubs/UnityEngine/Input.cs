// Stand-in for UnityEngine.Input: keys, axes, touches and the mouse, fed by the host's commands
// (a pressed key lasts one frame; axes and touches stay until changed).
using System.Collections.Generic;

namespace UnityEngine
{
	public enum KeyCode
	{
		None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
		Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
		A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
		UpArrow = 273, DownArrow, RightArrow, LeftArrow, LeftShift = 304, LeftControl = 306, Mouse0 = 323, Mouse1
	}
	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }
	public struct Touch
	{
		public int fingerId;
		public Vector2 position;
		public Vector2 deltaPosition;
		public TouchPhase phase;
		public int tapCount;
	}

	public static class Input
	{
		static readonly HashSet<KeyCode> held = new HashSet<KeyCode>(), down = new HashSet<KeyCode>(), up = new HashSet<KeyCode>(), pressed = new HashSet<KeyCode>();
		static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
		static readonly List<Touch> touches = new List<Touch>();

		// ---- fed by the host ----
		/// <summary>A key pressed for the next frame only.</summary>
		public static void Press(KeyCode key) { held.Add(key); down.Add(key); pressed.Add(key); }
		public static void Hold(KeyCode key, bool on) { if (on) { if (held.Add(key)) down.Add(key); } else if (held.Remove(key)) up.Add(key); }
		public static void SetAxis(string name, float value) { axes[name] = value; }
		public static void SetTouches(params Touch[] t) { touches.Clear(); touches.AddRange(t); }
		public static void SetMouse(Vector3 position) { mousePosition = position; }
		internal static void EndFrame()
		{
			up.Clear();
			foreach (KeyCode k in pressed) { held.Remove(k); up.Add(k); }
			pressed.Clear(); down.Clear();
		}
		public static void Reset() { held.Clear(); down.Clear(); up.Clear(); pressed.Clear(); axes.Clear(); touches.Clear(); }

		// ---- read by the game ----
		public static bool GetKey(KeyCode key) => held.Contains(key);
		public static bool GetKeyDown(KeyCode key) => down.Contains(key);
		public static bool GetKeyUp(KeyCode key) => up.Contains(key);
		/// <summary>
		/// Unlike Unity, which throws an ArgumentException for an unknown key name, this stub
		/// answers false, and it matches names only against the enum identifiers, ignoring case.
		/// </summary>
		public static bool GetKey(string key) => System.Enum.TryParse(key, true, out KeyCode k) && GetKey(k);
		public static bool GetKeyDown(string key) => System.Enum.TryParse(key, true, out KeyCode k) && GetKeyDown(k);
		public static float GetAxis(string name) => axes.TryGetValue(name, out float v) ? v : 0f;
		public static float GetAxisRaw(string name) => GetAxis(name);
		public static bool GetButton(string name) => GetAxis(name) != 0f;
		/// <summary>
		/// True on every frame the axis is nonzero in this stub, unlike Unity, which is true only
		/// on the frame the button goes down.
		/// </summary>
		public static bool GetButtonDown(string name) => GetAxis(name) != 0f;
		public static bool GetMouseButton(int b) => GetKey(KeyCode.Mouse0 + b);
		public static bool GetMouseButtonDown(int b) => GetKeyDown(KeyCode.Mouse0 + b);
		public static bool GetMouseButtonUp(int b) => GetKeyUp(KeyCode.Mouse0 + b);
		public static Vector3 mousePosition { get; private set; }
		public static int touchCount => touches.Count;
		public static Touch GetTouch(int i) => touches[i];
		public static Touch[] touchesArray => touches.ToArray();
		public static bool anyKey => held.Count > 0;
		public static bool anyKeyDown => down.Count > 0;
		public static bool multiTouchEnabled { get; set; } = true;
	}
}
