using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// The keyboard and the gamepads the engine reports, polled once a frame: plugging and unplugging
/// raise OnDeviceAdded/OnDeviceRemoved, the last device used is activeDevice.
/// </summary>
public class InputManager : MonoBehaviour {

	public static List<InputDevice> inputDevices = new List<InputDevice> { new InputDevice(InputDeviceConfig.keyboard, "Keyboard", 0) };
	public static InputDevice activeDevice = inputDevices[0];
	public static bool useDisabledDevices;

	public static event Action<InputDevice> OnDeviceAdded;
	public static event Action<InputDevice> OnDeviceRemoved;
	public static event Action<InputDevice> OnActiveDeviceChanged;

	private static int polledFrame = -1;

	public static InputPlatform platform {
		get {
			switch(Application.platform) {
				case RuntimePlatform.WindowsPlayer:
				case RuntimePlatform.WindowsEditor:
					return InputPlatform.Windows;
				case RuntimePlatform.OSXPlayer:
				case RuntimePlatform.OSXEditor:
					return InputPlatform.Mac;
				case RuntimePlatform.LinuxPlayer:
					return InputPlatform.Linux;
			}
			return InputPlatform.Touch;
		}
	}

	/// <summary>
	/// True on the frame any enabled device pressed the button.
	/// </summary>
	public static bool GetButtonDown(ButtonType button) {
		Poll();
		foreach(InputDevice device in inputDevices) {
			if(device.GetButtonDown(button)) {
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// The direction any enabled device pushed this frame, else None.
	/// </summary>
	public static SelectDirection selectDirection {
		get {
			Poll();
			foreach(InputDevice device in inputDevices) {
				if(device.selectDirection != SelectDirection.None) {
					return device.selectDirection;
				}
			}
			return SelectDirection.None;
		}
	}

	/// <summary>
	/// A new scene starts from the keyboard alone; the pads plugged in are added on the first poll.
	/// </summary>
	void Awake() {
		inputDevices = new List<InputDevice> { new InputDevice(InputDeviceConfig.keyboard, "Keyboard", 0) };
		activeDevice = inputDevices[0];
		useDisabledDevices = false;
		polledFrame = -1;
	}

	void Update() {
		Poll();
	}

	private static void Poll() {
		if(polledFrame == Time.frameCount) {
			return;
		}
		polledFrame = Time.frameCount;

		string[] names = Input.GetJoystickNames();
		foreach(InputDevice device in inputDevices.ToArray()) {
			if(device.joystickNumber > 0 && (device.joystickNumber > names.Length || names[device.joystickNumber - 1] != device.displayName)) {
				inputDevices.Remove(device);
				Debug.Log(Console.Format(ConsoleMessageType.Input, "Device removed: {0}", device));
				if(OnDeviceRemoved != null) {
					OnDeviceRemoved(device);
				}
				if(device == activeDevice) {
					SetActiveDevice(inputDevices[0]);
				}
			}
		}
		for(int i = 0; i < names.Length; i++) {
			if(names[i] != "" && !inputDevices.Exists(d => d.joystickNumber == i + 1)) {
				InputDevice device = new InputDevice(InputDeviceConfig.gamepad, names[i], i + 1);
				inputDevices.Add(device);
				Debug.Log(Console.Format(ConsoleMessageType.Input, "Device added: {0}", device));
				if(OnDeviceAdded != null) {
					OnDeviceAdded(device);
				}
			}
		}

		foreach(InputDevice device in inputDevices) {
			device.UpdateSelectDirection();
			if(device != activeDevice && (device.GetButtonDown((ButtonType)(-1)) || device.selectDirection != SelectDirection.None)) {
				SetActiveDevice(device);
			}
		}
	}

	private static void SetActiveDevice(InputDevice device) {
		activeDevice = device;
		if(OnActiveDeviceChanged != null) {
			OnActiveDeviceChanged(device);
		}
	}
}
