using UnityEngine;

/// <summary>
/// Common interface between AwesomeTrafficAI and the vehicle controllers. The base does nothing
/// with the inputs; each subclass moves its vehicle its own way.
/// </summary>
public class VehicleControllerBase : MonoBehaviour
{
	public AwesomeTrafficAI ai;
	public Rigidbody m_rigidbody;
	public bool m_frontLightsEnabled = false;
	public float m_blinkerSpeed = 0.5f;

	/// <summary>
	/// Fills ai and m_rigidbody from this object when the scene left them empty. AwesomeController
	/// hides this Awake, so its prefab must set both.
	/// </summary>
	public virtual void Awake()
	{
		if (ai == null)
		{
			ai = GetComponent<AwesomeTrafficAI>();
		}
		if (m_rigidbody == null)
		{
			m_rigidbody = GetComponent<Rigidbody>();
		}
	}

	public virtual void UpdateController(Vector3 target, float m_velocity)
	{
	}

	public virtual void UpdateLegacy(Vector3 dir, Vector3 speed, float m_velocity)
	{
	}

	public virtual void UpdateDirect(float steering, float accel, float brakes)
	{
	}

	public virtual void Stop()
	{
	}

	public virtual void UseGravity(bool useGravity)
	{
	}

	public virtual void PlaySoundHorn()
	{
	}

	/// <summary>
	/// Only recorded input changes the stored state, so a temporary switch keeps the lights'
	/// setting.
	/// </summary>
	public virtual void FrontLights(bool a_enabled, bool a_recordInput = true)
	{
		if (a_recordInput)
		{
			m_frontLightsEnabled = a_enabled;
		}
	}

	public virtual void LeftBlinker(bool isOn)
	{
	}

	public virtual void RightBlinker(bool isOn)
	{
	}
}
