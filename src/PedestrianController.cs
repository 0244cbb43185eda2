/*
 * Drives a pedestrian's Animator from traffic AI output. Start hooks OnAIUpdate and UpdateSpeed
 * into the TSTrafficAI callbacks. OnAIUpdate stores speed and direction, and Update passes them to
 * Locomotion every frame.
 */
using UnityEngine;

/// <summary>
/// Pedestrian animation and control controller.
/// </summary>
public class PedestrianController : MonoBehaviour
{
	protected Animator animator;
	private float speed;
	public float direction;
    private Locomotion locomotion;
    private Rigidbody body;
	
	private void Start()
	{
        body = GetComponent<Rigidbody>();
		animator = GetComponent<Animator>();
        locomotion = new Locomotion(animator);

		TSTrafficAI npc = GetComponent<TSTrafficAI>();
		npc.OnUpdateAI = OnAIUpdate;
		npc.UpdateCarSpeed = UpdateSpeed;
	}

    private void UpdateSpeed(out float carSpeed)
    {
        // Reports the walking speed, whichever way the pedestrian walks.
        carSpeed = body.velocity.magnitude;
    }
	
	private void OnAIUpdate(float steering, float brake, float throttle, bool isUpSideDown)
	{
		// Net drive is clamped to 0..1, so throttle 0.7 with brake 0.2 gives 0.5, and braking
		// beyond throttle gives 0.
		speed = Mathf.Clamp01((throttle - brake));
		direction = steering;
	}
	
	void Update()
	{
        if (animator != null)
        {
            if (body.constraints != RigidbodyConstraints.FreezeRotation)
            {
                body.constraints = RigidbodyConstraints.FreezeRotation;
            }

            // Steering is scaled by 45, so a full steering value of 1 becomes 45.
            locomotion.Do(speed, direction * 45);
        }
	}
}
