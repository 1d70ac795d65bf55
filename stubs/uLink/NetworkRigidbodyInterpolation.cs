// Stand-in for uLink's rigidbody interpolation script: it smooths a rigidbody between the states
// other peers send. No states travel between processes yet, so its buffer stays empty.
using UnityEngine;

public class NetworkRigidbodyInterpolation : MonoBehaviour
{
	public void ClearBuffer() { }
}
