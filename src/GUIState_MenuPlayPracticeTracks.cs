using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Practice track list: one button per track with the medal won on it; a button starts a practice
/// race on that track. Back returns to the practice screen.
/// </summary>
public class GUIState_MenuPlayPracticeTracks : GUIState
{
	/// <summary>
	/// Set by the practice screen before it enters this one.
	/// </summary>
	public static bool wingsEnabled;

	public GameObject trackButtonPrefab;

	List<GUIItem> trackButtons = new List<GUIItem>();

	public override void OnEnterState(ObjectFSMState previousState)
	{
		SetBackAction<GUIState_MenuPlayPractice>();
		if(trackButtons.Count == 0)
			CreateTrackButtons();

		// Medals are shown afresh each time, as a race may have won one.
		foreach(GUIItem button in trackButtons)
		{
			MedalType medal = BestTimes.GetMedal(button.name);
			button.contentSprite.gameObject.SetActive(medal != MedalType.None);
			button.contentSprite.SetSprite("icon_medal_" + (int)medal);
		}
		base.OnEnterState(previousState);
	}

	void CreateTrackButtons()
	{
		foreach(string trackName in TrackLoadManager.GetTrackNames())
		{
			GUIItem button = (Instantiate(trackButtonPrefab) as GameObject).GetComponent<GUIItem>();
			button.name = trackName;
			button.transform.parent = transform;
			button.transform.localPosition = new Vector3(0, -GUICamera.PixelsToGUI(trackButtons.Count * 32), 0);
			button.contentText.text = trackName;
			button.pressedSignal.target = gameObject;
			button.pressedSignal.method = "OnButtonPressed_Track";

			// Linked top to bottom in the order of the list.
			if(trackButtons.Count > 0)
			{
				button.nextItemUp = trackButtons[trackButtons.Count - 1];
				button.nextItemUp.nextItemDown = button;
			}
			trackButtons.Add(button);
		}

		if(trackButtons.Count > 0)
			defaultSelectedItem = trackButtons[0];
	}

	[Signal]
	void OnButtonPressed_Track(GUIItem item)
	{
		string trackName = item.name;
		Game.stateManager.CleanupAndStart(() => {
			Game.gameModeManager.SetGameMode(GameModeType.Practice);
			Game.gameModeManager.currentMode.vehicleWingsEnabled = wingsEnabled;
			TrackLoadManager.LoadFromResources(trackName);
			var state = Display.gui.fsm.SetState<GUIState_MenuEnterRace>();
			state.StartCoroutine(state.StartPractice_Coroutine());
		});
	}
}
