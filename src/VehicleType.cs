/// <summary>
/// Only one vehicle type exists: Default, with value 0.
/// </summary>
public enum VehicleType {
	Default,
}
