/// <summary>
/// Four axis identifiers; Horizontal is zero and so the default.
/// </summary>
public enum AxisType {
    Horizontal,
    Vertical,
    Axis3,
    Axis4,
}
