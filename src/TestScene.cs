/*
 * Sets up a scene for testing: marks isTest, optionally scatters rocks, then either restarts the
 * server state machine and applies the chosen game mode, or clears the state machine and turns on
 * the track builder.
 */
using UnityEngine;

public class TestScene : uLink.MonoBehaviour
{
    public bool createEnvironment;
    public bool setGameMode;
    public bool buttons;
    public GameModeType gameMode;

    public static bool isTest = false;
    System.Collections.IEnumerator Start()
    {
        isTest = true;

        if (createEnvironment)
        {
            (FindObjectOfType(typeof(TrackEnvironment)) as TrackEnvironment).SpawnRandomly(EnvironmentObjectType.Rock);
        }

        if (setGameMode)
        {
            yield return StartCoroutine(Game.stateManager.Cleanup_Coroutine(true));
            Game.stateManager.CleanupAndStart(null);

            // Polls once per frame until cleanup has brought the state machine to
            // GameStateServerWaitingForGameMode, then waits one more frame before setting the
            // mode.
            while (!(Game.stateManager.fsm.currentState is GameStateServerWaitingForGameMode))
            {
                yield return 0;
            }

            yield return 0;

            Game.gameModeManager.SetGameMode(gameMode);
            Display.cameraManager.ShowMainCamera(false);
        }
        else
        {
            Game.stateManager.fsm.ClearState();
            yield return 0;
            Track.manager.SetButtonCreationActive(buttons, false);
            Track.builder.EnableBuilder(true);
        }
    }
}
