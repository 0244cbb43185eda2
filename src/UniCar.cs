/*
 * Drives a four-wheeled car through Unity WheelColliders, taking its Rigidbody, AwesomeController
 * and engine AudioSource from the parent object. Start copies the suspension and friction settings
 * onto the four colliders. OnAIUpdate, or the private Control methods, write throttle, steering
 * and brake into fields. FixedUpdate turns those fields into steer angle, brake torque, downforce
 * and motor torque. Update reads the speed and moves the engine pitch toward a target that depends
 * on throttle and on a speed band.
 */
using UnityEngine;

public class UniCar : MonoBehaviour {
	[Header("Current Vehicle Wheel Colliders")]
	public DriveType driveType;
	public WheelCollider frontLeftWheel;
	public WheelCollider frontRightWheel;
	public WheelCollider rearLeftWheel;
	public WheelCollider rearRightWheel;

	[Header("Car Performance Settings")]
	[Tooltip("Power of the Vehicle Engine")]
	[Space(10)]
	public float engineTorque = 600.0f;
	public float brakingPower = 300.0f;
	[Tooltip("Input sensitivity for the sharpness of the steering")]
	public float steeringSensitivity = 20.0f;
	[Tooltip("Increase for longer suspension, vehicle will ride higher")]
	public float frontSuspHeight = 0.3f;
	public float rearSuspHeight = 0.3f;
	[Tooltip("Raise this value to tighten the suspension, Lower the value to loosen the suspension")]
	public float suspSpring = 35000.0f;
	[Tooltip("Raise this value to quicken the suspension response")]
	public float suspDamping = 1200.0f;
	public float suspTarget = 0.5f;
	//these Grip settings will modify how the car handles
	public float frontForwardGrip = 2.0f;
	public float frontSideGrip = 1.5f;
	public float rearForwardGrip = 2.0f;
	public float rearSideGrip = 1.65f;
	//down force modifier
	public float downForce = 3.0f;
	[Space(10)]
	public Transform centerOfMassTransform;
	float force;
	/// <summary>
	/// Written in two units: Update stores total speed times 2.237 (m/s to mph), and FixedUpdate
	/// overwrites it with the signed forward speed in m/s.
	/// </summary>
	public float speed;

	[Header("Engine Audio Settings")]
	[Space(10)]
	public AudioSource engineAudio;
	public float idlePitch = 0.7f;
	public float fullAccelPitch = 1.2f;
	public float fullReversePitch = -1.1f;
	public float rateOfPitchChange = 0.012f;

	Rigidbody body;
	Transform carTrans;
	float verticalInput;
	float horizontalInput;
	bool brakeInput = false;
	/// <summary>
	/// Signed forward speed copied in FixedUpdate; it drives engine volume and the gear bands in
	/// CheckGears, so it is negative when reversing.
	/// </summary>
	float carSpeed;
	/// <summary>
	/// Gear multiplier for the engine pitch, set by CheckGears; it is 0 until CheckGears first
	/// runs.
	/// </summary>
	float tempEngineAudioPitch;
	[Header("Other Public Crap")]
	public bool destroyed = false;
	public float health = 1.0f;
	/// <summary>
	/// Maximum steer angle in degrees, multiplied by horizontalInput; the PlayerControlled setter
	/// switches it between 45 and steeringSensitivity.
	/// </summary>
	public float steeringOverride = 45;
	public enum DriveType { FWD, RWD, AWD }
	public UniWheel[] uniWheels;
	AwesomeController controller;
	WheelCollider[] wheelsColliders;

	/// <summary>
	/// body is still null until Start runs, so the center of mass is only applied here on later
	/// enables.
	/// </summary>
	void OnEnable () {
		if (centerOfMassTransform != null && body != null) {
			body.centerOfMass = centerOfMassTransform.transform.localPosition;
		}
		if (wheelsColliders != null) {
			for (int i = 0; i < wheelsColliders.Length; i++) {
				wheelsColliders[i].enabled = true;
			}
		}
	}

	void OnDisable() {
		if (wheelsColliders != null) {
			for (int i = 0; i < wheelsColliders.Length; i++) {
				wheelsColliders[i].enabled = false;
			}
		}
	}

