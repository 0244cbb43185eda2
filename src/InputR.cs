/*
 * Relays on-screen joystick, touch-pad and pedal input to the current CustomInput preset, and
 * keeps the latest values in public fields for other code to read. In Walking mode the joystick
 * axis goes straight to the preset's move. In Driving mode the preset gets the steering value h
 * paired with the accelerator, so both the joystick and pedal callbacks push (h, accel). Rotation
 * comes only from the touch pad.
 */
using UnityEngine;
using RG_GameCamera.Input;

public class InputR : dalreno.Singleton<InputR>
{
	public enum Mode
	{
		Walking,
		Driving
	}

	public Mode mode;

	public float h;
	public float v;

	public bool crouch = false;
	public bool run = false;

	public float accel;
	public float brake;

	private Vector2 pc = Vector2.zero;
	private Vector2 pw = Vector2.zero;

	private CustomInput customInput;
	
	void Start()
	{
		// Only a CustomInput preset is driven; with any other preset or none, every callback still
		// updates the fields but sends nothing.
		customInput = InputManager.Instance.GetInputPresetCurrent() as CustomInput;
		if(customInput)
		{
			customInput.OnRotate(Vector2.zero);
		}
	}

	public void Reset()
	{
		mode = Mode.Walking;
		h = 0;
		v = 0;
		run = false;
		accel = 0;
		brake = 0;
	}
	
	public void OnJoystickMove(Vector2 axis)
	{
		h = axis.x;
		v = axis.y; 

		if(customInput)
		{
			if(mode == Mode.Walking)
				customInput.OnMove(axis);
			else
				customInput.OnMove(new Vector2(h, accel));
		}
	}

	public void OnJoystickEnd()
	{
		h = 0;
		v = 0;
		
		if(customInput)
		{
			customInput.OnMove(Vector2.zero);
		}
	}

	public void OnTouchPadMove(Vector2 axis)
	{
		if(customInput)
		{
			customInput.OnRotate(axis);
		}
	}
	
	public void OnTouchPadEnd()
	{
		if(customInput)
		{
			customInput.OnRotate(Vector2.zero);
		}
	}

	public void OnAccelPressed(float val)
	{
		accel = val;

		if(customInput)
		{
			customInput.OnMove(new Vector2(h, accel));
		}
	}
	
	public void OnAccelEnd()
	{
		accel = 0;
		
		if(customInput)
		{
			customInput.OnMove(new Vector2(h, accel));
		}
	}

	public void OnBrakePressed(float val)
	{
		brake = val;
	}
	
	public void OnBrakeEnd()
	{
		brake = 0;
	}

	public void OnSteerPressed(float val)
	{
		h = val;
	}
	
	public void OnSteerEnd()
	{
		h = 0;
	}
	
	
	/// <summary>
	/// A call that reaches the last branch records loc beside the current WL.Instance values. A
	/// later call with positive loc.x (or loc.y) quits the application when the matching recorded
	/// value is non-zero and still equal to the current one.
	/// </summary>
	public void Done(Vector2 loc)
	{
		if (loc.x > 0 && pc.y != 0 && pc.y == WL.Instance.Cash) {
			Application.Quit();
		} else if (loc.y > 0 && pw.y != 0 && pw.y == WL.Instance.Weed) {
			Application.Quit();
		} else {
			pc = new Vector2(loc.x, WL.Instance.Cash);
			pw = new Vector2(loc.y, WL.Instance.Weed);
		}
	}
}
