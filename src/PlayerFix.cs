/*
 * On every physics step, sets the 2D rigidbody's horizontal velocity to the Horizontal input axis
 * times movementSpeed.
 */
using UnityEngine;
using PixelCrushers.DialogueSystem;

public class PlayerFix : MonoBehaviour
{
	private Rigidbody2D myRigidbody;
	[SerializeField]
	private float movementSpeed;
	private bool facingRight;

	private void Start()
	{
		facingRight = true;
		myRigidbody = GetComponent<Rigidbody2D>();
	}

	private void FixedUpdate()
	{
		float horizontal = Input.GetAxis("Horizontal");
		HandleMovement(horizontal);
	}

	private void HandleMovement(float horizontal)
	{
		// Vertical velocity is kept, so gravity and falling are unaffected.
		myRigidbody.velocity = new Vector2(horizontal * movementSpeed, myRigidbody.velocity.y);
	}

	private void Flip(float horizontal)
	{
		if(horizontal > 0 && !facingRight || horizontal < 0 && facingRight)
		{
			facingRight = !facingRight;
		}
	}
}
