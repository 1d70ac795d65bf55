/// <summary>
/// LAN screen: host a game on this machine or join one by its address; back returns to the play
/// menu.
/// </summary>
public class GUIState_MenuPlayLan : GUIState
{
	public override void OnEnterState(ObjectFSMState previousState)
	{
		SetBackAction<GUIState_MenuPlay>();
		base.OnEnterState(previousState);
	}
	
	[Signal]
	void OnButtonPressed_Host()
	{
		var state = Display.gui.fsm.SetState<GUIState_MenuEnterRace>();
		state.StartCoroutine(state.StartLan_Coroutine());
	}
	
	[Signal]
	void OnButtonPressed_Join()
	{
		Display.gui.ShowDialogFromPrefab(Display.gui.joinIpDialogPrefab);
	}
}
