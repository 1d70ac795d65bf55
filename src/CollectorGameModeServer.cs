/*
 * Runs the authoritative side of the collector mode. It builds the scene, then keeps a single goal
 * alive, placed from a fixed cycle of eight offsets raised to the height of the track's last
 * element. Touching the goal activates that player's collector and deactivates everyone else's,
 * and a replacement goal follows three seconds later. Driving through the track gate with an
 * active collector scores a point. Score then broadcasts the point, trims old track elements and
 * ends the game at maxPoints; the timer running out ends it as well.
 */
using UnityEngine;
using uLink;
using Network = uLink.Network;
using NetworkPeerType = uLink.NetworkPeerType;
using NetworkView = uLink.NetworkView;
using NetworkViewID = uLink.NetworkViewID;
using RPCMode = uLink.RPCMode;

// Collector game mode
// Reach a certain number of collectables in the shortest amount of time
// Can be played until a maximum number of game seconds or until a wanted number of points

public class CollectorGameModeServer : GameModeServer
{
    CollectorGameMode gameMode;
    /// <summary>
    /// Counts the goals created so far and picks the next position cyclically: the tenth goal has
    /// goalId 9, and 9 % 8 = 1 gives (-500,100,1200).
    /// </summary>
    int goalId = 0;
    CollectorGoal currentGoal;
    /// <summary>
    /// These two fields make trimming lag one score behind: each score remembers the current last
    /// element, and the next score deletes the track up to and including it.
    /// </summary>
    TrackElement currentActivateElement;
    TrackElement nextActivateElement;
    Vector3[] goalPositions = new Vector3[]{ 
                                new Vector3( 500,100,1200), 
                                new Vector3(-500,100,1200), 
                                new Vector3(-500,-100,-1200), 
                                new Vector3( 500,-100,-1200) ,
                                new Vector3( 1200,200,500), 
                                new Vector3(-1200,200,500), 
                                new Vector3(-1200,-200,-500), 
                                new Vector3( 1200,-200,-500) 
    };

    void Awake()
    {
        gameMode = transform.GetComponent<CollectorGameMode>();

        Track.gate.VehicleTriggerEnter += VehicleTriggerEnter;
    }

    void OnDestroy()
    {
        if (Track.gate)
        {
            Track.gate.VehicleTriggerEnter -= VehicleTriggerEnter;
        }
    }

	void Update()
	{
		if(currentGoal)
		{
			// Keeps the manager's height target on the live goal every frame.
			Track.manager.heightTarget.position = currentGoal.transform.position; 
		}
	}
	
    void Server_OnCreateScene()
    {
		Track.environment.SpawnRandomly(EnvironmentObjectType.Rock);
		
		Track.builder.CreateStart();			
		
		TrackGenerator.GenerateTrack(Track.randomTrackGenerator.gameTrack);
        // The goal is created after the track is generated, so CreateGoal can use the last
        // element's end height.
        CreateGoal();
    }

    void Server_OnPreparePlayersForGame()
    {
		gameMode.timer.RewindAndStop();

        // Vehicles spawned during preparation stay frozen until Server_OnStartRace clears the flag
        // and resumes the timer.
        freezeNewVehicles = true;
        avatarsSpawned = true;
        Game.playerManager.SpawnVehiclesForAllPlayers(true);
    }
    
    void Server_OnStartRace()
    {
        gameMode.timer.Resume();
        freezeNewVehicles = false;
        foreach (Player player in Game.playerManager.players)
        {
            player.vehicle.SetStatus(VehicleState.Car);
        }
		Track.manager.SetButtonCreationActive(true, false);
    }
    
    void Server_OnEndRace()
    {
		gameMode.timer.Pause();
    }

	void Server_CleanupBeforeDestroy()
	{
		if(currentGoal)
		{
			DestroyGoal();
		}
	}
	
    void OnTimerFinished(Timer timer)
    {
        // running out of time is an alternative win condition
        Game.stateManager.fsm.SetState(typeof(GameStateServerEndGame));
    }
    
