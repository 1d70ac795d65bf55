/// <summary>
/// Play menu hub: back returns to the main menu, and each Signal-marked handler switches the FSM to
/// the practice, online, LAN or splitscreen menu state.
/// </summary>
public class GUIState_MenuPlay : GUIState
{
	public override void OnEnterState(ObjectFSMState previousState)
	{
		SetBackAction<GUIState_MenuMain>();
		base.OnEnterState(previousState);
	}
	
	public override void OnExitState(ObjectFSMState nextState)
	{
		base.OnExitState(nextState);
	}
	
	[Signal]
	void OnButtonPressed_Practice()
	{
		fsm.SetState<GUIState_MenuPlayPractice>();
	}
	
	[Signal]
	void OnButtonPressed_Online()
	{
		fsm.SetState<GUIState_MenuPlayOnline>();
	}
	
	[Signal]
	void OnButtonPressed_Lan()
	{
		fsm.SetState<GUIState_MenuPlayLan>();
	}
	
	[Signal]
	void OnButtonPressed_Splitscreen()
	{
		fsm.SetState<GUIState_MenuPlaySplitscreen>();
	}	
}
