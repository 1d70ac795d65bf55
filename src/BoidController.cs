using UnityEngine;

/// <summary>
/// Looked up by Display; nothing reads it.
/// </summary>
public class BoidController : MonoBehaviour {
}
