// Stand-in for Edy's Vehicle Physics EVP.VehicleController: the input fields the AI wrapper sets.
// No driving physics.
using UnityEngine;

namespace EVP
{
	public class VehicleController : MonoBehaviour
	{
		public float steerInput, throttleInput, brakeInput, handbrakeInput;
	}
}
