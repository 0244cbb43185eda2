/*
 * Drives a wheeled rigidbody from steering, brake and throttle inputs. OnAIUpdate writes steer
 * angle, brake torque and motor torque onto the WheelColliders. Update derives engine RPM from the
 * rear wheels' average rpm and picks a gear, and FixedUpdate raises or lowers the parent
 * Rigidbody's drag to limit acceleration and speed. The physics body lives on the parent
 * transform, so Awake, Start and OnEnable do nothing without a parent, and the later methods rely
 * on the references they fill. Destroyed toggles the flag that stops Update, FixedUpdate and
 * OnAIUpdate from acting.
 */
using UnityEngine;

public class AwesomeCarPhysics : MonoBehaviour {
	public WheelCollider[] FrontWheels = new WheelCollider[0];
	public WheelCollider[] BackWheels = new WheelCollider[0];
	public WheelCollider[] aditionalBrakeWheels = new WheelCollider[0];
	public ParticleSystem[] crashedSmokes;
	public Transform CoM;
	public int CurrentGear = 0;
	/// <summary>
	/// Index 0 is the lowest gear with the largest ratio; ShiftGears searches this array in order
	/// and assumes the ratios fall along it, as the defaults do.
	/// </summary>
	public float[] GearRatio = new float[] { 3.50f, 2.50f, 2.00f, 1.50f, 1.00f};
	public float EngineTorque = 600.00f;
	public float MaxEngineRPM = 3000.00f;
	public float MinEngineRPM = 1000.00f;
	public float maxAcceleration = 5;
	public float brakeTorque = 400;
	public float maxSpeed = 50;
	public bool setAudioDefaults = true;
	public bool UpdateVisualWheels { get; set; }
	private Vector3 velo = Vector3.zero;
	private Vector3 engineForce = Vector3.zero;
	private Vector3 impulse = Vector3.zero;
	/// <summary>
	/// Used only by Destroyed(true); a center 1.5 units up makes the body tip over easily.
	/// </summary>
	private Vector3 centerOfMass = Vector3.up * 1.5f;

	private float EngineRPM = 0.0f;
	[HideInInspector] public bool crashed;
	/// <summary>
	/// Brake level kept in 0..1: it jumps to 1 on any call with brake torque and otherwise decays
	/// by 0.05 per OnAIUpdate call.
	/// </summary>
	private float brake;
	private float RPM = 0.0f;
	[HideInInspector] public Rigidbody body;
	private Rigidbody[] bodies;
	private float steering = 0.0f;
	private Transform myTransform;
	private float lastSpeed;
	private float speed;
	private float myAccel;
	private bool blinking;
	private Transform[] frontWheels;
	private Transform[] rearWheels;
	private float mySpeed;
	private Vector3 tempVec;
	private Vector3 flatVelo;
	private Vector3 flatDir;
	private float slideSpeed;
	private float actualGrip;
	private Vector3 dir;
	private Vector3 localspeed;
	public float health = 1;
	[HideInInspector] public AudioSource audioSource;
	[HideInInspector] public bool playerControlled;

	private TSSimpleCar_Wheel[] allWheels;
	private TSAntiRollBar[] rollbars;
	/// <summary>
	/// Turning player control off silences tire sound and smoke on every wheel; allWheels is set
	/// only in Awake, so this needs Awake to have run with a parent.
	/// </summary>
	public bool PlayerControlled { get { return playerControlled; } set {
			playerControlled = value;
			if (value == false) {
				for (int i = 0; i < allWheels.Length; i++) {
					allWheels[i].PlayTireSound(false);
					allWheels[i].EmitTireSmoke(false);
				}
			}
		} }
	public bool useAntiRollBar = false;
	public bool destroyed = false;


	private void Awake () {
		if (transform.parent == null) {
			return;
		}
		
		myTransform = transform;

		// The Rigidbody comes from the parent, while the bodies, wheels, roll bars and audio come
		// from this object and its children.
		body = transform.parent.GetComponent<Rigidbody>();
		bodies = GetComponentsInChildren<Rigidbody>();
		allWheels = GetComponentsInChildren<TSSimpleCar_Wheel>();
		rollbars = GetComponents<TSAntiRollBar>();
		audioSource = GetComponent<AudioSource>();
		if (setAudioDefaults && audioSource) {
			audioSource.rolloffMode = AudioRolloffMode.Linear;
			audioSource.maxDistance = 50.0f;
			audioSource.volume = 0.1f;
		}

		// EnableWheels checks the same flag, so roll bars disabled here are never switched back
		// on.
		if (!useAntiRollBar) {
			foreach (TSAntiRollBar rb in rollbars) {
				rb.enabled = false;
			}
		}
	}

