/*
 * Each physics step, pushes equal and opposite forces onto two wheels in proportion to their
 * compression difference.
 */
using UnityEngine;

public class TSAntiRollBar : MonoBehaviour
{
	public TSSimpleCar_Wheel wheel1;
	public TSSimpleCar_Wheel wheel2;
	public float coefficient = 6000;

	private void FixedUpdate()
	{
		float force = (wheel1.compression - wheel2.compression) * coefficient;
		wheel1.AntiRollBarForce = force;
		wheel2.AntiRollBarForce = -force;
	}
}
