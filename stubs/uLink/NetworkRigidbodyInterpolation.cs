// Stand-in for uLink's rigidbody interpolation script: the owner of the object sends its
// rigidbody's state to the other peers ten times a second, and they take each state as it comes
// (the physics moves the body on between states), so nothing is buffered.
using UnityEngine;

public class NetworkRigidbodyInterpolation : uLink.MonoBehaviour
{
	const float SendInterval = 0.1f;
	float nextSend;

	public void ClearBuffer() { }

	void FixedUpdate()
	{
		if (uLink.Network.status != uLink.NetworkStatus.Connected || !networkView.isMine || Time.time < nextSend)
			return;
		nextSend = Time.time + SendInterval;
		networkView.RPC("State_RPC", uLink.RPCMode.Others, transform.position, transform.rotation, rigidbody.velocity, rigidbody.angularVelocity);
	}

	[RPC]
	void State_RPC(Vector3 position, Quaternion rotation, Vector3 velocity, Vector3 angularVelocity)
	{
		transform.position = position;
		transform.rotation = rotation;
		rigidbody.velocity = velocity;
		rigidbody.angularVelocity = angularVelocity;
	}
}
