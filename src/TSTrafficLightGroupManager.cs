using UnityEngine;

/// <summary>
/// This component need to be attached to the traffic signal object. It contain the information of the traffic signal.
/// </summary>
public class TSTrafficLightGroupManager : MonoBehaviour{

	/// <summary>
	/// The minimum length of the green traffic light signal.
	/// </summary>
	public float greenLightTime = 25;
	/// <summary>
	/// The yellow light time. The time between green light signal ends and red light signal starts.
	/// </summary>
	public float yellowLightTime = 5;
}
