/*
 * Editor game state whose Start and Update only forward to GameState.
 */
using UnityEngine;

public class GameStateEditor : GameState
{
	public override void Start()
	{
		base.Start();
	}

	public override void Update()
	{
		base.Update();
	}
}
