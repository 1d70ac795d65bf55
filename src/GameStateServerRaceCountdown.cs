/*
 * Server countdown state that records a synchronised race start time on Enter. Each Update it
 * counts down one step per countInterval, broadcasting every value, and switches to the race at
 * zero.
 */
using UnityEngine;
using Jboy;
using System;

public class GameStateServerRaceCountdown : GameStateServer
{
	// Config
	private float countInterval = 1;
	private int count = 5;
	
	// State
	private float lastCountTime;
	
	public override void Awake()
	{
		base.Awake();
	}
	
	public override void Enter(FSMState previousState)
	{
		base.Enter(previousState);
		
		// send the race start time to clients so we can sync
		Game.stateManager.raceStartTime = DateTime.Now.AddSeconds(count * countInterval);
	}
	
	public override void Update()
	{
		base.Update();
		
		// don't do countdown for test
		if (TestScene.isTest)
		{
			fsm.SetState<GameStateServerRace>();
		}
		
		if (!Game.gameModeManager.currentMode.useCountdown)
			count = 1;
        
        // With count 5 and an interval of 1, ticks send 4, 3, 2, 1 and 0, one interval apart, and
        // the race starts on 0. Without a countdown, count is forced to 1, so the first tick sends
        // 0 and starts the race.
        if (fsm.stateTime-lastCountTime >= countInterval)
		{
			lastCountTime = fsm.stateTime;
			
			count--;

			Game.stateManager.SendServerEvent(new StateEvent(StateEventType.StartCountdown, count));

			if (count == 0)
			{
				fsm.SetState<GameStateServerRace>();
			}
		}
	}
}
