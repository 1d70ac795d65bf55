using UnityEngine;
using System.Collections;

/// <summary>
/// The Vehicle Collector is usually the rigidbody and warps the movement
/// from the objects container. This is done due to physics limitations
/// that constrain the way the movement can be handled within Unity.
/// </summary>
public class VehicleCollector : uLink.MonoBehaviour {

    public bool collectorActivated { get; private set; }
    float life;

    public event System.Action<float> OnUpdateCycle;
    public event System.Action<float> OnStartCycle;
    public event System.Action OnEndCycle;

    Vehicle vehicle;
    Color startColor;

    void Awake() {
        vehicle = GetComponent<Vehicle>();
        vehicle.OnStateChange += OnStateChange;
    }

    void OnDestroy() {
        vehicle.OnStateChange -= OnStateChange;
    }

    IEnumerator Cycle(float newLife = 1) {
        life = newLife;
        // The life value is never lowered in this class, so the cycle ends only when another call
        // sets it to zero.
        while(life > 0) {
            yield return 0;
        }
        // Clients never deactivate by themselves; they wait for the server's message.
        if(!uLink.Network.isClient) {
            Deactivate();
        }
        yield break;
    }

    private void uLink_OnPlayerConnected(uLink.NetworkPlayer player) {
        // A player who joins late is sent the current active flag and remaining life.
        networkView.RPC("SetCollectState_RPC", player, collectorActivated, life);
    }

    void Update() {
    }

    void OnStateChange(VehicleState newState) {
        // only do things on client and listen server for this message
        if(uLink.Network.isClient)
            return;

        if(newState == VehicleState.Freeze)
            Deactivate();
    }

    public void Activate() {
        if(uLink.Network.isClient)
            throw new UnityException("Don't do this on client");

        if(uLink.Network.peerType == uLink.NetworkPeerType.Server) {
            GetComponent<uLink.NetworkView>().RPC("SetCollectState_RPC", uLink.RPCMode.All, true, 1f);
        } else if(uLink.Network.peerType == uLink.NetworkPeerType.Disconnected) {
            SetCollectState_RPC(true, 1f);
        }
    }

    public void Deactivate() {
        if(uLink.Network.isClient)
            throw new UnityException("Don't do this on client");

        if(uLink.Network.peerType == uLink.NetworkPeerType.Server) {
            GetComponent<uLink.NetworkView>().RPC("SetCollectState_RPC", uLink.RPCMode.All, false, 0f);
        } else if(uLink.Network.peerType == uLink.NetworkPeerType.Disconnected) {
            SetCollectState_RPC(false, 0f);
        }
    }
    
    [RPC]
    void SetCollectState_RPC(bool newActive, float newLife) {
        // this runs on both client and server
        StopAllCoroutines();
        if(newActive) {
            StartCoroutine(Cycle(newLife));
            if(OnStartCycle != null)
                OnStartCycle(newLife);
        } else {
            life = 0;
            // End is reported only when the collector was active, so repeated deactivation fires
            // it once.
            if(collectorActivated && OnEndCycle != null)
                OnEndCycle();
        }
        collectorActivated = newActive;
    }
}
