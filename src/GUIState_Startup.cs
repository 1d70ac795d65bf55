using UnityEngine;

/// <summary>
/// Passes straight through: on its first update it moves to the main menu, so it is active for at
/// most one frame of updates.
/// </summary>
public class GUIState_Startup : GUIState
{
    #region State

    public override void OnEnterState(ObjectFSMState previousState)
    {
        base.OnEnterState(previousState);
    }
    
    public override void OnExitState(ObjectFSMState nextState)
    {
        base.OnExitState(nextState);
    }
    
    public override void Update()
    {
        base.Update();

        // A headless server stays here: the main menu would clean up the server it hosts.
        if (!StartupOptions.batchmode)
            fsm.SetState<GUIState_MenuMain>();
    }
	
    #endregion
}
