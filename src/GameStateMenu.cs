/*
 * Menu game state that switches the track builder off when it starts.
 */
using UnityEngine;

public class GameStateMenu: GameState
{
	public override void Start()
	{
		base.Start();
		Track.builder.EnableBuilder(false);
	}

	public override void Update()
	{
		base.Update();
	}
}
