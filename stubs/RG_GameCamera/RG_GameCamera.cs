// Stand-in for RG_GameCamera (the third-person camera package): CameraManager places its camera each
// frame behind its target, at the distance and height the current mode's current config gives (the scene
// gives them), looking at the target; it heads north until turned: the rotate input's x turns it about
// the target, its y tilts it (within a range), and with Auto Aim Camera on it turns toward the aim target.
// Camera modes (CameraMode, UniversalCameraMode) hold their configs, the config chosen and the aim target;
// EffectManager's effects record that they play; InputManager's CustomInput holds the move and rotate input.
using System;
using System.Collections.Generic;
using UnityEngine;
using RG_GameCamera.Modes;

namespace RG_GameCamera
{
	/// <summary>On the scene's camera; its modes are the CameraMode components on its object.</summary>
	public class CameraManager : MonoBehaviour
	{
		static CameraManager instance;
		static CameraManager() { Engine.ResetHooks += () => instance = null; }
		public static CameraManager Instance => instance != null ? instance : (instance = FindObjectOfType<CameraManager>());

		public Modes.Type CurrentMode = Modes.Type.Universal;
		public Transform CameraTarget;
		/// <summary>Degrees a second the rotate input turns (x) and tilts (y) the camera at full deflection.</summary>
		public Vector2 rotateSpeed = new Vector2(90f, 45f);
		/// <summary>The lowest and highest angle above its target that the camera is tilted to, in degrees.</summary>
		public Vector2 tiltRange = new Vector2(5f, 80f);
		/// <summary>Degrees a second the camera turns toward the aim target.</summary>
		public float aimTurnSpeed = 180f;
		/// <summary>The camera's heading about its target (0: behind it to the south, facing north) and its tilt from the config's angle.</summary>
		public float heading, tilt;

		void Awake() { instance = this; }

		/// <summary>A config the mode does not hold leaves the camera where it is.</summary>
		void LateUpdate()
		{
			CameraMode mode = GetCameraMode();
			if (CameraTarget == null || !mode.configs.TryGetValue(mode.configMode, out Vector2 place)) return;
			Vector2 rotate = Input.InputManager.Instance.preset.rotate;
			heading += rotate.x * rotateSpeed.x * Time.deltaTime;
			if (rotate.x == 0f && mode is UniversalCameraMode universal && universal.autoAimCam && universal.AimAt != null)
			{
				Vector3 to = universal.AimAt.position - CameraTarget.position;
				heading = Mathf.MoveTowardsAngle(heading, Mathf.Atan2(to.x, to.z) * Mathf.Rad2Deg, aimTurnSpeed * Time.deltaTime);
			}
			// Up on the input tilts the camera to look up (it goes lower).
			float angle = Mathf.Atan2(place.y, place.x) * Mathf.Rad2Deg;
			tilt = Mathf.Clamp(tilt - rotate.y * rotateSpeed.y * Time.deltaTime, Mathf.Min(tiltRange.x, angle) - angle, Mathf.Max(tiltRange.y, angle) - angle);
			transform.position = CameraTarget.position + Quaternion.Euler(tilt, heading, 0f) * new Vector3(0f, place.y, -place.x);
			transform.LookAt(CameraTarget);
		}

		public void SetMode(Modes.Type type)
		{
			CurrentMode = type;
			foreach (CameraMode m in GetComponents<CameraMode>()) m.enabled = m.type == type;
		}

		/// <summary>The mode component of the current mode (one is added if the scene has none).</summary>
		public CameraMode GetCameraMode()
		{
			foreach (CameraMode m in GetComponents<CameraMode>()) if (m.type == CurrentMode) return m;
			CameraMode added = gameObject.AddComponent<CameraMode>();
			added.type = CurrentMode;
			added.Target = CameraTarget;
			return added;
		}

		public void SetCameraTarget(Transform target)
		{
			CameraTarget = target;
			foreach (CameraMode m in GetComponents<CameraMode>()) m.Target = target;
		}
	}
}

namespace RG_GameCamera.Modes
{
	public enum Type { Universal, Dead }

	public class CameraMode : MonoBehaviour
	{
		public Type type;
		public Transform Target;
		/// <summary>The config last chosen, e.g. "Default", "DistantCar".</summary>
		public string configMode = "Default";
		/// <summary>The camera's place in each config, by name: x its distance behind the target, y its height above it.</summary>
		public Dictionary<string, Vector2> configs = new Dictionary<string, Vector2>();

		public void SetCameraConfigMode(string modeName) { configMode = modeName; }
	}

	public class UniversalCameraMode : CameraMode
	{
		public Transform AimAt;
		public bool autoAimCam;
		public UniversalCameraMode() { type = Type.Universal; }
	}
}

namespace RG_GameCamera.Effects
{
	public enum Type { SprintShake, Explosion }

	/// <summary>Plays for its duration of game time.</summary>
	public class Effect
	{
		public readonly Type type;
		public float duration = 0.5f;
		public int playCount;
		float endTime = float.MinValue;
		public Effect(Type type) { this.type = type; }
		public bool Playing => Time.time < endTime;
		public void Play() { playCount++; endTime = Time.time + duration; }
	}

	public class EffectManager
	{
		static EffectManager instance;
		static EffectManager() { Engine.ResetHooks += () => instance = null; }
		public static EffectManager Instance => instance ?? (instance = new EffectManager());

		public readonly List<Effect> effects = new List<Effect>();

		public Effect Create(Type type)
		{
			Effect e = new Effect(type);
			effects.Add(e);
			return e;
		}
	}
}

namespace RG_GameCamera.Input
{
	public class InputPreset : UnityEngine.Object { }

	/// <summary>Holds the last move and rotate input (the camera turns by the rotate input).</summary>
	public class CustomInput : InputPreset
	{
		public Vector2 move, rotate;
		public void OnMove(Vector2 axis) { move = axis; }
		public void OnRotate(Vector2 axis) { rotate = axis; }
	}

	public class InputManager
	{
		static InputManager instance;
		static InputManager() { Engine.ResetHooks += () => instance = null; }
		public static InputManager Instance => instance ?? (instance = new InputManager());

		public readonly CustomInput preset = new CustomInput();
		public InputPreset GetInputPresetCurrent() => preset;
	}
}
