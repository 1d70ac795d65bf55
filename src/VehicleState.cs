/// <summary>
/// Three vehicle states; Car is zero and therefore the default.
/// </summary>
public enum VehicleState {
    Car,
    Bird,
    Freeze,
}
