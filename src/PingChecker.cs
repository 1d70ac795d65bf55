using UnityEngine;

/// <summary>
/// Looked up by Game; nothing reads it.
/// </summary>
public class PingChecker : MonoBehaviour {
}
