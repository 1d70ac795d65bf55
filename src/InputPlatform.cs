/// <summary>
/// Platform flags where All is -1, which has every bit set and so includes each platform flag.
/// </summary>
[System.Flags]
public enum InputPlatform {
	All = -1,
	Windows = 1,
	Mac = 2,
	Linux = 4,
	Touch = 8
}
