/// <summary>
/// Seven camera modes; Normal is zero and therefore the default.
/// </summary>
public enum VehicleCameraModeType {
    Normal,
	Start,
	Ego,
	Far,
	Orbit,
	External,
	Top,
}
