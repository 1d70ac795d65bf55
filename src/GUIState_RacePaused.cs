/*
 * Pause menu during a race, offering leave, restart, game mode change and settings. On entry it
 * shows restart and game mode only to a host, an offline player or an admin client, and only where
 * the current mode allows them. It also recentres the menu for hidden buttons, shows the server
 * address when hosting, and sets the game mode icon, which is refreshed whenever a mode
 * initializes. Leave, restart and game mode change each ask for confirmation in a two-option
 * dialog first.
 */
using UnityEngine;

public class GUIState_RacePaused : GUIState
{
    #region State

    public override void OnEnterState(ObjectFSMState previousState)
    {
        // MenuBack and MenuPause both return to the race.
        SetBackAction<GUIState_Race>(ButtonType.MenuBack, ButtonType.MenuPause);
		
        restartButton.gameObject.SetActive((!uLink.Network.isClient || Game.network.isAdmin) && Game.gameModeManager.currentMode.allowsRestart);

        gameModeButton.gameObject.SetActive((!uLink.Network.isClient || Game.network.isAdmin) && Game.gameModeManager.currentMode.allowsGameModeChange);
        
        // Counts hidden buttons: 2, minus one for each visible button.
        int itemCount = 2;
        if (restartButton.gameObject.activeSelf) --itemCount;
        if (gameModeButton.gameObject.activeSelf) --itemCount;

        if (uLink.Network.isServer)
        {
            ip.staticText = NetworkUtils.GetAddress(uLink.NetworkPlayer.server.ipAddress, uLink.Network.listenPort);
        }
        else
        {
            ip.staticText = "";
        }
        
        if (Game.gameModeManager.currentMode != null)
        {
            HandleOnInitGameMode(Game.gameModeManager.currentMode);
        }

        // Shifts the menu up 32 pixels per hidden button; for example, with both hidden it moves
        // up 64 pixels.
        pivot.localPosition = new Vector3(0, GUICamera.PixelsToGUI(itemCount * 32), 0);

        // If the default item is hidden, selection falls back to settings.
        if (!defaultSelectedItem.gameObject.activeSelf)
        {
            Display.gui.SelectItem(settingsButton, SelectDirection.None);
        }

        Game.gameModeManager.OnInitGameMode += HandleOnInitGameMode;
        base.OnEnterState(previousState);
    }

    public override void OnExitState(ObjectFSMState nextState)
    {
        Game.gameModeManager.OnInitGameMode -= HandleOnInitGameMode;
        base.OnExitState(nextState);
    }

    private void HandleOnInitGameMode(GameMode gameMode)
    {
        string spriteName = "icon_gamemode_" + gameMode.type.ToString().ToLower();
        // The icon name comes from the mode type in lower case; if the sprite collection has no
        // such name, the icon is hidden.
        if (gamemodeIcon.Collection.GetSpriteIdByName(spriteName, -1) != -1)
        {
            gamemodeIcon.SetSprite(spriteName);
            gamemodeIcon.renderer.enabled = true;
        }
        else
        {
            gamemodeIcon.renderer.enabled = false;
        }
    }

    #endregion
    
    #region Items

    [Signal]
    private void OnButtonPressed_LeaveRace()
    {
        TwoOptionsDialog dlg = Display.gui.ShowTwoOptionsDialog();
        dlg.infoText.stringId = "racepaused/leaverace_dialog/text";
        dlg.OnButton1Pressed += () =>
        {
            // The callback runs once the leave has finished and goes back to the play menu.
            fsm.SetState<GUIState_RaceLeave>().OnGameLeft = () =>
            {
                fsm.SetState<GUIState_MenuPlay>();
            };
        };
    }
    
    [Signal]
    private void OnButtonPressed_Restart()
    {
        TwoOptionsDialog dlg = Display.gui.ShowTwoOptionsDialog();
        dlg.infoText.stringId = "racepaused/restart_dialog/text";
        dlg.OnButton1Pressed += () =>
        {
            // Practice restarts the round for all players and resumes the race; a client asks the
            // server by RPC; a host or offline game restarts directly and keeps the game mode.
            if (Game.gameModeManager.currentMode && Game.gameModeManager.currentMode.type == GameModeType.Practice)
            {
                (Game.gameModeManager.currentMode.server as PracticeGameModeServer).RestartRoundAllPlayers();
                fsm.SetState<GUIState_Race>();
            }
            else if (uLink.Network.isClient)
            {
                Game.stateManager.GetComponent<uLink.NetworkView>().RPC("CleanupAndStart_KeepGameMode_RPC", uLink.RPCMode.Server);
            }
            else
            {
                Game.stateManager.CleanupAndStart_KeepGameMode(null);
            }
        };
    }
    
    [Signal]
    private void OnButtonPressed_Settings()
    {
        Display.gui.ShowDialogFromPrefab(Display.gui.settingsDialogPrefab);
    }
    
    [Signal]
    private void OnButtonPressed_Gamemode()
    {
        TwoOptionsDialog dlg = Display.gui.ShowTwoOptionsDialog();
        dlg.infoText.stringId = "racepaused/gamemode_dialog/text";
        dlg.OnButton1Pressed += () =>
        {
            // Same split as restart, but the game mode is not kept.
            if (uLink.Network.isClient)
            {
                Game.stateManager.GetComponent<uLink.NetworkView>().RPC("CleanupAndStart_RPC", uLink.RPCMode.Server);
            }
            else
            {
                Game.stateManager.CleanupAndStart(null);
            }
        };
    }
    
    public GUIItem restartButton;
    public GUIItem gameModeButton;
    public GUIItem settingsButton;
    public Transform pivot;
    public tk2dBaseSprite gamemodeIcon;
    public LocalizedText ip;

    #endregion
}