	public void EnableWheels(bool enable) {
		foreach (TSSimpleCar_Wheel tcw in allWheels) {
			tcw.enabled = enable;
			tcw.CorrespondingCollider.enabled = enable;
		}
		if (useAntiRollBar) {
			foreach (TSAntiRollBar rb in rollbars) {
				rb.enabled = enable;
			}
		}
	}

	private void Start () {
		if(transform.parent == null) {
			return;
		}

		// Caches each wheel's visual transform from under its collider and disables the collider;
		// OnFullPhysics re-enables both and resets the visual rotation.
		frontWheels = new Transform[FrontWheels.Length];
		rearWheels = new Transform[BackWheels.Length];
		for( int i = 0; i < FrontWheels.Length; i++ ) {
			frontWheels[i] = FrontWheels[i].GetComponentInChildren<TSSimpleCar_Wheel>().transform;
			FrontWheels[i].enabled = false;
		}

		for( int i = 0; i < BackWheels.Length; i++ )
		{
			rearWheels[i] = BackWheels[i].GetComponentInChildren<TSSimpleCar_Wheel>().transform;
			BackWheels[i].enabled = false;
		}

		OnFullPhysics();

		UpdateVisualWheels = true;
	}

	void OnSpawned () {
		if (audioSource) {
			audioSource.Play();
		}
	}

	private void OnEnable() {
		if (transform.parent == null) {
			return;
		}
		
		// The CoM local position is scaled per axis by this transform's local scale, e.g. CoM (0,
		// 0.5, 0) with scale (2, 2, 2) gives (0, 1, 0); it is applied to the first entry of bodies
		// and to the parent body.
		if (CoM != null) {
			for (int i = 0; i < bodies.Length; i++) {
				if (i == 0) {
					bodies[i].centerOfMass = new Vector3(CoM.localPosition.x * transform.localScale.x, CoM.localPosition.y * transform.localScale.y, CoM.localPosition.z * transform.localScale.z);
				}
			}
			body.centerOfMass = new Vector3(CoM.localPosition.x * transform.localScale.x, CoM.localPosition.y * transform.localScale.y, CoM.localPosition.z * transform.localScale.z);
		}
	}
	private void Update () {
		if (!destroyed) {
			RPM = 0;
			// Engine RPM is the average rear-wheel rpm times the current ratio, e.g. wheels at 400
			// and 600 rpm in gear 0 give 500 × 3.5 = 1750.
			for (int i = 0; i < BackWheels.Length; i++) {
				RPM += BackWheels[i].rpm;
			}
			
			RPM /= BackWheels.Length;
			
			EngineRPM = RPM * GearRatio[CurrentGear];
			
			ShiftGears();
			if (audioSource) {
				// Pitch is 0.75 plus engine RPM over the maximum, capped at 2; e.g. 1750 / 3000 +
				// 0.75 ≈ 1.33.
				audioSource.pitch = Mathf.Abs(EngineRPM / MaxEngineRPM) + 0.75f;
				if (audioSource.pitch > 2f) {
					audioSource.pitch = 2f;
				} 
			}
		} 
	}

	private void FixedUpdate () {
		if (!destroyed) {
			UpdateCarSpeed(out speed);
			
			mySpeed = body.velocity.magnitude;
			// Acceleration compares with the speed from the previous fixed step; above
			// maxAcceleration drag climbs by 0.1 per step, otherwise it eases back by 0.1 while
			// above 0.1.
			myAccel = (speed - lastSpeed) / Time.deltaTime;
			if (myAccel > maxAcceleration) {
				body.drag += 0.1f;
			} else {
				if (body.drag > 0.1f) {
					body.drag -= 0.1f;
				}
			}
			
			// Drag never falls below speed / 125, e.g. 25 m/s keeps it at least 0.2, so faster
			// cars are damped harder.
			if (body.drag < (speed / 125f)) {
				body.drag = speed / 125f;
			}
			lastSpeed = speed;
		}
	}

