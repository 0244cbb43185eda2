/*
 * Pressing key changes the Rigidbody's velocity at once along direction, without regard to mass.
 */
using UnityEngine;

namespace EVP
{
/// <summary>
/// Rigidbody impulse.
/// </summary>
[RequireComponent(typeof(Rigidbody))]
public class RigidbodyImpulse : MonoBehaviour
{
	#region PRIVATE DATA
	
	private Rigidbody m_rigidbody = null;
	
	#endregion

	#region EDITOR FIELDS
	
	public float velocity = 6;
	public Vector3 direction = Vector3.up;
	
	public KeyCode key = KeyCode.E;
	
	#endregion

	#region MONOBEHAVIOUR CALLBACKS
    
	private void OnEnable()
	{
		m_rigidbody = GetComponent<Rigidbody>();
	}
	
	private void Update()
	{
		// Because direction is normalized, its length has no effect: direction (0,2,0) with
		// velocity 6 still adds 6 upward.
		if(Input.GetKeyDown(key))
			m_rigidbody.AddForce(direction.normalized*velocity, ForceMode.VelocityChange);
	}
	
	#endregion
}
}
