/*
 * Checks two state machines: FSM calls Exit on the old state with the new one and Enter on the new
 * state with the previous one, then resets stateTime. ObjectFSM treats child objects as screens:
 * after a frame only the first is active, and a switch deactivates the old screen, runs
 * OnEnterState and then the callback.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class StateMachineTests
{
	/// <summary>
	/// Static so the nested state classes can log to it; xUnit builds a new instance per test, so
	/// the constructor clears it before each one.
	/// </summary>
	static List<string> calls = new List<string>();

	class StateA : FSMState
	{
		public override void Enter(FSMState previousState) { calls.Add("enter A"); }
		public override void Exit(FSMState nextState) { calls.Add("exit A to " + nextState.GetType().Name); }
	}

	class StateB : FSMState
	{
		public override void Enter(FSMState previousState) { calls.Add("enter B from " + previousState.GetType().Name); }
	}

	class ScreenA : ObjectFSMState { }

	class ScreenB : ObjectFSMState
	{
		public override void OnEnterState(ObjectFSMState previousState) { calls.Add("screen B from " + previousState.GetType().Name); }
	}

	public StateMachineTests()
	{
		EngineStandIn.Reset();
		calls.Clear();
	}

	[Fact]
	public void StateChangeExitsTheOldStateEntersTheNewAndRestartsStateTime()
	{
		FSM fsm = new GameObject("StateManager").AddComponent<FSM>();
		StateA a = fsm.SetState<StateA>();
		EngineStandIn.Frame(0.5f);
		Assert.Equal(0.5f, fsm.stateTime, 3);

		StateB b = fsm.SetState<StateB>();

		Assert.Same(b, fsm.currentState);
		Assert.Equal(0f, fsm.stateTime);
		Assert.Equal(new[] { "enter A", "exit A to StateB", "enter B from StateA" }, calls);
		EngineStandIn.Frame(0.1f);
		// The old state is gone once a frame has passed, so Unity's overloaded equality reports it
		// as null.
		Assert.True(a == null);
	}

	[Fact]
	public void ScreenChangeDeactivatesTheOldScreenAndRunsTheCallbackOnTheNew()
	{
		GameObject gui = new GameObject("GUI");
		GameObject first = new GameObject("ScreenA", typeof(ScreenA));
		GameObject second = new GameObject("ScreenB", typeof(ScreenB));
		first.transform.parent = gui.transform;
		second.transform.parent = gui.transform;
		ObjectFSM fsm = gui.AddComponent<ObjectFSM>();
		// Lets ObjectFSM start up and pick its first screen.
		EngineStandIn.Frame(0.1f);
		Assert.True(first.activeSelf);
		Assert.False(second.activeSelf);

		fsm.SetState<ScreenB>(screen => calls.Add("callback " + screen.name + " active " + screen.gameObject.activeSelf));

		Assert.False(first.activeSelf);
		Assert.Same(second.GetComponent<ScreenB>(), fsm.currentState);
		// OnEnterState runs before the callback, and the screen is already active when the
		// callback sees it.
		Assert.Equal(new[] { "screen B from ScreenA", "callback ScreenB active True" }, calls);
	}
}