	public void UpdateCarSpeed(out float carSpeed) {
		localspeed = myTransform.InverseTransformDirection(body.velocity);

		speed = carSpeed = localspeed.magnitude;

	}
	public void OnAIUpdate(float steering, float brake, float throttle) {
		if (destroyed)
			return;

		this.steering = steering;

		// Steering maps to at most 55 degrees either way, and the front wheels ease toward it at
		// 10 × deltaTime per call instead of snapping.
		float wheelAngle = 55 * Mathf.Clamp(steering, -1, 1);
		float torque = brakeTorque * brake;
		float throttleTorque = EngineTorque * throttle * health;

		// A crashed car ignores its inputs: straight wheels, full brake torque and no drive.
		if (crashed) {
			// we're wrecked!
			wheelAngle = 0;
			torque = brakeTorque * 1;
			throttleTorque = 0;
			throttle = 0;
			steering = 0;
		}

		for (int i = 0; i < FrontWheels.Length; i++) {
			FrontWheels[i].steerAngle = Mathf.LerpAngle(FrontWheels[i].steerAngle, wheelAngle, Time.deltaTime * 10f);
			FrontWheels[i].brakeTorque = torque;
		}
		for (int i = 0; i < BackWheels.Length; i++) {
			// Below maxSpeed throttle torque is divided by half the rear-wheel count, e.g. 600
			// with two wheels gives 600 each; at or above it each rear wheel gets a reverse torque
			// of EngineTorque / 5.
			if (mySpeed < maxSpeed)
				BackWheels[i].motorTorque = throttleTorque / (BackWheels.Length / 2f);
			else
				BackWheels[i].motorTorque = -EngineTorque / 5;
			BackWheels[i].brakeTorque = torque;
		}
		for (int i = 0; i < aditionalBrakeWheels.Length; i++) {
			aditionalBrakeWheels[i].brakeTorque = torque;
		}
		if (torque != 0)
			this.brake += 1;
		else
			this.brake -= 0.05f;

		this.brake = Mathf.Clamp01(this.brake);
	}

	private void OnFullPhysics() {

	#region activateWheels
		for (int i = 0; i < BackWheels.Length; i++) {
			BackWheels[i].enabled = true;
			rearWheels[i].localRotation = Quaternion.identity;
		}

		for( int i = 0; i < FrontWheels.Length; i++ ) {
			FrontWheels[i].enabled = true;
			frontWheels[i].localRotation = Quaternion.identity;
		}
	#endregion
		for (int i = 0; i < allWheels.Length; i++) {
			allWheels[i].enabled = true;
			if (allWheels[i].SimpleCollider != null) {
				allWheels[i].SimpleCollider.enabled = false;
			}
		}
		if (CoM != null) {
			for (int i = 0; i < bodies.Length; i++) {
				if (i == 0) {
					bodies[i].centerOfMass = new Vector3(CoM.localPosition.x * transform.localScale.x, CoM.localPosition.y * transform.localScale.y, CoM.localPosition.z * transform.localScale.z);
				}
			}
			body.centerOfMass = new Vector3(CoM.localPosition.x * transform.localScale.x, CoM.localPosition.y * transform.localScale.y, CoM.localPosition.z * transform.localScale.z);
		}


	}

	# region shiftStuff
		/// <summary>
		/// At or above the maximum RPM it picks the first gear from index 0 that brings RPM below
		/// the maximum; at or below the minimum, the highest-index gear that keeps it above. If
		/// none qualifies the gear stays. E.g. 900 rpm in gear 0 gives 3150, and gear 1 gives 2250,
		/// so gear 1 is chosen.
		/// </summary>
		private void ShiftGears() {
			int AppropriateGear = CurrentGear;
			if (EngineRPM >= MaxEngineRPM) {
				for (int i = 0; i < GearRatio.Length; i++) {
					if (RPM * GearRatio[i] < MaxEngineRPM) {
						AppropriateGear = i;
						break;
					}
				}
				CurrentGear = AppropriateGear;
			}
			
			if (EngineRPM <= MinEngineRPM) {
				AppropriateGear = CurrentGear;
				for (int j = GearRatio.Length - 1; j >= 0; j--) {
					if (RPM * GearRatio[j] > MinEngineRPM) {
						AppropriateGear = j;
						break;
					}
				}
				
				CurrentGear = AppropriateGear;
			}
		}
	#endregion

	public void Destroyed(bool isDestroyed) {
		if (isDestroyed) {
			body.centerOfMass = centerOfMass;	// rolly
		} else {
			body.centerOfMass = new Vector3(CoM.localPosition.x * transform.localScale.x, CoM.localPosition.y * transform.localScale.y, CoM.localPosition.z * transform.localScale.z);
			OnAIUpdate(0,0,0); // this will allow physics stuff to get normalized
		}
		// Set after the zero-input call, because OnAIUpdate returns early while destroyed is true.
		destroyed = isDestroyed;
	}
}
