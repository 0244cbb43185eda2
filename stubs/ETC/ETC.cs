// Stand-in for Easy Touch Controls: ETCJoystick, ETCTouchPad and ETCButton with their axes and the events
// the scene wires (a stick's onMoveStart/onMove/onMoveEnd, a button's onDown/onPressed/onPressedValue/onUp).
// No touches are read: the host holds a stick with SetAxis(h, v) and presses a button with Press() or
// Hold(bool). A control takes input only while activated, enabled and on an active object.
using System;
using UnityEngine;
using UnityEngine.Events;

[Serializable]
public class ETCAxis
{
	public string name;
	public float axisValue;
	/// <summary>The value taken is the negated input.</summary>
	public bool invertedAxis;
}

public abstract class ETCBase : MonoBehaviour
{
	public bool activated = true;
	public bool visible = true;

	protected bool TakesInput => activated && isActiveAndEnabled;
}

/// <summary>A stick or pad: while held off centre, onMove is raised at once and then each frame.</summary>
public abstract class ETCArea : ETCBase
{
	[Serializable] public class OnMoveHandler : UnityEvent<Vector2> { }

	public ETCAxis axisX = new ETCAxis { name = "Horizontal" }, axisY = new ETCAxis { name = "Vertical" };
	public UnityEvent onMoveStart = new UnityEvent(), onMoveEnd = new UnityEvent();
	public OnMoveHandler onMove = new OnMoveHandler();
	bool moving;

	Vector2 Value => new Vector2(axisX.axisValue, axisY.axisValue);

	/// <summary>For the host: holds the stick at (h, v); (0, 0) lets it go. False if it takes no input now.</summary>
	public bool SetAxis(float h, float v)
	{
		if (h == 0f && v == 0f)
		{
			OnPointerUp(null);
			return true;
		}
		if (!TakesInput) return false;
		axisX.axisValue = axisX.invertedAxis ? -h : h;
		axisY.axisValue = axisY.invertedAxis ? -v : v;
		if (!moving)
		{
			moving = true;
			onMoveStart.Invoke();
		}
		onMove.Invoke(Value);
		return true;
	}

	void Update()
	{
		if (moving && activated) onMove.Invoke(Value);
	}

	/// <summary>The finger leaves: centred, and onMoveEnd if it was held. (ETC's argument is a PointerEventData; src passes null.)</summary>
	public void OnPointerUp(object eventData)
	{
		axisX.axisValue = 0f;
		axisY.axisValue = 0f;
		if (!moving) return;
		moving = false;
		onMoveEnd.Invoke();
	}
}

public class ETCJoystick : ETCArea { }

public class ETCTouchPad : ETCArea { }

public class ETCButton : ETCBase
{
	[Serializable] public class OnPressedValueHandler : UnityEvent<float> { }

	public ETCAxis axis = new ETCAxis { name = "Button" };
	public UnityEvent onDown = new UnityEvent(), onPressed = new UnityEvent(), onUp = new UnityEvent();
	public OnPressedValueHandler onPressedValue = new OnPressedValueHandler();
	bool pressed, tap;

	public bool IsPressed => pressed;

	/// <summary>For the host: a tap; onDown now, onPressed on the next frame, onUp at that frame's end. False if it takes no input now.</summary>
	public bool Press()
	{
		if (!Hold(true)) return false;
		tap = true;
		return true;
	}

	/// <summary>For the host: holds the button down (onPressed each frame) or lets it go.</summary>
	public bool Hold(bool down)
	{
		if (!down)
		{
			OnPointerUp(null);
			return true;
		}
		if (!TakesInput) return false;
		OnPointerDown(null);
		return true;
	}

	public void OnPointerDown(object eventData)
	{
		if (pressed || !TakesInput) return;
		pressed = true;
		tap = false;
		axis.axisValue = axis.invertedAxis ? -1f : 1f;
		onDown.Invoke();
	}

	/// <summary>The finger leaves: onUp if it was down. (ETC's argument is a PointerEventData; src passes null.)</summary>
	public void OnPointerUp(object eventData)
	{
		tap = false;
		if (!pressed) return;
		pressed = false;
		axis.axisValue = 0f;
		onUp.Invoke();
	}

	void Update()
	{
		if (!pressed) return;
		onPressed.Invoke();
		onPressedValue.Invoke(axis.axisValue);
	}

	// A tap lets go at the end of that frame, so every script's Update in it sees the button down.
	void LateUpdate()
	{
		if (tap) OnPointerUp(null);
	}
}
