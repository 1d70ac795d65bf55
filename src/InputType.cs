/// <summary>
/// Three input sources, Keyboard, Joystick and Touch, numbered 0 to 2.
/// </summary>
public enum InputType {
	Keyboard,
	Joystick, 
	Touch
}
