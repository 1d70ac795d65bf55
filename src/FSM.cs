using UnityEngine;

/// <summary>
/// Runs one state at a time as a component on this object; a new state is added (its Awake runs),
/// the old one exits, no longer updates and is destroyed at the end of the frame, then the new one enters.
/// </summary>
public class FSM : MonoBehaviour {

	public FSMState currentState { get; private set; }

	private float stateStartTime;

	/// <summary>
	/// Seconds since the current state was entered.
	/// </summary>
	public float stateTime {
		get { return Time.time - stateStartTime; }
	}

	public T SetState<T>() where T : FSMState {
		return SetState(typeof(T)) as T;
	}

	/// <summary>
	/// Only the type of the given state is used; the new state is added to this object.
	/// </summary>
	public FSMState SetState(FSMState state) {
		return SetState(state.GetType());
	}

	public FSMState SetState(System.Type stateType) {
		FSMState previousState = currentState;
		FSMState nextState = gameObject.AddComponent(stateType) as FSMState;
		nextState.fsm = this;

		if(previousState) {
			previousState.Exit(nextState);
			previousState.enabled = false;
			Destroy(previousState);
		}

		currentState = nextState;
		stateStartTime = Time.time;
		nextState.Enter(previousState);
		return nextState;
	}

	public void ClearState() {
		if(currentState) {
			currentState.Exit(null);
			currentState.enabled = false;
			Destroy(currentState);
		}
		currentState = null;
	}
}
