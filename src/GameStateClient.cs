/*
 * Client game state that adds nothing to the GameState base behaviour.
 */
using UnityEngine;
using Jboy;

public class GameStateClient : GameState
{

}
