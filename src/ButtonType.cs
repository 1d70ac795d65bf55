/// <summary>
/// Button flags with one power of two per button, so several buttons combine into one value; None
/// is zero.
/// </summary>
[System.Flags]
public enum ButtonType
{
	None = 0,
	Accelerate = 1,
	Brake = 2,
	Fly = 4,
	Respawn = 8,
	Camera = 16,
	MenuOk = 32,
	MenuBack = 64,
	MenuPause = 128,
	Screenshot = 256,
}
