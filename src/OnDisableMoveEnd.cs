/*
 * When this object is disabled, releases the sibling ETCJoystick and reports zero movement to
 * InputR.
 */
using UnityEngine;

public class OnDisableMoveEnd : MonoBehaviour 
{
	ETCJoystick joystick;

	void Awake()
	{
		joystick = GetComponent<ETCJoystick>();
	}

	void OnDisable()
	{
		joystick.OnPointerUp(null);
		InputR.Instance.OnJoystickMove(Vector2.zero);
	}

}
