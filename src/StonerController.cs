using UnityEngine;
using dalreno;

/// <summary>
/// The player's controls: walks the character from InputR's stick, attacks while the attack
/// button is held, and gets in and out of cars and drives them.
/// </summary>
public class StonerController : MonoBehaviour
{
	[HideInInspector]
	public NPCPlayer PlayerNPC;
	[HideInInspector]
	public ThirdPersonController m_Character;
	[HideInInspector]
	public InputR input;
	/// <summary>
	/// The car being driven, or the last one driven after getting out (the gas station fills it).
	/// </summary>
	[HideInInspector]
	public AwesomeController carController;
	public Transform player;

	public float seatHeight = 0.5f;
	public float exitDistance = 2.5f;

	private bool controllerEnabled = true;
	private Transform m_Cam;

	void Awake()
	{
		PlayerNPC = GetComponent<NPCPlayer>();
		m_Character = GetComponent<ThirdPersonController>();
		input = Singleton<InputR>.Instance;
		if (player == null)
		{
			player = transform;
		}
	}

	void Update()
	{
		if (input.mode == InputR.Mode.Driving)
		{
			Drive();
			return;
		}

		Vector3 move = Vector3.zero;
		if (controllerEnabled)
		{
			if (m_Cam == null && Camera.main != null)
			{
				m_Cam = Camera.main.transform;
			}
			// The stick is read relative to the camera's heading: up walks away from the camera.
			Vector3 forward = m_Cam != null ? Vector3.Scale(m_Cam.forward, new Vector3(1, 0, 1)).normalized : Vector3.forward;
			Vector3 right = m_Cam != null ? Vector3.Scale(m_Cam.right, new Vector3(1, 0, 1)).normalized : Vector3.right;
			move = input.v * forward + input.h * right;
		}
		m_Character.Move(move);
	}

	void OnDisable()
	{
		// A disabled controller leaves the player standing and a driven car braking.
		if (m_Character != null)
		{
			m_Character.Move(Vector3.zero);
		}
		if (input != null && input.mode == InputR.Mode.Driving && carController != null)
		{
			carController.UpdateDirect(0, 0, 1);
		}
	}

	/// <summary>
	/// Steers with the stick or the steer buttons; the brake pedal stops a car rolling forward and
	/// reverses a stopped one.
	/// </summary>
	void Drive()
	{
		if (carController == null || !carController.gameObject.activeInHierarchy)
		{
			ExitCar();
			return;
		}

		transform.position = carController.transform.position + Vector3.up * seatHeight;
		transform.rotation = carController.transform.rotation;

		float steer = 0, accel = 0, brake = 1;
		if (controllerEnabled)
		{
			steer = input.h;
			accel = input.accel;
			brake = 0;
			if (input.brake > 0)
			{
				if (carController.transform.InverseTransformDirection(carController.m_rigidbody.velocity).z > 1f)
				{
					brake = 1;
					accel = 0;
				}
				else
				{
					accel = -input.brake;
				}
			}
		}
		carController.UpdateDirect(steer, accel, brake);
	}

	/// <summary>
	/// Turns the player's control off while knocked down or in a cut scene, and back on.
	/// </summary>
	public void EnableController(bool enable)
	{
		controllerEnabled = enable;
		if (!enable)
		{
			AttackEnd();
		}
	}

	/// <summary>
	/// The attack button's down event.
	/// </summary>
	public void AttackStart()
	{
		if (enabled && controllerEnabled && input.mode == InputR.Mode.Walking && !PlayerNPC.IsDead)
		{
			PlayerNPC.combat.attack = true;
		}
	}

	/// <summary>
	/// The attack button's up event; also ends an attack when the player dies.
	/// </summary>
	public void AttackEnd()
	{
		if (PlayerNPC != null && PlayerNPC.combat != null)
		{
			PlayerNPC.combat.attack = false;
		}
	}

	/// <summary>
	/// Seats the player in the car: the character stops and rides along hidden from physics, the
	/// HUD and camera switch to driving, and the car takes the player as its driver.
	/// </summary>
	public void EnterCar(AwesomeController car)
	{
		if (car == null || !controllerEnabled || input.mode == InputR.Mode.Driving || PlayerNPC.IsDead)
		{
			return;
		}

		AttackEnd();
		m_Character.Move(Vector3.zero);
		m_Character.enabled = false;
		PlayerNPC.rigid.velocity = Vector3.zero;
		PlayerNPC.rigid.isKinematic = true;
		SetSolid(false);

		carController = car;
		car.SetDriver(PlayerNPC);
		input.mode = InputR.Mode.Driving;

		Singleton<UI>.Instance.hudUI.ShowCarControls();
		Singleton<GameCamera>.Instance.SetTarget(car.transform);
		Singleton<GameCamera>.Instance.SetCarMode();

		if (car.car != null)
		{
			// Now that the car is player controlled, these refresh the gas meter and damage warning.
			car.car.Gas = car.car.Gas;
			car.car.Damage = car.car.Damage;
		}
	}

	/// <summary>
	/// Puts the player beside the car, on the driver's side unless it is blocked, and back on
	/// foot. Does nothing when not driving.
	/// </summary>
	public void ExitCar()
	{
		if (input.mode != InputR.Mode.Driving)
		{
			return;
		}

		input.Reset();
		AwesomeController car = carController;
		if (car != null)
		{
			car.SetDriver(null);
			car.Stop();
			Vector3 forward = Vector3.Scale(car.transform.forward, new Vector3(1, 0, 1));
			transform.position = ExitPosition(car.transform);
			if (forward.sqrMagnitude > 0.0001f)
			{
				transform.rotation = Quaternion.LookRotation(forward);
			}
		}

		PlayerNPC.rigid.isKinematic = false;
		SetSolid(true);
		m_Character.enabled = true;

		Singleton<UI>.Instance.hudUI.HideCarControls();
		Singleton<GameCamera>.Instance.SetTarget(transform);
		Singleton<GameCamera>.Instance.SetPlayerMode();
	}

	Vector3 ExitPosition(Transform car)
	{
		LayerMask blocking = Singleton<CarManager>.Instance.exitCarLayers;
		Vector3 left = car.position - car.right * exitDistance;
		if (!Physics.CheckSphere(left + Vector3.up, 0.5f, blocking))
		{
			return left;
		}
		Vector3 right = car.position + car.right * exitDistance;
		if (!Physics.CheckSphere(right + Vector3.up, 0.5f, blocking))
		{
			return right;
		}
		// Both sides blocked: out through the roof.
		return car.position + Vector3.up * 2f;
	}

	/// <summary>
	/// The player's solid colliders are off while seated, so the car does not run its own driver
	/// over; trigger colliders stay on.
	/// </summary>
	void SetSolid(bool solid)
	{
		foreach (Collider c in GetComponents<Collider>())
		{
			if (!c.isTrigger)
			{
				c.enabled = solid;
			}
		}
	}
}
