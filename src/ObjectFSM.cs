using UnityEngine;
using System;

/// <summary>
/// Switches between the screens below this object: only the current screen's object is active.
/// The first screen found under this object is entered on Start.
/// </summary>
public class ObjectFSM : MonoBehaviour {

	public ObjectFSMState currentState { get; private set; }

	private ObjectFSMState[] states;

	void Awake() {
		states = GetComponentsInChildren<ObjectFSMState>(true);
		foreach(ObjectFSMState state in states) {
			state.fsm = this;
			state.gameObject.SetActive(false);
		}
	}

	void Start() {
		if(currentState == null && states.Length > 0) {
			SetState(states[0].GetType());
		}
	}

	/// <summary>
	/// The callback gets the new screen once it has entered.
	/// </summary>
	public T SetState<T>(Action<ObjectFSMState> onEntered = null) where T : ObjectFSMState {
		T state = SetState(typeof(T)) as T;
		if(onEntered != null && state) {
			onEntered(state);
		}
		return state;
	}

	/// <summary>
	/// Entering the current screen again exits and re-enters it.
	/// </summary>
	public ObjectFSMState SetState(Type stateType) {
		ObjectFSMState nextState = Array.Find(states, s => s.GetType() == stateType);
		if(nextState == null) {
			Debug.LogError(Console.Format(ConsoleMessageType.Gui, "No screen of type {0}", stateType));
			return null;
		}

		ObjectFSMState previousState = currentState;
		if(previousState) {
			previousState.OnExitState(nextState);
			previousState.gameObject.SetActive(false);
		}

		currentState = nextState;
		nextState.gameObject.SetActive(true);
		nextState.OnEnterState(previousState);
		return nextState;
	}
}