	void Awake() {
		wheelsColliders = GetComponentsInChildren <WheelCollider>();
		// Awake switches every child collider off; OnEnable switches them back on whenever this
		// component becomes enabled.
		OnDisable();
	}

	void Start () {
		uniWheels = GetComponentsInChildren <UniWheel>();
		// The parent must carry an AwesomeController and a Rigidbody; the inspector value of
		// engineAudio is replaced by the controller's source.
		controller = transform.parent.GetComponent<AwesomeController>();
		engineAudio = controller.engineSource;
		carTrans = transform;
		body = carTrans.parent.GetComponent<Rigidbody>();
		// Find the car center of mass - if this is not set the vehicle will tip-over easily
		if (centerOfMassTransform != null) {
			body.centerOfMass = centerOfMassTransform.transform.localPosition;
		} else if (centerOfMassTransform == null){
			Debug.LogError ("You need to find the Center Of Mass object and assign it to the CarController.cs script");
		}

		//Set the suspension parameters for the wheels
		frontLeftWheel.suspensionDistance = frontSuspHeight;
		frontRightWheel.suspensionDistance = frontSuspHeight;
		rearLeftWheel.suspensionDistance = rearSuspHeight;
		rearRightWheel.suspensionDistance = rearSuspHeight;
		//Set the spring on the wheels
		JointSpring _spring = new JointSpring();
		_spring.damper = suspDamping;
		_spring.spring = suspSpring;
		_spring.targetPosition = suspTarget;
		frontLeftWheel.suspensionSpring = _spring;
		frontRightWheel.suspensionSpring = _spring;
		rearLeftWheel.suspensionSpring = _spring;
		rearRightWheel.suspensionSpring = _spring;
		// When extremumSlip is exceeded then slip increases and grip decreases.
		// When extremumValue is exceeded then the curve is a straight falling line.
		// Set the values for the Wheel Friction Curve for each WheelCollider
		WheelFrictionCurve _frontForwardFriction = new WheelFrictionCurve();
		WheelFrictionCurve _frontSidewaysFriction = new WheelFrictionCurve();
		WheelFrictionCurve _rearForwardFriction = new WheelFrictionCurve();
		WheelFrictionCurve _rearSidewaysFriction = new WheelFrictionCurve();
		// extremumSlip  This parameter represents the maximum point of the friction force, where skidding begins to occur.
		_frontForwardFriction.extremumSlip = .4f;
		// extremumValue This parameter is the force that is applied to the tire when at maximum extremum slip.
		_frontForwardFriction.extremumValue = 1f;
		// the asymptoteSlip and asymptoteValue represent points on the tire sliding after becoming past extremeValue
		_frontForwardFriction.asymptoteSlip = .8f;
		_frontForwardFriction.asymptoteValue = .5f;

		_frontSidewaysFriction.extremumSlip = .2f;
		_frontSidewaysFriction.extremumValue = 1f;
		_frontSidewaysFriction.asymptoteSlip = .5f;
		_frontSidewaysFriction.asymptoteValue = .75f;

		_rearForwardFriction.extremumSlip = .4f;
		_rearForwardFriction.extremumValue = 1f;
		_rearForwardFriction.asymptoteSlip = .8f;
		_rearForwardFriction.asymptoteValue = .5f;

		_rearSidewaysFriction.extremumSlip = .2f;
		_rearSidewaysFriction.extremumValue = 1f;
		_rearSidewaysFriction.asymptoteSlip = .5f;
		_rearSidewaysFriction.asymptoteValue = .75f;
		//alter the stiffness of the Wheel Friction Curve to adjust the grip/slip of each tire
		_frontForwardFriction.stiffness = frontForwardGrip;
		_frontSidewaysFriction.stiffness = frontSideGrip;
		_rearForwardFriction.stiffness = rearForwardGrip;
		_rearSidewaysFriction.stiffness = rearSideGrip;
		//apply the values of Wheel Friction Curve to the wheel collider
		frontLeftWheel.forwardFriction = _frontForwardFriction;
		frontLeftWheel.sidewaysFriction = _frontSidewaysFriction;

		frontRightWheel.forwardFriction = _frontForwardFriction;
		frontRightWheel.sidewaysFriction = _frontSidewaysFriction;

		rearLeftWheel.forwardFriction = _rearForwardFriction;
		rearLeftWheel.sidewaysFriction = _rearSidewaysFriction;

		rearRightWheel.forwardFriction = _rearForwardFriction;
		rearRightWheel.sidewaysFriction = _rearSidewaysFriction;

		// Applies the center of mass again and makes sure every child collider is enabled now that
		// the wheels are configured.
		OnEnable();
	}

