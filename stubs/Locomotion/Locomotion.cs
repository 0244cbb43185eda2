// Stand-in for the Mecanim locomotion helper (Locomotion): passes a speed and a direction in degrees
// to the animator's "Speed" and "Direction" parameters.
using UnityEngine;

public class Locomotion
{
	readonly Animator animator;

	public Locomotion(Animator animator)
	{
		this.animator = animator;
	}

	public void Do(float speed, float direction)
	{
		animator.SetFloat("Speed", speed);
		animator.SetFloat("Direction", direction);
	}
}
