/*
 * Sits on a spawned goal object and raises events that CollectorGameModeServer handles. On Start
 * it registers itself as GameMode.lastSpawnedTarget, which the client uses as the compass target,
 * and becomes ready. Its trigger callbacks act only on the server or when disconnected. A vehicle
 * chassis touching a ready goal raises CollectTriggerEnter with that vehicle's player.
 */
using UnityEngine;
using uLink;
using Network = uLink.Network;
using NetworkPeerType = uLink.NetworkPeerType;

public class CollectorGoal : uLink.MonoBehaviour
{
    public GameObject activateObject;
	
	/// <summary>
	/// Collect events fire only while this is true; it is set in Start and by the gate-activation
	/// path.
	/// </summary>
	bool ready = false;
	
    void Start ()
    {
		GameMode.lastSpawnedTarget = transform;
		
		ready = true;
        activateObject.SetActive(true);
	}

	[RPC]
	public void PrepareForDestroy_RPC()
	{
		// Each emitter is unparented, so it outlives the goal. Emission stops, and autodestruct
		// lets the emitter remove itself once its remaining particles die out.
		ParticleEmitter[] emitters = GetComponentsInChildren<ParticleEmitter>();
		foreach(ParticleEmitter emitter in emitters)
		{
			emitter.transform.parent = null;
			emitter.emit = false;
			emitter.GetComponent<ParticleAnimator>().autodestruct = true;
		}
	}
	
	void OnActivateTriggerEnter(Collider collider)
	{
		// Pure clients return early, so only the authoritative side raises goal events.
		if(Network.peerType!=NetworkPeerType.Disconnected && Network.peerType!=NetworkPeerType.Server)
			return;
		
		// This applies only while the goal is not ready and the collider's physics root is the
		// track gate object.
		if(!ready && collider.PhysicsRoot().gameObject==Track.gate.gameObject)
		{
            ready = true;
            activateObject.SetActive(true); 
            if(ActivateTriggerEnter!=null)
				ActivateTriggerEnter(this);            
        }
    }
    
    public delegate void GoalTriggerEvent(CollectorGoal goal, Player player);
    

	public event GoalTriggerEvent CollectTriggerEnter;
    public event System.Action<CollectorGoal> ActivateTriggerEnter;

    void OnTriggerEnter (Collider collider)
    {
		if(Network.peerType!=NetworkPeerType.Disconnected && Network.peerType!=NetworkPeerType.Server)
			return;
		
		if (ready && collider.CompareTag("VehicleChassis"))
        {
            // The owning player is read from the Vehicle on the root of the chassis's transform.
            Player player = collider.transform.root.GetComponent<Vehicle>().player;
            if (CollectTriggerEnter!=null)
                CollectTriggerEnter(this, player);
            
        }
    }
}
