/*
 * Waiting screen between races: shows a loading overlay, worded for a client waiting on the server
 * or as general loading otherwise, and switches the main camera to in-game settings.
 */
using UnityEngine;

public class GUIState_RaceEntered : GUIState
{
    #region State

    public override void OnEnterState(ObjectFSMState previousState)
    {
        base.OnEnterState(previousState);

        if (uLink.Network.isClient)
        {
            Display.gui.SetLoading(true, "raceentered/waitingforserver");
        }
        else
        {
            Display.gui.SetLoading(true, "gui/loading");
        }

        Display.cameraManager.mainCamera.settings = Display.cameraManager.cameraSettingsIngame;
    }
    
    public override void OnExitState(ObjectFSMState nextState)
    {
        base.OnExitState(nextState);
    }
	
    #endregion
}
