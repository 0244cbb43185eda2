// Stand-in for Unity Standard Assets' UnityStandardAssets.Vehicles.Car.CarController: Move records
// the last steering, acceleration, foot brake and handbrake inputs. No driving physics.
using UnityEngine;

namespace UnityStandardAssets.Vehicles.Car
{
	public class CarController : MonoBehaviour
	{
		public float steering, accel, footBrake, handBrake;

		public void Move(float steering, float accel, float footbrake, float handbrake)
		{
			this.steering = steering;
			this.accel = accel;
			footBrake = footbrake;
			handBrake = handbrake;
		}
	}
}
