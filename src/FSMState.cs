using UnityEngine;

/// <summary>
/// A state of an FSM: a component on the FSM's object while it is the current state.
/// </summary>
public class FSMState : MonoBehaviour {

	public FSM fsm;

	public virtual void Enter(FSMState previousState) {
	}

	public virtual void Exit(FSMState nextState) {
	}
}
