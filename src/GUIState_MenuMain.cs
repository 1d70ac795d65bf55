/*
 * Root menu state. Entering it cleans up any game, plays the menu track and makes the back button
 * open a quit confirmation. The Signal-marked handlers move to the play menu or open the settings,
 * credits and help dialogs, and in the editor the E key opens the track editor.
 */
using UnityEngine;

public class GUIState_MenuMain : GUIState
{
	public override void OnEnterState(ObjectFSMState previousState)
	{
		base.OnEnterState(previousState);
		
		// No buttons passed, so MenuBack opens the quit dialog.
		SetBackAction(OnQuitButtonPressed);
		
		Game.stateManager.CleanupAndMenu();
		Music.player.PlayMenuTrack();
	}
	
	public override void OnExitState(ObjectFSMState nextState)
	{
		base.OnExitState(nextState);
	}
	
	public override void Update()
	{
		base.Update();
		
		if(Application.isEditor && Input.GetKeyDown(KeyCode.E))
		{
			fsm.SetState<GUIState_TrackEditor>();
		}
	}
	
	[Signal]
	void OnPlayButtonPressed()
	{
		fsm.SetState<GUIState_MenuPlay>();
	}
	
	[Signal]
	void OnSettingsButtonPressed()
	{
		Display.gui.ShowDialogFromPrefab(Display.gui.settingsDialogPrefab);
	}
	
	[Signal]
	void OnCreditsButtonPressed()
	{
		Display.gui.ShowDialogFromPrefab(Display.gui.creditsDialogPrefab);
	}
	
	[Signal]
	void OnHelpButtonPressed()
	{
		Display.gui.ShowDialogFromPrefab(Display.gui.helpDialogPrefab);
	}
	
	[Signal]
	void OnQuitButtonPressed()
	{
		var dialog = Display.gui.ShowTwoOptionsDialog();
		dialog.infoText.stringId = "menumain/quit_dialog/text";
		dialog.OnButton1Pressed += () =>
		{
			// Only the first option quits; the second has an empty handler.
			Application.Quit();
		};
		dialog.OnButton2Pressed += () => { };
	}
}
