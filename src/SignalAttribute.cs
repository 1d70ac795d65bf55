/// <summary>
/// Marks a method that a Signal may call.
/// </summary>
[System.AttributeUsage(System.AttributeTargets.Method)]
public class SignalAttribute : System.Attribute {
}
