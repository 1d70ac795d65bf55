/*
 * Leaves a race by showing a leaving overlay, cleaning up back to the menu and switching to menu
 * camera settings. It then calls OnGameLeft when the network reports a disconnection or server
 * shutdown, or at the end of the frame if no connection exists.
 */
using UnityEngine;

public class GUIState_RaceLeave : GUIState
{
    #region State

    public override void OnEnterState(ObjectFSMState previousState)
    {
        base.OnEnterState(previousState);

        Display.gui.SetLoading(true, "raceleave/leaving");

        Game.network.OnDisconnectedFromServer += OnDisconnectedFromServer;
        Game.network.OnServerUninitialized += OnServerUninitialized;
	
        Game.stateManager.CleanupAndMenu();
        Display.cameraManager.mainCamera.settings = Display.cameraManager.cameraSettingsMenu;

        if (uLink.Network.peerType == uLink.NetworkPeerType.Disconnected)
        {
            // Deferred to the end of the frame so that a caller can assign OnGameLeft after
            // SetState returns this state.
            this.DoActionAtEndOfFrame(() =>
            {
                if (OnGameLeft != null)
                {
                    OnGameLeft();
                }
            } );
        }
    }
    
    public override void OnExitState(ObjectFSMState nextState)
    {
        base.OnExitState(nextState);
	
        Game.network.OnDisconnectedFromServer -= OnDisconnectedFromServer;
        Game.network.OnServerUninitialized -= OnServerUninitialized;
	
        // Cleared so that a callback serves only one leave.
        OnGameLeft = null;
    }
	
    #endregion

    private void OnDisconnectedFromServer()
    {
        if (OnGameLeft != null)
        {
            OnGameLeft();
        }
    }

    private void OnServerUninitialized()
    {
        if (OnGameLeft != null)
        {
            OnGameLeft();
        }
    }

    public System.Action OnGameLeft;
}
