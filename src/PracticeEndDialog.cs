/*
 * At the end of a practice run, shows the time and its differences from the gold, silver and
 * bronze medal times. The player can then return to the track menu, restart for all players, or
 * load the next track while keeping the game mode and wings setting.
 */
using UnityEngine;
using System;

public class PracticeEndDialog : MonoBehaviour {
    public LocalizedText goldText, silverText, bronzeText, timeText, messageText, nextText;
    public GameObject menuObject;

    /// <summary>
    /// Set in Start. When it is null there is no next track, and Next then behaves like Menu.
    /// </summary>
    string nextTrack;

    [Signal] void OnItemPressed_Menu() {
		GetComponent<Dialog>().Close();
		
		// Leaves the game and switches to the practice track list once leaving is done.
		Display.gui.fsm.SetState<GUIState_RaceLeave>().OnGameLeft = new System.Action(() => {
			Display.gui.fsm.SetState<GUIState_MenuPlayPracticeTracks>();
		});
	}

    [Signal]
    void OnItemPressed_Restart()
    {
        GetComponent<Dialog>().Close();

        (Game.gameModeManager.currentMode.server as PracticeGameModeServer).RestartRoundAllPlayers();
    }

    [Signal]
    void OnItemPressed_Next()
    {
        GetComponent<Dialog>().Close();
        
        if(nextTrack != null) {
            // Read before cleanup and restored in the callback, so the wings setting carries over
            // to the next track.
            bool wings = Game.gameModeManager.currentMode.vehicleWingsEnabled;
            
            Game.stateManager.CleanupAndStart_KeepGameMode(() => {
                Game.gameModeManager.currentMode.vehicleWingsEnabled = wings;
                TrackLoadManager.LoadFromResources(nextTrack);
            });
        } else {
            OnItemPressed_Menu();
        }
    }

    void Start()
    {
        PracticeGameModeServer gameMode = Game.gameModeManager.currentMode.GetComponent<PracticeGameModeServer>();
        TrackData track = TrackLoadManager.GetLoadedTrack();
        
        // On a new personal best the stored best time is shown, otherwise this run's end time.
        float time = gameMode.isBestTime ? BestTimes.GetBestTime() : gameMode.currentRaceEndTime;

        // medalTimes runs from bronze at index 0 to gold at index 2. For example, a time of 62.0
        // against a gold time of 60.0 gives a difference of 2.0.
        goldText.staticText = StringUtils.GetTimeDiffString(time - track.medalTimes[2]);
        silverText.staticText = StringUtils.GetTimeDiffString(time - track.medalTimes[1]);
        bronzeText.staticText = StringUtils.GetTimeDiffString(time - track.medalTimes[0]);

        timeText.staticText = StringUtils.GetTimeString(time);

        messageText.stringId = (gameMode.isBestTime ? "dialog/practiceend/new_personal_best" : "dialog/practiceend/race_time");

        nextTrack = TrackLoadManager.GetNextTrackName();
        // On the last track, the Next button reads "menu" and the separate menu item is removed.
        if(nextTrack == null) {
            nextText.staticText = "menu";
            Destroy(menuObject);
        }
    }
}
