/*
 * Server side of the waiting mode. Scene creation scatters rocks and boosts, creates the start,
 * enables button creation and generates the game track. Preparation marks avatars spawned and
 * spawns every player's vehicle.
 */
using UnityEngine;
using Jboy;

public class WaitingForPlayersModeServer : GameModeServer
{
    void Start()
    {

    }

    void Server_OnPreparePlayersForGame()
    {
        avatarsSpawned = true;
        Game.playerManager.SpawnVehiclesForAllPlayers();
    }

    void Server_OnCreateScene()
    {
        Track.environment.SpawnRandomly(EnvironmentObjectType.Rock);
        Track.environment.SpawnRandomly(EnvironmentObjectType.Boost);
        
        Track.builder.CreateStart();
        Track.manager.SetButtonCreationActive(true, false);

        TrackGenerator.GenerateTrack(Track.randomTrackGenerator.gameTrack);
    }
}
