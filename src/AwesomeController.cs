/*
 * Turns AI or direct inputs into steer, brake and throttle for the car physics. UpdateController
 * derives them from a target point and desired speed, UpdateDirect passes raw inputs, and both end
 * in UniCar.OnAIUpdate. CarDamage, when present, gates throttle on fuel and damage and consumes
 * fuel per input. Fast collisions hand hits to NPCs and play crash or horn sounds, and a skid
 * counter keeps one tire sound going while any wheel skids.
 */
using UnityEngine;

public class AwesomeController : VehicleControllerBase {
	public UniCar unc;
	public AudioSource engineSource;
	public AudioSource tireSource;
	public CarDamage car;
	public float disableWheelsDistance = 50f;
	[HideInInspector] public NPC driver;
	[HideInInspector] public bool playerControlled;

	private Transform player;
	


	private float footBrake;
	private float steerAngle;
	private float accel;
	private Vector3 speed = Vector3.zero;
	private float velocity;
	private float desiredVel;
	private float nextNodeThreshold;
	private float lastHit;
	private int skiddingTires;

	#region Controls

	private void Awake() {
		nextNodeThreshold = ai.m_nextNodeThreshold;
		if (unc == null) {
			unc = GetComponentInChildren<UniCar>();
		}
		if (car == null) {
			car = GetComponent<CarDamage>();
		}
	}
	void Start() {
		player = Manager.Instance.stoner.player;
	}
	/// <summary>
	/// Uses squared distance to avoid a square root; returns 0 when no player is set.
	/// </summary>
	private float SqrDistanceToPlayer() {
		if (!player) {
			return 0;
		}
		return UT.SqrDistance(transform.position, player.position);
	}

	
	
	public override void UpdateDirect(float steering, float accel, float brakes) {
		base.UpdateDirect(steering, accel, brakes);
		steerAngle = steering;
		this.accel = accel;
		footBrake = brakes;
		if (car == null) {
			OnAIUpdate(steerAngle, footBrake, accel);
		} else {
			// Throttle passes only with fuel left and damage below 1; otherwise steering and
			// brakes still apply with zero throttle.
			if (car.Gas > 0 && car.damaged < 1) {
				car.ConsumeGas(accel);
				OnAIUpdate(steerAngle, footBrake, accel);
			} else {
				OnAIUpdate(steerAngle, footBrake, 0);
			}
		}
		
	}
	private void OnAIUpdate(float steering, float brake, float accel) {
		if (unc != null) {
			unc.OnAIUpdate(steerAngle, footBrake, accel);
		}
	}
	public override void UpdateController(Vector3 target, float m_velocity) {
		UpdateAC(target, m_velocity);
	}

	private void UpdateAC(Vector3 target, float m_velocity) {
		Vector3 steerVector = transform.InverseTransformPoint(target);
		// The sine of the target's angle from local forward gives 0 straight ahead and ±1 fully
		// sideways, e.g. a target at local (1, 0, 1) gives sin 45° ≈ 0.71.
		steerAngle = Mathf.Sin(Mathf.Atan2(steerVector.x, steerVector.z));
		velocity = m_rigidbody.velocity.magnitude;
		speed = m_rigidbody.velocity;
		desiredVel = m_velocity;
		footBrake = 0;
		accel = Mathf.Clamp(m_velocity, -1, 1);
		// Above the desired speed the body's velocity is clamped to it and throttle dropped; a
		// desired speed of 0 brakes fully.
		if (velocity > Mathf.Abs(m_velocity)) {
			m_rigidbody.velocity = Vector3.ClampMagnitude(m_rigidbody.velocity, Mathf.Abs(m_velocity));
			accel = 0;
			footBrake = 0;
		}
		if (m_velocity == 0) {
			footBrake = 1;
			accel = 0;
		}
		// While throttling forward but still rolling backward, steering is zeroed.
		if (accel > 0) {
			if (transform.InverseTransformDirection(m_rigidbody.velocity).z < 0) {
				steerAngle = 0;
			}
		}
		OnAIUpdate(steerAngle, footBrake, accel);
	}

	public override void Stop() {
		base.Stop();
		ai.m_velocity = 0;
		footBrake = 1;
		accel = 0;
		OnAIUpdate(steerAngle, footBrake, accel);
	}
	
	public override void UseGravity(bool useGravity) {
		m_rigidbody.useGravity = true;
		base.UseGravity(useGravity);
	}

	void OnCollisionEnter(Collision collision) {
		// Only relative speeds over 10 count; an NPC is hit only if standing, alive, 0.3 s past
		// the last hit, and this car faster than 3.
		if (collision.relativeVelocity.sqrMagnitude > 100) {
			NPC npc = collision.gameObject.GetComponent<NPC>();
			if (npc) {
				if (!npc.IsDown && !npc.IsDead && Time.realtimeSinceStartup - lastHit > 0.3f) {
					if (m_rigidbody.velocity.sqrMagnitude > 9) {
						ParticleManager.Instance.SpawnFX("bloodSpatter", collision.contacts[0].point, Quaternion.identity, npc.transform, 4f);
						npc.GotHitCar(driver, collision.impulse);
						lastHit = Time.realtimeSinceStartup;
						float explosionForce = collision.impulse.magnitude * 6f;
						// Objects tagged Stoner take the hit but get no extra explosion push.
						if (collision.gameObject.tag != "Stoner") {
							collision.rigidbody.AddExplosionForce(explosionForce, transform.position, 50f, 0.3f, ForceMode.Impulse);
						}
						if (ai.enabled && ai.m_playHornOnCrash) {
							PlaySoundHorn();
						} else {
							DarkTonic.MasterAudio.MasterAudio.PlaySound3DAtTransformAndForget("Crash", transform);
						}
					}
				}
			} else {
				DarkTonic.MasterAudio.MasterAudio.PlaySound3DAtTransformAndForget("Crash", transform);
			}
		}
	}

	public override void PlaySoundHorn() {
		DarkTonic.MasterAudio.MasterAudio.PlaySound3DAtTransformAndForget("horn", transform);
	}

	/// <summary>
	/// Each wheel reports start and stop, so calls must be paired; the sound runs until every
	/// skidding wheel has stopped.
	/// </summary>
	public void PlayTireSound(bool play) {
		if (play) {
			skiddingTires++;
		} else {
			skiddingTires--;
		}

		if (skiddingTires > 0 && !tireSource.isPlaying) {
			tireSource.Play();
		} else if (skiddingTires < 1 && tireSource.isPlaying) {

			tireSource.Stop();
		}
	}
	#endregion

	/// <summary>
	/// A driver marks the car player-controlled here, on the AI and on UniCar; the AI is disabled
	/// either way.
	/// </summary>
	public void SetDriver(NPC npc) {
		driver = npc;
		playerControlled = npc != null;
		ai.playerControlled = npc != null;
		unc.PlayerControlled = npc != null;
		ai.enabled = false;
	}
}
