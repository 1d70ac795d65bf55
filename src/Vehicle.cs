/*
 * Sits at the root of a networked vehicle and keeps its state (Freeze, Car or Bird), swapping in a
 * matching state component whenever that state changes. SetStatus decides whether a change is
 * applied locally or broadcast over uLink, and SetVehicleState_RPC carries it out on each peer and
 * then raises OnStateChange. Physics collisions are sorted into CollisionEnter or CollisionStay
 * events by comparing their contacts with the previous call. Init ties the vehicle to its Player
 * and respawns it at the first track element, called from Start for a test player or from network
 * instantiation.
 */
using UnityEngine;
using System.Collections;
using uLink;

/// <summary>
/// Vehicle defines the vehicle and manages the different physics vehicle
/// types. Physics and functionality are kept in their respective component scripting.
/// </summary>
public class Vehicle : uLink.MonoBehaviour {

    public delegate void CollisionEvent(Collision collision);
    public delegate void StatusChangeEvent(VehicleState newState);

    public Player player { get; private set; }
    public Player testPlayer;
    public bool isSimpleServerObject = false;
    public VehicleState currentState { get; private set; }
    UnityEngine.MonoBehaviour currentStateBehaviour;
    public VehicleType type;

    public event CollisionEvent CollisionEnter;
    public event CollisionEvent CollisionStay;
    public event StatusChangeEvent OnStateChange;

    public bool controlsEnabled = true;
    public bool wingsEnabled = true;
    public float statusTime = 0;
    public float width = 3.7f;
    public bool debugForceWingsActive = false;

    VehicleCamera _vehicleCamera;
    /// <summary>
    /// Fetched lazily; Unity's null test on a destroyed component makes the getter look it up
    /// again.
    /// </summary>
    public VehicleCamera vehicleCamera {
        get {
            if(!_vehicleCamera)
                _vehicleCamera = GetComponent<VehicleCamera>();
            return _vehicleCamera;
        }
    }

    void Awake() {
        currentState = VehicleState.Freeze;
        if(testPlayer) {
            player = testPlayer;
        }
    }

    /// <summary>
    /// Runs as a coroutine: the first SetStatus builds the Freeze component, and only a test
    /// vehicle moves on to Car one frame later.
    /// </summary>
    System.Collections.IEnumerator Start(){
        if(testPlayer) {
            Init(testPlayer);
        }
        SetStatus(currentState);
        yield return 0;
        if(testPlayer) {
            SetStatus(VehicleState.Car);
            Display.cameraManager.ShowMainCamera(false);
        }
    }

    private void uLink_OnNetworkInstantiate(uLink.NetworkMessageInfo messageInfo) {
        // The owner is found from a NetworkViewID read from the instantiation's initial data, so
        // the spawning peer must write it there.
        uLink.NetworkViewID id = networkView.initialData.Read<uLink.NetworkViewID>();
        Player player = Game.playerManager.GetPlayer(id);
        Init(player);
    }

    private void uLink_OnPlayerConnected(uLink.NetworkPlayer player) {
        // Sends the current state only to the newly connected player, so a late joiner builds the
        // same state component.
        networkView.RPC("SetVehicleState_RPC", player, currentState);
    }

    public void Init(Player newPlayer) {
        player = newPlayer;
        player.vehicle = this;
        gameObject.name = "Vehicle";
        if(player.localId != -1)
            gameObject.name += " - localId=" + player.localId;
        else
            gameObject.name += " - Remote";
        GetComponent<VehicleRespawner>().Respawn(Track.manager.firstElement);
        player.SendAvatarSpawnEvent();
    }

    void OnDestroy() {
        if(!player)
            return;
        player.vehicle = null;
        player.SendAvatarDestroyEvent();
    }

    ContactPoint[] previousContacts;

    private void OnCollisionEnter(Collision collision) {
        CollisionCheck(collision);
    }

    private void OnCollisionStay(Collision collision) {
        CollisionCheck(collision);
    }

    private void OnCollisionExit(Collision collision) {
    }

    void CollisionCheck(Collision collision) {
        //after got new collision resolver
        // loop through all contacts, check if previous contacts contain same contact points
        // if any new contact point is found, then dispatch OnEnter
        // if a contact was lost do nothing (should never be the case for vehicle, except the force wheels)
        bool newContact = false;
        if(previousContacts == null) {
            newContact = true;
        } else {
            foreach(ContactPoint p in collision.contacts) {
                bool found = false;
                for(int i = 0; i < previousContacts.Length; i++) {
                    if(previousContacts[i].thisCollider == p.thisCollider) {
                        // A contact counts as already known when the same own collider touches the
                        // same other collider, or touches any collider whose root has a
                        // TrackElement while the previous one did too, so sliding from one track
                        // piece onto the next is not a new hit.
                        if(previousContacts[i].otherCollider == p.otherCollider || previousContacts[i].otherCollider && previousContacts[i].otherCollider.transform.root.GetComponent<TrackElement>() && p.otherCollider && p.otherCollider.transform.root.GetComponent<TrackElement>()) {
                            found = true;
                            break;
                        }
                    }
                }
                if(found)
                    continue;

                // always ignore wheel collisions
                if(p.thisCollider.GetComponent<WheelCollider>() || p.otherCollider.GetComponent<WheelCollider>())
                    continue;

                // One unmatched, non-wheel contact is enough to turn the whole call into an enter
                // event.
                newContact = true;
                break;
            }
        }

        // if new contact; dispatch enter, else dispatch stay
        if(newContact) {
            if(CollisionEnter != null)
                CollisionEnter(collision);
        } else {
            if(CollisionStay != null)
                CollisionStay(collision);
        }

        // Stored for every collision, so the next call compares against whichever collision was
        // reported last.
        previousContacts = collision.contacts;
    }

    void Update() {
        if(debugForceWingsActive && currentState != VehicleState.Bird) {
            SetStatus(VehicleState.Bird);
        }
    }

    public void SetStatus(VehicleState newState) {
        if(debugForceWingsActive && currentState == VehicleState.Bird)
            return;
        if(uLink.Network.peerType == uLink.NetworkPeerType.Disconnected) {
            SetVehicleState_RPC(newState);
        } else {
            // Only an owner with authority or the server broadcasts; the RPC also reaches this
            // peer, and any other connected peer leaves the request unapplied.
            if(networkView.hasAuthority && networkView.isMine || uLink.Network.isServer) {
                networkView.RPC("SetVehicleState_RPC", uLink.RPCMode.All, newState);
                return;
            }
        }
}

    [UnityEngine.RPC]
    protected void SetVehicleState_RPC(VehicleState newStatusInt) {
        var newStatus = newStatusInt;

        // Repeating the current state is ignored only once its component exists, which lets
        // Start's first call build the Freeze component.
        if(newStatus == currentState && currentStateBehaviour)
            return;
        if(currentStateBehaviour)
            Destroy(currentStateBehaviour);
        if(!isSimpleServerObject) {
            if(newStatus == VehicleState.Freeze)
                currentStateBehaviour = gameObject.AddComponent<VehicleStateFreeze>();
            if(newStatus == VehicleState.Car)
                currentStateBehaviour = gameObject.AddComponent<VehicleStateCar>();
            if(newStatus == VehicleState.Bird)
                currentStateBehaviour = gameObject.AddComponent<VehicleStateBird>();
        }
        // Handlers run before currentState is updated, so reading vehicle.currentState inside them
        // still gives the old state.
        if(OnStateChange != null)
            OnStateChange(newStatus);
        currentState = newStatus;
        statusTime = Time.time;
    }
}
