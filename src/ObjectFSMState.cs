using UnityEngine;

/// <summary>
/// A screen of an ObjectFSM: a child object that is active only while it is the current state.
/// </summary>
public class ObjectFSMState : MonoBehaviour {

	public ObjectFSM fsm;

	public virtual void OnEnterState(ObjectFSMState previousState) {
	}

	public virtual void OnExitState(ObjectFSMState nextState) {
	}
}
