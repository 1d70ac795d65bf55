/*
 * Base for server-side states: while one is active it listens to the player manager. When a player
 * is added after the mode has spawned avatars, it calls SpawnVehiclesForAllPlayers. Each newly
 * spawned vehicle is frozen or made drivable according to the mode's freezeNewVehicles flag.
 */
using UnityEngine;
using Jboy;
using uLink;

public class GameStateServer : GameState
{
	public override void Enter(FSMState previousState)
	{
		base.Enter(previousState);
		
		Game.playerManager.OnPlayerAdd += OnPlayerAdd;
		Game.playerManager.OnAvatarSpawn += OnAvatarSpawn;
	}
	
	public override void Exit(FSMState nextState)
	{
		base.Exit(nextState);
		
		// Unsubscribing here pairs with Enter, so these handlers stop firing once the next state
		// takes over.
		Game.playerManager.OnPlayerAdd -= OnPlayerAdd;
		Game.playerManager.OnAvatarSpawn -= OnAvatarSpawn;
	}
	
	public override void Awake()
	{
		base.Awake();
	}
	
	void OnPlayerAdd(Player player)
	{
		// spawn vehicle for new player
		if (Game.gameModeManager.currentMode && Game.gameModeManager.currentMode.server.avatarsSpawned)
			Game.playerManager.SpawnVehiclesForAllPlayers();
	}
	
	void OnAvatarSpawn(Player player)
	{
		Vehicle vehicle = player.vehicle;
		
		if (Game.gameModeManager.currentMode.server.freezeNewVehicles)
		{
			vehicle.SetStatus(VehicleState.Freeze);
		}
		else
		{
			vehicle.SetStatus(VehicleState.Car);
		}
	}
}
