/*
 * Server state that asks the current mode to spawn players on Awake and then runs the title intro.
 * The intro waits 4 seconds, shows the title, waits 4 more, hides it and moves to the race
 * countdown.
 */
using UnityEngine;
using System.Collections;
using uLink;

public class GameStateServerPrepareForGame : GameStateServer
{
	/// <summary>
	/// When set, it cuts both 4-second waits short, but the show and hide title events are still
	/// sent.
	/// </summary>
	public bool skip = false;

	public override void Awake()
	{
		base.Awake();
		
        // tell the game mode to spawn all the vehicles
		Game.gameModeManager.currentMode.SendMessage("Server_OnPreparePlayersForGame", SendMessageOptions.DontRequireReceiver);
	}
	
	
	public override void Start()
	{
		base.Start();
		
		// track intro events
		StartCoroutine(SendEvents());
	}

	IEnumerator SendEvents()
	{
		// Test scenes and modes without an intro go straight to the countdown and send no title
		// events.
		if (TestScene.isTest || !Game.gameModeManager.currentMode.showIntro)
		{
			fsm.SetState<GameStateServerRaceCountdown>();
			yield break;
		}

		float startTime = Time.time;
		while ((Time.time - startTime) < 4 && !skip)
		{
			yield return 0;
		}

		Game.stateManager.SendServerEvent(new StateEvent(StateEventType.StartShowTitle));

		startTime = Time.time;
		while ((Time.time - startTime) < 4 && !skip)
		{
			yield return 0;
		}

		Game.stateManager.SendServerEvent(new StateEvent(StateEventType.StartHideTitle));
		fsm.SetState<GameStateServerRaceCountdown>();
	}
}
