/*
 * Base state for the game's state machine: on Awake, an offline or server peer broadcasts a
 * StateChange event carrying the concrete state's type name, and Start logs which state began.
 */
using UnityEngine;
using Jboy;
using uLink;

public class GameState : FSMState
{
	public virtual void Awake()
	{
		if (uLink.Network.peerType == uLink.NetworkPeerType.Disconnected || uLink.Network.peerType == uLink.NetworkPeerType.Server)
		{
			Game.stateManager.SendServerEvent(new StateEvent(StateEventType.StateChange, GetType().ToString()));
		}
	}
	
	public virtual void Start()
	{
		Debug.Log(Console.Format(ConsoleMessageType.StateMgr, "Game state start: {0}", GetType()));
	}
	
	public virtual void Update()
	{
		
	}
}