	void Update () {
		if (body != null) {
			// Example: 10 m/s gives 22.37.
			speed = body.velocity.magnitude * 2.237f;
		}
		PlayEngineSound();
	}

	/// <summary>
	/// Braking turns on only when brake is exactly 1, so 0.9 means no brake; throttle and steering
	/// are stored without clamping.
	/// </summary>
	public void OnAIUpdate (float steering, float brake, float throttle) {
		verticalInput = throttle;
		horizontalInput = steering;
		if (brake == 1) {
			brakeInput = true;
		} else {
			brakeInput = false;
		}
	}

	/// <summary>
	/// Each call closes 1% of the gap to full left and, on release, 1% of the gap back to 0.
	/// </summary>
	void ControlLeftTurn (bool pressed) {
		if (pressed) {
			horizontalInput = Mathf.Lerp (horizontalInput, -1.0f, 0.01f);
		} else {
			horizontalInput = Mathf.Lerp (horizontalInput, 0, 0.01f);
		}
	}

	/// <summary>
	/// Each call closes 10% of the gap to full right; a release leaves the input where it is.
	/// </summary>
	void ControlRightTurn (bool pressed) {
		if (pressed) {
			horizontalInput = Mathf.Lerp (horizontalInput, 1.0f, 0.1f);
		}
	}

	void ControlGas (bool pressed) {
		if (pressed) {
			verticalInput = 1.0f;
		} else {
			verticalInput = 0.0f;
		}
	}

	/// <summary>
	/// Sets full reverse throttle and does not touch brakeInput, so brake torque comes only from
	/// OnAIUpdate.
	/// </summary>
	void ControlBrakes (bool pressed) {
		if (pressed) {
			verticalInput = -1.0f;
		}
	}
	
	void FixedUpdate () {
		speed = Vector3.Dot(body.velocity, carTrans.forward);
		carSpeed = speed;
		// Example: horizontalInput 0.5 with a limit of 45 gives 22.5 degrees on both front wheels.
		frontLeftWheel.steerAngle = steeringOverride * horizontalInput;
		frontRightWheel.steerAngle = steeringOverride * horizontalInput;
		CheckBrakes ();
		ApplyDownForce();
		CheckMotor ();
	}

	void CheckMotor () {
		if (driveType == DriveType.FWD || driveType == DriveType.AWD) {
			// Example: 600 × 1 × 10 × health 0.5 gives 3000; a negative verticalInput gives
			// reverse torque. Wheels outside driveType are never given torque here.
			frontLeftWheel.motorTorque = engineTorque * verticalInput * 10 * health;
			frontRightWheel.motorTorque = engineTorque * verticalInput * 10 * health;
		}
		if (driveType == DriveType.RWD || driveType == DriveType.AWD) {
			rearLeftWheel.motorTorque = engineTorque * verticalInput * 10 * health;
			rearRightWheel.motorTorque = engineTorque * verticalInput * 10 * health;
		}
	}
	
	void CheckBrakes () {
		if (brakeInput) {
			frontRightWheel.brakeTorque = brakingPower;
			frontLeftWheel.brakeTorque = brakingPower;
			rearLeftWheel.brakeTorque = brakingPower;
			rearRightWheel.brakeTorque = brakingPower;
		} else {
			frontRightWheel.brakeTorque = 0;
			frontLeftWheel.brakeTorque = 0;
			rearLeftWheel.brakeTorque = 0;
			rearRightWheel.brakeTorque = 0;
		}
	}

