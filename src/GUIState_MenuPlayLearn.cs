/// <summary>
/// Tutorial picker whose back button leads to the practice menu; each handler switches the GUI FSM
/// to GUIState_MenuEnterRace and starts the tutorial coroutine on the returned state with the
/// Drive, Fly or Build type.
/// </summary>
public class GUIState_MenuPlayLearn : GUIState
{
	public override void OnEnterState(ObjectFSMState previousState)
	{
		SetBackAction<GUIState_MenuPlayPractice>();
		base.OnEnterState(previousState);
	}
	
	public override void OnExitState(ObjectFSMState nextState)
	{
		base.OnExitState(nextState);
	}
	
	[Signal]
	void OnButtonPressed_Drive()
	{
		var state = Display.gui.fsm.SetState<GUIState_MenuEnterRace>();
		state.StartCoroutine(state.StartTutorial_Coroutine(TutorialType.Drive));
	}
	
	[Signal]
	void OnButtonPressed_Fly()
	{
		var state = Display.gui.fsm.SetState<GUIState_MenuEnterRace>();
		state.StartCoroutine(state.StartTutorial_Coroutine(TutorialType.Fly));	
	}

	[Signal]
	void OnButtonPressed_Build()
	{
		var state = Display.gui.fsm.SetState<GUIState_MenuEnterRace>();
		state.StartCoroutine(state.StartTutorial_Coroutine(TutorialType.Build));	

	}	
}
