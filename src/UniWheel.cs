using UnityEngine;
using PathologicalGames;

public class UniWheel : MonoBehaviour {
	public WheelCollider CorrespondingCollider;
	SpawnPool skidPool;
	float RotationValue;
	float suspensionTravel;
	float radius;
	Transform wheelTransform;
	float _compression;
	Transform myTransform;
	string wheelPosition;
	Transform myParentTransform;
	AwesomeController controller;
	Rigidbody body;
	float slipValueForward;
	float slipValueSide;
	bool rearWheel;
	ParticleSystem skidParticles;
	enum DriveType { FWD, RWD, AWD }
	Vector3 wheelPos = Vector3.zero;
	Vector3 up = Vector3.zero;
	int lastSkid = -1;
	bool isPlaying;

	public string WheelPosition {
		get { return wheelPosition; }
		set { wheelPosition = value;}
	}

	public float compression { get { return _compression;}}

	void Awake() {
		// The controller is expected three levels up the hierarchy, and the body comes from it.
		controller = transform.parent.parent.parent.GetComponentInChildren <AwesomeController>();
		body = controller.m_rigidbody;
		// Cache references of elements that are used in the script
		myTransform = transform;
		myParentTransform = myTransform.parent;
		wheelTransform = CorrespondingCollider.transform;
		// Cache references of suspension values that are used in the script
		suspensionTravel = CorrespondingCollider.suspensionDistance;
		radius = CorrespondingCollider.radius;
		//This is for the tire smoke
		if (transform.parent.name.Contains ("RL") || transform.parent.name.Contains ("RR")) {
			rearWheel = true;
		}
	}

	void Start() {
		skidPool = PoolManager.Pools ["fxPool"];

	}

	void Update () {
		// Read each frame: the car's Start sets the suspension height after this wheel's Awake.
		suspensionTravel = CorrespondingCollider.suspensionDistance;
		wheelPos = wheelTransform.position;
		up = wheelTransform.up;
		// Find the hit data for the corresponding WheelCollider and set the local position of the wheel to hit location and set the suspension of the wheel
		WheelHit wheelHit;
		bool grounded = CorrespondingCollider.GetGroundHit (out wheelHit);
		if (grounded ) {
			// 0 means fully extended and 1 fully compressed. With radius 0.4, travel 0.3 and a hit
			// 0.55 below the centre, the result is 1 - 0.15 / 0.3 = 0.5, and the wheel sits 0.15
			// below its rest point.
			_compression = 1.0f - (Vector3.Dot (wheelPos - wheelHit.point, up) - radius) / suspensionTravel;
		} else {
			_compression = 0.0f;
		}
		//this will adjust the visual wheel to follow the hit point of the collider
		myTransform.localPosition = Vector3.up * (_compression - 1.0f) * suspensionTravel;
		// This will update the visual wheels rotation to match the wheel collider
		myTransform.rotation = CorrespondingCollider.transform.rotation * Quaternion.Euler (RotationValue, CorrespondingCollider.steerAngle, 0);
		// Adjust the rotation of the wheel with rpm
		RotationValue += CorrespondingCollider.rpm * 6 * Time.deltaTime;

		WheelFX(wheelHit);
	}

	void WheelFX (WheelHit CorrespondingGroundHit) {
		if (controller.playerControlled) {
			slipValueSide = CorrespondingGroundHit.sidewaysSlip;
			slipValueForward = CorrespondingGroundHit.forwardSlip;
			// Rear wheels start to skid at half the side slip that front wheels need.
			if ((rearWheel && Mathf.Abs(slipValueSide) > 0.3f) ||
			    (!rearWheel && Mathf.Abs(slipValueSide) > 0.6f)) {
				float intensity = 1;
				// At quality level 0 the tire squeal still plays, but skid marks and smoke are
				// skipped.
				if (dalreno.Singleton<QualityManager>.Instance.CurrentQuality.qualityLevel > 0) {
					intensity = Mathf.Abs (slipValueSide/1.5f);
					// The mark is placed one physics step ahead along the velocity. Passing
					// lastSkid back chains the segments into one strip, and resetting it to -1
					// starts a new strip.
					lastSkid = dalreno.Singleton<Skidmarks>.Instance.AddSkidMark (CorrespondingGroundHit.point + body.velocity * Time.fixedDeltaTime, CorrespondingGroundHit.normal, intensity, lastSkid);
					EmitTireSmoke (true);
				}
				PlayTireSound (true);
			}
			else {lastSkid = -1; PlayTireSound (false); }
		}
	}

	public void PlayTireSound (bool play) {
		// Only changes are passed to the controller, so repeated calls do not restart the sound.
		if (play && !isPlaying) {
			controller.PlayTireSound (true);
			isPlaying = true;
		} else if (!play && isPlaying) {
			controller.PlayTireSound (false);
			isPlaying = false;
		}
	}

	public void EmitTireSmoke (bool emit) {
		if (rearWheel) {
			if (emit) {
				// The first call only spawns the system and stops it; particles start on the next
				// call, one per call.
				if (skidParticles == null) {
					skidParticles = skidPool.Spawn ("carTires").GetComponent <ParticleSystem>();
					skidParticles.Stop();
				} else {
					skidParticles.transform.position = transform.position - transform.up * CorrespondingCollider.radius;
					skidParticles.Emit (1);
				}
			} else if (skidParticles != null) {
				// Returning the system to the pool and clearing the reference makes the next skid
				// spawn a fresh one.
				skidPool.Despawn (skidParticles.transform);
				skidParticles = null;
			}
		}
	}
}
