// Stand-in for the traffic system's simple car scripts: TSSimpleCar (takes the AI's steering, brake
// and throttle), TSSimpleCar_Wheel (wheel collider links, compression, anti-roll force, tire sound and
// smoke switches) and TSTrafficAI (callbacks a pedestrian or car model hooks into). No physics.
using UnityEngine;

public class TSSimpleCar : MonoBehaviour
{
	public float steering, brake, throttle;

	public void OnAIUpdate(float steering, float brake, float throttle, bool isUpSideDown)
	{
		this.steering = steering;
		this.brake = brake;
		this.throttle = throttle;
	}
}

public class TSSimpleCar_Wheel : MonoBehaviour
{
	public WheelCollider CorrespondingCollider;
	public Collider SimpleCollider;
	public float compression;
	public float AntiRollBarForce { get; set; }
	public bool tireSound, tireSmoke;

	public void PlayTireSound(bool play)
	{
		tireSound = play;
	}

	public void EmitTireSmoke(bool emit)
	{
		tireSmoke = emit;
	}
}

public class TSTrafficAI : MonoBehaviour
{
	public delegate void OnUpdateAIDelegate(float steering, float brake, float throttle, bool isUpSideDown);
	public delegate void UpdateCarSpeedDelegate(out float carSpeed);

	public OnUpdateAIDelegate OnUpdateAI;
	public UpdateCarSpeedDelegate UpdateCarSpeed;
}
