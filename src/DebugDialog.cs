/*
 * A debug dialog: it resets progress (Steam stats and best times), adds a local player, and sets
 * random scores. Back closes it.
 */
using UnityEngine;
using System.Collections.Generic;

public class DebugDialog : MonoBehaviour {
	void Update() {
		if (InputManager.GetButtonDown(ButtonType.MenuBack))
			GetComponent<Dialog>().Close();
	}
	
	[Signal]
	void OnResetProgress() {
		// Clear Steamworks achievements
		if (Steamworks.Initialized)
			Steamworks.SteamInterface.Stats.ResetAllStats(true);

        BestTimes.RemoveAll();
	}
	
	[Signal]
	void OnAddLocalPlayer() {
        // Spawns a player for the most recently added input device. This needs at least one
        // device.
        Game.playerManager.SpawnPlayerObject( 
            InputManager.inputDevices[InputManager.inputDevices.Count - 1] 
        );
    }

    [Signal]
    void RandomizeScore() {
        List<Player> players = Game.playerManager.players;

        foreach ( Player player in players )
        {
            // The integer Random.Range excludes its upper bound, so scores run from 0 to 4.
            player.info.SetScore(Random.Range(0, 5));
        }
    }

    [Signal]
    void RandomizeScoreLarge() {
        List<Player> players = Game.playerManager.players;

        foreach ( Player player in players )
        {
            // Scores run from 0 to 48.
            player.info.SetScore(Random.Range(0, 49));
        }
    }
}
