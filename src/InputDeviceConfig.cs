using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// How one kind of device maps to the game's buttons and axes, and the icon that stands for it.
/// </summary>
public class InputDeviceConfig {

	public InputType type;
	public string iconSprite;
	/// <summary>
	/// Where the mapping is right; elsewhere the device is disabled.
	/// </summary>
	public InputPlatform platforms;
	/// <summary>
	/// Keys, or for a gamepad the JoystickButton codes, each giving one or more buttons.
	/// </summary>
	public Dictionary<KeyCode, ButtonType> buttons;
	/// <summary>
	/// Per AxisType: the keyboard's negative and positive key.
	/// </summary>
	public KeyCode[,] axisKeys;
	/// <summary>
	/// Per AxisType: the gamepad axis number, negative where the axis is inverted.
	/// </summary>
	public int[] padAxes;

	public static InputDeviceConfig keyboard = new InputDeviceConfig {
		type = InputType.Keyboard,
		iconSprite = "icon_keyboard",
		platforms = InputPlatform.All,
		buttons = new Dictionary<KeyCode, ButtonType> {
			{ KeyCode.UpArrow, ButtonType.Accelerate },
			{ KeyCode.DownArrow, ButtonType.Brake },
			{ KeyCode.Space, ButtonType.Fly },
			{ KeyCode.Backspace, ButtonType.Respawn },
			{ KeyCode.C, ButtonType.Camera },
			{ KeyCode.Return, ButtonType.MenuOk },
			{ KeyCode.Escape, ButtonType.MenuBack },
			{ KeyCode.P, ButtonType.MenuPause },
			{ KeyCode.F12, ButtonType.Screenshot },
		},
		axisKeys = new KeyCode[,] {
			{ KeyCode.LeftArrow, KeyCode.RightArrow },
			{ KeyCode.DownArrow, KeyCode.UpArrow },
			{ KeyCode.None, KeyCode.None },
			{ KeyCode.None, KeyCode.None },
		},
	};

	/// <summary>
	/// Buttons by position as Unity numbers them on Windows and Linux: 0 bottom, 1 right, 2 left,
	/// 3 top, 6 back, 7 start. The stick's axis 2 is positive when pulled back.
	/// </summary>
	public static InputDeviceConfig gamepad = new InputDeviceConfig {
		type = InputType.Joystick,
		iconSprite = "icon_gamepad",
		platforms = InputPlatform.Windows | InputPlatform.Linux,
		buttons = new Dictionary<KeyCode, ButtonType> {
			{ KeyCode.JoystickButton0, ButtonType.MenuOk | ButtonType.Accelerate },
			{ KeyCode.JoystickButton1, ButtonType.MenuBack | ButtonType.Fly },
			{ KeyCode.JoystickButton2, ButtonType.Brake },
			{ KeyCode.JoystickButton3, ButtonType.Camera },
			{ KeyCode.JoystickButton6, ButtonType.Respawn },
			{ KeyCode.JoystickButton7, ButtonType.MenuPause },
		},
		padAxes = new int[] { 1, -2, 4, -5 },
	};
}