    void CreateGoal()
    {
		if(currentGoal)
		{
			DestroyGoal();
		}
		
		// The table's y is an offset: a y of 100 with the last element ending at 40 places the
		// goal at 140.
		Vector3 pos = goalPositions[goalId % goalPositions.Length];

        if(Track.manager.lastElement)
        {
            pos.y += Track.manager.lastElement.endPoint.position.y;
        }

		GameObject go;
    	// A server spawns the goal over the network; any other peer type creates a local copy.
    	if (Network.peerType == NetworkPeerType.Server)
    	{
            go = Network.Instantiate(gameMode.goalPrefab, pos, Quaternion.identity, 0);
    	}
    	else
    	{
			go = (GameObject)Instantiate(gameMode.goalPrefab, pos, Quaternion.identity);
    	}
		
		currentGoal = go.GetComponent<CollectorGoal>();
		// Every goal gets both handlers, and DestroyGoal removes them before the goal goes away.
		currentGoal.CollectTriggerEnter += CollectTriggerEnter;
        currentGoal.ActivateTriggerEnter += ActivateTriggerEnter;

	    // A boost object is spawned at the goal position alongside each goal.
	    Track.environment.CreateObject(EnvironmentObjectType.Boost,pos,Quaternion.identity,Vector3.one);
		
		goalId++;
    }
    
    void DestroyGoal()
    {
        if (!currentGoal)
            return;
        
        currentGoal.CollectTriggerEnter -= CollectTriggerEnter;
        currentGoal.ActivateTriggerEnter -= ActivateTriggerEnter;
    	if (Network.peerType == NetworkPeerType.Server)
    	{
        	// Clients first detach their particle emitters through the RPC, then the networked
        	// object is destroyed; offline, both steps run directly.
        	currentGoal.networkView.RPC("PrepareForDestroy_RPC", RPCMode.Others);
        	Network.Destroy(currentGoal.GetComponent<NetworkView>().viewID);
    	}
    	else
    	{
        	currentGoal.PrepareForDestroy_RPC();
			Destroy(currentGoal.gameObject);
    	}
    }
    
    void VehicleTriggerEnter(Vehicle vehicle)
    {
        // A pass through the gate scores only while the collector is active, and deactivating it
        // means each goal touch yields at most one point.
        if (vehicle.GetComponent<VehicleCollector>().collectorActivated)
        {
            Score(vehicle.player);
            // reset current player's goal
            vehicle.GetComponent<VehicleCollector>().Deactivate();
        }
    }
    
    System.Collections.IEnumerator NextGoal()
    {
        DestroyGoal();
        // The old goal vanishes at once, and a new one appears three seconds later.
        yield return new WaitForSeconds(3);
        CreateGoal();
    }
    
    void CollectTriggerEnter(CollectorGoal goal, Player collectingPlayer)
    {
        Debug.Log(Console.Format(ConsoleMessageType.Game, "Goal Taken"));

        // Only one player can hold the goal: every collector is cleared before the collecting
        // player's is activated.
        foreach (Player player in Game.playerManager.players)
        {
            player.vehicle.GetComponent<VehicleCollector>().Deactivate();
        }
        
        collectingPlayer.vehicle.GetComponent<VehicleCollector>().Activate();
        StartCoroutine(NextGoal());
    }
    void ActivateTriggerEnter(CollectorGoal goal)
    {
        
    }
    
    void Score(Player scoringPlayer)
    {
        // Never award points, if we are already game over
        if (Game.stateManager.fsm.currentState is GameStateServerEndGame)
            return;

        // The score is raised on the server before any client is told, so the client-side Score
        // already sees the new value.
        scoringPlayer.info.SetScore(scoringPlayer.info.score + 1);
        NetworkViewID viewId = scoringPlayer.GetComponent<NetworkView>().viewID;
		// Important: Never call RPC on trivial 'single player' state, or everything breaks
        if(Network.peerType == NetworkPeerType.Disconnected)
        {
			gameMode.Score(scoringPlayer);
		}else
		{
			// RPCMode.All also runs Score_RPC on the server itself, which shows the messages to
			// its local players.
			GetComponent<NetworkView>().RPC("Score_RPC", RPCMode.All, viewId);
		}


        currentActivateElement = nextActivateElement;
        nextActivateElement = Track.manager.lastElement;

        if (currentActivateElement != null)
        {
            // Elements are destroyed in list order, from the start of the track, until the
            // remembered element itself has been destroyed. On the first score the remembered
            // element is still null, so nothing is removed.
            foreach (TrackElement elem in Track.manager.trackElements)
            {
                Track.manager.DestroyElement(elem);

                if (elem == currentActivateElement)
                    break;
            }
        }


        // With maxPoints 3, the third point moves the state machine to GameStateServerEndGame, and
        // further scores are then ignored by the check at the top.
        if (scoringPlayer.info.score >= gameMode.maxPoints)
        {
            Game.stateManager.fsm.SetState(typeof(GameStateServerEndGame));
        }
    }
}
