using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The keyboard (joystickNumber 0) or a gamepad (1-4), read through its config.
/// </summary>
public class InputDevice {

	public InputDeviceConfig config;
	public string displayName;
	public int joystickNumber;

	/// <summary>
	/// The menu direction pushed this frame, as of the last UpdateSelectDirection.
	/// </summary>
	internal SelectDirection selectDirection;
	Vector2 lastDirection;

	public InputDevice(InputDeviceConfig config, string displayName, int joystickNumber) {
		this.config = config;
		this.displayName = displayName;
		this.joystickNumber = joystickNumber;
	}

	public static implicit operator bool(InputDevice device) {
		return device != null;
	}

	/// <summary>
	/// A device whose config does not cover this platform gives no input, unless
	/// InputManager.useDisabledDevices is set.
	/// </summary>
	public bool enabled {
		get { return (config.platforms & InputManager.platform) != 0 || InputManager.useDisabledDevices; }
	}

	/// <summary>
	/// Gamepad n's JoystickButtonM is KeyCode Joystick(n)ButtonM, 20 codes per pad.
	/// </summary>
	KeyCode GetKeyCode(KeyCode key) {
		return joystickNumber == 0 ? key : key + 20 * joystickNumber;
	}

	public bool GetButton(ButtonType button) {
		return enabled && Find(button, Input.GetKey);
	}

	public bool GetButtonDown(ButtonType button) {
		return enabled && Find(button, Input.GetKeyDown);
	}

	bool Find(ButtonType button, System.Func<KeyCode, bool> isPressed) {
		foreach(KeyValuePair<KeyCode, ButtonType> pair in config.buttons) {
			if((pair.Value & button) != 0 && isPressed(GetKeyCode(pair.Key))) {
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// -1 to 1; a key counts as full deflection.
	/// </summary>
	public float GetAxisRaw(AxisType axis) {
		if(!enabled) {
			return 0;
		}
		if(config.axisKeys != null) {
			return (Input.GetKey(config.axisKeys[(int)axis, 1]) ? 1 : 0) - (Input.GetKey(config.axisKeys[(int)axis, 0]) ? 1 : 0);
		}
		int padAxis = config.padAxes[(int)axis];
		return Mathf.Sign(padAxis) * Input.GetAxisRaw("Joy" + joystickNumber + "Axis" + Mathf.Abs(padAxis));
	}

	public float GetAxis(AxisType axis) {
		return GetAxisRaw(axis);
	}

	public Vector2 GetAxis2D(AxisType x, AxisType y) {
		return new Vector2(GetAxis(x), GetAxis(y));
	}

	/// <summary>
	/// Once a frame: a direction counts on the frame its axis passes half deflection.
	/// </summary>
	internal void UpdateSelectDirection() {
		Vector2 direction = GetAxis2D(AxisType.Horizontal, AxisType.Vertical);
		selectDirection = SelectDirection.None;
		if(direction.y > 0.5f && lastDirection.y <= 0.5f) {
			selectDirection = SelectDirection.Up;
		} else if(direction.y < -0.5f && lastDirection.y >= -0.5f) {
			selectDirection = SelectDirection.Down;
		} else if(direction.x < -0.5f && lastDirection.x >= -0.5f) {
			selectDirection = SelectDirection.Left;
		} else if(direction.x > 0.5f && lastDirection.x <= 0.5f) {
			selectDirection = SelectDirection.Right;
		}
		lastDirection = direction;
	}

	public override string ToString() {
		return displayName;
	}
}
