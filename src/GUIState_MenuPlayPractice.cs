/// <summary>
/// Practice menu with back to the play menu. Drive and Fly first show an unfinished-tracks warning,
/// then on close set the static wingsEnabled flag of GUIState_MenuPlayPracticeTracks (false for
/// Drive, true for Fly) and switch to that state. Learn opens the tutorial picker, and Build starts
/// a local Free-mode game through GUIState_MenuEnterRace.
/// </summary>
public class GUIState_MenuPlayPractice : GUIState
{
	public override void OnEnterState(ObjectFSMState previousState)
	{
		SetBackAction<GUIState_MenuPlay>();
		base.OnEnterState(previousState);
	}
	
	public override void OnExitState(ObjectFSMState nextState)
	{
		base.OnExitState(nextState);
	}
	
	[Signal]
	void OnButtonPressed_Learn()
	{
		fsm.SetState<GUIState_MenuPlayLearn>();
	}
	
	[Signal]
	void OnButtonPressed_Drive()
	{
		var dlg = Display.gui.ShowDialogFromPrefab(Display.gui.notificationDialogPrefab);
		dlg.GetComponent<NotificationDialog>().infoText.staticText = "Warning: This part of the game is not finished, the tracks are NOT final at all.";
		dlg.OnClose += () => {
			// Set before the state change so the flag is already in place when the tracks state is
			// entered.
			GUIState_MenuPlayPracticeTracks.wingsEnabled = false;
		fsm.SetState<GUIState_MenuPlayPracticeTracks>();
		};	
	}
	
	[Signal]
	void OnButtonPressed_Fly()
	{
		var dlg = Display.gui.ShowDialogFromPrefab(Display.gui.notificationDialogPrefab);
		dlg.GetComponent<NotificationDialog>().infoText.staticText = "Warning: This part of the game is not finished, the tracks are NOT final at all.";
		dlg.OnClose += () => {
			GUIState_MenuPlayPracticeTracks.wingsEnabled = true;
			fsm.SetState<GUIState_MenuPlayPracticeTracks>();
		};	
	}

	[Signal]
	void OnButtonPressed_Build()
	{
		var state = Display.gui.fsm.SetState<GUIState_MenuEnterRace>();
		state.StartCoroutine(state.StartLocal_Coroutine());
	}	
}
