using UnityEngine;

/// <summary>
/// The vehicle's looks: where boost beams end.
/// </summary>
public class VehicleGraphics : MonoBehaviour {

	public Transform boostParent;
}
