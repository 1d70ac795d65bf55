/*
 * Runs the server side of free play. Scene creation spawns rocks and boosts, builds the start,
 * enables button creation and generates the track. Preparation spawns frozen vehicles for every
 * player, and the race start switches each vehicle to Car.
 */
using UnityEngine;
using uLink;

// Free play
// Just drive through the track, and see what happens

public class FreeGameModeServer : GameModeServer
{
	void Start()
	{
	}
	
	void Server_OnPreparePlayersForGame()
	{
		freezeNewVehicles = true;
		Game.playerManager.SpawnVehiclesForAllPlayers(true);
	}
	
	void Server_OnStartRace()
	{
		foreach(Player player in Game.playerManager.players)
		{
			player.vehicle.SetStatus(VehicleState.Car);
		}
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
