using UnityEngine;

/// <summary>
/// Moves the player's character in the direction StonerController gives it, at walkSpeed times
/// the skill and drug factors, turning it to face where it goes.
/// </summary>
public class ThirdPersonController : MonoBehaviour
{
	public float walkSpeed = 4f;
	public float turnSpeed = 720f;

	[HideInInspector]
	public float m_MoveSpeedMultiplier = 1f;
	[HideInInspector]
	public float m_DrugSpeed = 1f;
	[HideInInspector]
	public bool inWater;

	Rigidbody m_Rigidbody;
	Animator m_Animator;
	NPCPlayer m_Player;

	void Awake()
	{
		m_Rigidbody = GetComponent<Rigidbody>();
		m_Animator = GetComponent<Animator>();
		m_Player = GetComponent<NPCPlayer>();
	}

	void Update()
	{
		// Walking into the sea drowns the player; Drown ignores repeated calls.
		if (inWater && m_Player != null)
		{
			m_Player.Drown();
		}
	}

	/// <summary>
	/// move is a world direction with a length up to 1 (a half-pushed stick walks at half speed).
	/// </summary>
	public void Move(Vector3 move)
	{
		if (!enabled)
		{
			return;
		}

		move.y = 0;
		if (move.magnitude > 1f)
		{
			move.Normalize();
		}

		Vector3 velocity = move * walkSpeed * m_MoveSpeedMultiplier * m_DrugSpeed;
		if (m_Rigidbody != null && !m_Rigidbody.isKinematic)
		{
			// Keeps the falling speed, so only the walk is set here.
			velocity.y = m_Rigidbody.velocity.y;
			m_Rigidbody.velocity = velocity;
		}
		else
		{
			transform.position += velocity * Time.deltaTime;
		}

		Vector3 local = transform.InverseTransformDirection(move);
		if (move.sqrMagnitude > 0.0001f)
		{
			transform.rotation = Quaternion.RotateTowards(transform.rotation, Quaternion.LookRotation(move), turnSpeed * Time.deltaTime);
		}

		if (m_Animator != null)
		{
			m_Animator.SetFloat("Forward", local.z);
			m_Animator.SetFloat("Turn", Mathf.Atan2(local.x, local.z));
		}
	}
}