	void ApplyDownForce () {
		// Grows with the square of speed: downForce 3 at 10 m/s pushes 300 along the car's down
		// axis at its origin.
		force = downForce * body.velocity.sqrMagnitude;
		body.AddForceAtPosition (force * -carTrans.up, carTrans.position);
	}

	/// <summary>
	/// Write-only. false restores the 45-degree limit and stops tire sound and smoke on every
	/// wheel; true uses steeringSensitivity.
	/// </summary>
	public bool PlayerControlled {
		set { if (value == false) {steeringOverride = 45;
			for (int i = 0; i < uniWheels.Length; i ++) {uniWheels[i].PlayTireSound (false);
				uniWheels[i].EmitTireSmoke (false);}
		} else {steeringOverride = steeringSensitivity;
		}}}

	public void Destroyed (bool isDestroyed) {
		if (isDestroyed == false) {
			// Scales the center-of-mass offset by the car's local scale on each axis and zeros the
			// AI inputs; centerOfMassTransform must be set here.
			body.centerOfMass = new Vector3 (centerOfMassTransform.localPosition.x * carTrans.localScale.x, centerOfMassTransform.localPosition.y * carTrans.localScale.y, centerOfMassTransform.localPosition.z * carTrans.localScale.z);
			OnAIUpdate (0,0,0);
		} else {
			// Raises the center of mass to 1.5 above the body origin in its local space.
			body.centerOfMass = Vector3.up * 1.5f;}
		destroyed = isDestroyed;
	}

	void PlayEngineSound () {
		// Lerp clamps t, so volume runs from 0.2 at speed 0 (or when reversing) to 0.35 at 10 and
		// above.
		engineAudio.volume = Mathf.Lerp (0.2f, 0.35f, carSpeed * 0.1f);
		// Pitch moves by at most rateOfPitchChange each frame, without scaling by frame time; the
		// idle target is 1.35 times idlePitch times the gear multiplier.
		if (verticalInput == 0) {
			engineAudio.pitch = Mathf.MoveTowards (engineAudio.pitch, idlePitch * tempEngineAudioPitch * 1.35f, rateOfPitchChange);
		} else if (verticalInput > 0) {
			engineAudio.pitch = Mathf.MoveTowards (engineAudio.pitch, fullAccelPitch * tempEngineAudioPitch, rateOfPitchChange);
		} else if (verticalInput < 0) {
			engineAudio.pitch = Mathf.MoveTowards (engineAudio.pitch, fullReversePitch * tempEngineAudioPitch, rateOfPitchChange);
		}
		// Runs after the pitch step, so each pitch target uses the gear multiplier from the
		// previous frame.
		CheckGears ();
	}

	void CheckGears () {
		// Speeds of exactly 10, 19, 25 or 40, and 80 or more, match no branch and keep the old
		// multiplier. Example: speed 20 gives t = 20/3 × 0.075 = 0.5, so Lerp(0.5, 1.45) gives
		// 0.975.
		if (carSpeed < 10) {
			tempEngineAudioPitch = Mathf.Lerp (0.4f,1.4f,carSpeed * 0.075f);
		} else if (carSpeed > 10 && carSpeed < 19) {
			tempEngineAudioPitch = Mathf.Lerp (0.4f,1.5f,carSpeed/2 * 0.075f);
		} else if (carSpeed > 19 && carSpeed < 25) {
			tempEngineAudioPitch = Mathf.Lerp (0.5f, 1.45f, carSpeed/3 * 0.075f);
		} else if (carSpeed > 25 && carSpeed < 40) {
			tempEngineAudioPitch = Mathf.Lerp (0.5f, 1.3f, carSpeed/4 * 0.075f);
		} else if (carSpeed > 40 && carSpeed < 80) {
			tempEngineAudioPitch = Mathf.Lerp (0.5f, 1.2f, carSpeed/4 * 0.075f);
		}
	}

	/// <summary>
	/// Has no effect before Start, because body is assigned there.
	/// </summary>
	public void SetCOG() {
		// Find the car center of mass - if this is not set the vehicle will tip-over easily
		if (centerOfMassTransform != null && body != null) {
			body.centerOfMass = centerOfMassTransform.transform.localPosition;
		}
	}
}
