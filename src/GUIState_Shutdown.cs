/*
 * Clears the loaded track on entering the shutdown state, before the base entry logic runs.
 */
using UnityEngine;

public class GUIState_Shutdown : GUIState
{
    #region State

    public override void OnEnterState(ObjectFSMState previousState)
    {
        Track.manager.ClearTrack();

        base.OnEnterState(previousState);
    }
    
    public override void OnExitState(ObjectFSMState nextState)
    {
        base.OnExitState(nextState);
    }
    
    #endregion
}
