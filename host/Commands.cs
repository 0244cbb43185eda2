// The host's commands, one a line: click NAME, slide NAME VALUE, stick H V, pad H V, hold/release NAME,
// key KEY, drag DX DY, pinch D, wait SECONDS, look, pause, resume, clock HOURS, quit. Each turns into
// what a player's touch would do (a UI Button, the game's on-screen touch controls: the stick, the aim
// touch pad and the ETC buttons, or fingers on the screen), then frames run.
using System;
using System.Globalization;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace GameHost
{
	public static class Commands
	{
		public const string QuitText = "bye\n";

		public static string Execute(string line)
		{
			string[] words = line.Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
			if (words.Length == 0) return "";
			string rest = line.Trim().Substring(words[0].Length).Trim();
			switch (words[0].ToLowerInvariant())
			{
				case "click": return Click(rest);
				case "slide": return Slide(words);
				case "stick": return Stick(words);
				case "pad": return Pad(words);
				case "hold": return Hold(rest, true);
				case "release": return Hold(rest, false);
				case "key": return Key(rest);
				case "drag": return Drag(Number(words, 1), Number(words, 2));
				case "pinch": return Pinch(Number(words, 1));
				case "wait": Engine.Run(Number(words, 1)); return "";
				case "look": return Look();
				// The app goes to the background and comes back; the device clock moves on (real time).
				case "pause": case "resume": Engine.SendToAll("OnApplicationPause", words[0] == "pause"); Engine.Tick(); return "";
				case "clock": UnbiasedTime.Offset += TimeSpan.FromHours(Number(words, 1)); Engine.Tick(); return "";
				case "quit": return QuitText;
				default: return "unknown command: " + words[0] + "\n";
			}
		}

		static float Number(string[] words, int i) => words.Length > i ? float.Parse(words[i], CultureInfo.InvariantCulture) : 0f;

		static GameObject Named(string name) => GameObject.Find(name);

		public static string Click(string name)
		{
			foreach (Button b in Object.FindObjectsOfType<Button>())
			{
				if (b.name != name || !b.interactable) continue;
				b.Press();
				Engine.Tick();
				return "";
			}
			// Else a button showing NAME: its picture (a HUD drug row's icon) or its label (a market item's title).
			foreach (Button b in Object.FindObjectsOfType<Button>())
			{
				if (Shows(b) != name && !b.GetComponentsInChildren<Text>().Any(t => t.text == name) || !b.interactable) continue;
				b.Press();
				Engine.Tick();
				return "";
			}
			// Else an on-screen touch control (ETC) of that name, e.g. Attack: a tap.
			foreach (ETCButton e in Object.FindObjectsOfType<ETCButton>())
			{
				if (e.name != name || !e.Press()) continue;
				Engine.Tick();
				return "";
			}
			return "no active button " + name + "\n";
		}

		/// <summary>Holds an on-screen touch button (e.g. Accel) down until released.</summary>
		static string Hold(string name, bool down)
		{
			foreach (ETCButton e in Object.FindObjectsOfType<ETCButton>())
				if (e.name == name && e.Hold(down)) return "";
			return "no active button " + name + "\n";
		}

		static string Slide(string[] words)
		{
			if (words.Length < 3) return "usage: slide NAME VALUE\n";
			Slider s = Object.FindObjectsOfType<Slider>().FirstOrDefault(x => x.name == words[1]);
			if (s == null) return "no active slider " + words[1] + "\n";
			s.value = Number(words, 2);
			Engine.Tick();
			return "";
		}

		/// <summary>Holds the game's touch joystick (it drives InputR), and the Input axes too.</summary>
		static string Stick(string[] words)
		{
			float h = Number(words, 1), v = Number(words, 2);
			Input.SetAxis("Horizontal", h);
			Input.SetAxis("Vertical", v);
			HudUI hud = GameScene.Hud;
			if (hud != null && hud.joystick != null && !hud.joystick.SetAxis(h, v)) return "the stick is hidden\n";
			return "";
		}

		/// <summary>Holds the game's aim touch pad (it turns the camera through InputR) off centre; (0, 0) lets go.</summary>
		static string Pad(string[] words)
		{
			HudUI hud = GameScene.Hud;
			if (hud == null || hud.touchpad == null || !hud.touchpad.SetAxis(Number(words, 1), Number(words, 2))) return "the touch pad is hidden\n";
			return "";
		}

		static string Key(string name)
		{
			if (!Enum.TryParse(name, true, out KeyCode key)) return "unknown key " + name + "\n";
			Input.Press(key);
			Engine.Tick();
			return "";
		}

		/// <summary>One finger on the screen's middle, moved by (dx, dy) pixels in a frame, then lifted.</summary>
		static string Drag(float dx, float dy)
		{
			Vector2 at = new Vector2(Screen.width / 2f, Screen.height / 2f), d = new Vector2(dx, dy);
			Input.SetTouches(new Touch { position = at, phase = TouchPhase.Began });
			Engine.Tick();
			Input.SetTouches(new Touch { position = at + d, deltaPosition = d, phase = TouchPhase.Moved });
			Engine.Tick();
			Input.SetTouches(new Touch { position = at + d, phase = TouchPhase.Ended });
			Engine.Tick();
			Input.SetTouches();
			return "";
		}

		/// <summary>Two fingers 200 pixels apart spread by d pixels in a frame (negative: pinched together), then lifted.</summary>
		static string Pinch(float d)
		{
			Vector2 at = new Vector2(Screen.width / 2f, Screen.height / 2f), half = new Vector2(d / 2f, 0f), gap = new Vector2(100f, 0f);
			Input.SetTouches(new Touch { position = at - gap - half, deltaPosition = -half, phase = TouchPhase.Moved },
				new Touch { fingerId = 1, position = at + gap + half, deltaPosition = half, phase = TouchPhase.Moved });
			Engine.Tick();
			Input.SetTouches();
			return "";
		}

		/// <summary>The screen: the active Texts (not under a switched-off Canvas, nor a CanvasGroup faded out), the shining lights, the wanted bars,
		/// the names of the active Buttons, the image effects on and the camera's mode.</summary>
		public static string Look()
		{
			StringBuilder sb = new StringBuilder();
			foreach (Text t in Object.FindObjectsOfType<Text>())
				if (t.enabled && !string.IsNullOrEmpty(t.text) && (t.GetComponentInParent<Canvas>()?.enabled ?? true) && !t.GetComponentsInParent<CanvasGroup>().Any(g => g.enabled && g.alpha <= 0f)) sb.Append("text ").Append(t.name).Append(": ").Append(t.text.Replace("\n", " / ")).Append('\n');
			// The lights that shine (street and car lights at night).
			string[] lights = Object.FindObjectsOfType<Light>().Select(l => l.name).ToArray();
			if (lights.Length > 0) sb.Append("lights: ").Append(string.Join(", ", lights)).Append('\n');
			// The wanted bars that show some level (gang and bars lit).
			string[] wanted = Object.FindObjectsOfType<WantedBar>().Select(w => w.gang + " " + w.bars.Count(i => i.gameObject.activeSelf)).Where(w => !w.EndsWith(" 0")).ToArray();
			if (wanted.Length > 0) sb.Append("wanted: ").Append(string.Join(", ", wanted)).Append('\n');
			string[] buttons = Object.FindObjectsOfType<Button>().Where(b => b.interactable).Select(b => Shows(b) == null ? b.name : b.name + "[" + Shows(b) + "]").ToArray();
			sb.Append("buttons: ").Append(buttons.Length == 0 ? "(none)" : string.Join(", ", buttons)).Append('\n');
			// The camera's image effects that are on (stand-ins: nothing is drawn).
			string[] fx = Camera.main == null ? new string[0] : Camera.main.GetComponents<MonoBehaviour>()
				.Where(m => m.enabled && (m is Colorful.BaseEffect || m.GetType().Name.StartsWith("CameraFilterPack"))).Select(m => m.GetType().Name).ToArray();
			if (fx.Length > 0) sb.Append("screen effects: ").Append(string.Join(", ", fx)).Append('\n');
			// The camera rig's mode and config, where it put the camera and which way it faces (its compass heading
			// and how far it looks down), while it places it (a camera path does in the intro).
			RG_GameCamera.CameraManager rig = RG_GameCamera.CameraManager.Instance;
			if (rig != null && rig.enabled)
			{
				Vector3 f = rig.transform.forward;
				int heading = Mathf.RoundToInt(Mathf.Repeat(Mathf.Atan2(f.x, f.z) * Mathf.Rad2Deg, 360f)) % 360;
				sb.Append("camera: ").Append(rig.CurrentMode).Append(' ').Append(rig.GetCameraMode().configMode).Append(" at ").Append(rig.transform.position.ToString())
					.Append(" facing ").Append(Compass[(heading + 22) / 45 % 8]).Append(' ').Append(heading).Append("°, ").Append(Mathf.RoundToInt(-Mathf.Asin(f.y) * Mathf.Rad2Deg)).Append("° down\n");
			}
			return sb.ToString();
		}

		static readonly string[] Compass = { "N", "NE", "E", "SE", "S", "SW", "W", "NW" };

		/// <summary>The name of the picture on a button, if it has one.</summary>
		static string Shows(Button b) => b.targetGraphic is Image i && i.sprite != null ? i.sprite.name : null;
	}
}
