/*
 * Shows the in-race HUD and title for local players and reacts to server events and server state
 * changes during a race. Each local player with a camera gets its own HUD instance under
 * hudContainer. HUDs are created on entry for existing players and through the player-add event
 * for later ones, and all are destroyed on exit. Server events drive the title, the countdown
 * messages and the vehicle cameras, while server state changes switch cameras, play the end sound
 * and move to the race-entered state at cleanup. Update feeds race progress into the music about
 * once a second.
 */
using UnityEngine;
using System.Collections.Generic;

public class GUIState_Race : GUIState
{
	/// <summary>
	/// Holds one HUD per player. Add throws on a duplicate key, so each player may be added only
	/// once per stay in this state.
	/// </summary>
	private Dictionary<Player, PlayerHUD> playerHuds = new Dictionary<Player, PlayerHUD>();
    public GameObject playerHudPrefab;

    /// <summary>
    /// The setter toggles the title only when its state changes. While the title is visible, every
    /// set reloads both string ids from the current game mode.
    /// </summary>
    private bool showTitle
    {
        get
        {
            return title.activeSelf;
        }
        set
        {
            if (title.activeSelf != value)
            {
                title.SetActive(value);
            }

            if (title.activeSelf)
            {
                titleText.stringId = Game.gameModeManager.currentMode.GetTitleStringId();
                infoText.stringId = Game.gameModeManager.currentMode.GetSubtitleStringId();
            }
        }
    }

    /// <summary>
    /// Time of the last music update, used to limit updates to about once a second.
    /// </summary>
    private float lastMusicCheckTime;
	
	#region State
	
    public override void OnEnterState(ObjectFSMState previousState)
    {
        // Bound to MenuPause. Before an offline game starts, it skips preparation; in the track
        // editor, it leaves the race and returns to the editor; otherwise it pauses.
        SetBackAction(() =>
        {
            if (Game.stateManager.fsm.currentState is GameStateServerPrepareForGame && uLink.Network.peerType == uLink.NetworkPeerType.Disconnected)
            {
                (Game.stateManager.fsm.currentState as GameStateServerPrepareForGame).skip = true;
            }
            else if (SceneEditor.editorActive)
            {
                Display.gui.fsm.SetState<GUIState_RaceLeave>(a =>
                {
                    Display.gui.fsm.SetState<GUIState_TrackEditor>();
                } );
            }
            else
            {
                fsm.SetState<GUIState_RacePaused>();
            }
        }, ButtonType.MenuPause);

        // Players present before entry get HUDs here; the subscription below covers players added
        // later.
        foreach (Player player in Game.playerManager.localPlayers)
        {
            OnPlayerAdded(player);
		}

		Game.playerManager.OnPlayerAdd += OnPlayerAdded;

        showTitle = false;

        // Entering after the countdown has begun hides the main camera and shows the HUD at once;
        // before that, the HUD stays hidden until later events show it.
        if (Game.stateManager.HasCountdownStarted)
        {
            Display.cameraManager.ShowMainCamera(false);
            hudContainer.SetActive(true);
        }
        else
        {
            hudContainer.SetActive(false);
        }

        base.OnEnterState(previousState);
    }

    public override void OnExitState(ObjectFSMState nextState)
    {
        base.OnExitState(nextState);

        Display.cameraManager.ShowMainCamera(true);

        // Without this, player adds after exit would still create HUDs.
        Game.playerManager.OnPlayerAdd -= OnPlayerAdded;

        foreach (KeyValuePair<Player, PlayerHUD> hud in playerHuds)
        {
            Destroy(hud.Value.gameObject);
        }

        playerHuds.Clear();
    }

    public override void Update()
    {
        base.Update();

        if (Time.time - lastMusicCheckTime > 1)
        {
            lastMusicCheckTime = Time.time;

            // Maps mode progress p onto music progress as 1 + 3p; for example, p = 0.5 gives 2.5.
            Music.player.progress = 1 + Game.gameModeManager.currentMode.GetProgress() * 3;
        }
    }

    /// <summary>
    /// Each event type is checked independently, and the base handler runs last.
    /// </summary>
    public override void OnServerEvent(StateEvent e)
    {
        if (e.type == StateEventType.PracticeStartRound)
        {
            Display.cameraManager.ShowMainCamera(false);
        }

        if (e.type == StateEventType.PracticeEndRound)
        {
            PracticeGameModeServer mode = Game.gameModeManager.currentMode.GetComponent<PracticeGameModeServer>();

            Display.gui.ShowDialogFromPrefab(Display.gui.practiceEndDialog);

            // The medal dialog and end sound appear only when the practice mode component exists
            // and reports a new medal; the end dialog shows either way.
            if (mode && mode.isNewMedal)
            {
                Display.gui.ShowDialogFromPrefab(Display.gui.practiceMedalDialog);
                Display.sound.gameObject.PlayClip(Display.sound.endGame);
            }

            Display.cameraManager.ShowMainCamera(true);
        }

        if (e.type == StateEventType.StartShowTitle)
        {
            showTitle = true;
            hudContainer.SetActive(false);
        }

        if (e.type == StateEventType.StartHideTitle)
        {
            showTitle = false;
            hudContainer.SetActive(true);
        }

		if (e.type == StateEventType.StartCountdown)
        {
            int count = e.contentAsInt;
            foreach (Player p in Game.playerManager.localPlayers)
            {
                if (count == 0)
                {
                    // At zero each local player sees the localized go message instead of the
                    // number.
                    p.msg.ShowMessage(Localization.Get("race/go"), 1);
                }
                else
                {
                    p.msg.ShowMessage(count.ToString(), 3);
                }
            }

            // At count 4, each local vehicle that has a VehicleCamera is put into normal camera
            // mode.
            if (count == 4)
            {
                foreach (Player p in Game.playerManager.localPlayers)
                {
                    if (!p.vehicle)
                        continue;
                    if (p.vehicle.GetComponent<VehicleCamera>())
                        p.vehicle.GetComponent<VehicleCamera>().SetMode(VehicleCameraModeType.Normal);
                }
            }
        }

        base.OnServerEvent(e);
    }
	
    public override void OnServerStateChange(System.Type newStateType)
    {
        if (newStateType == typeof(GameStateServerEndGame))
        {
            // At game end, each local vehicle camera switches to orbit and each player's camera
            // flashes.
            foreach (Player p in Game.playerManager.localPlayers)
            {
                if (p.vehicle && p.vehicle.GetComponent<VehicleCamera>())
                    p.vehicle.GetComponent<VehicleCamera>().SetMode(VehicleCameraModeType.Orbit);
                p.playerCamera.Flash();
            }

            Display.sound.gameObject.PlayClip(Display.sound.endGame);
        }

        if (newStateType == typeof(GameStateServerCleanup))
        {
            Display.cameraManager.ShowMainCamera(true);
            hudContainer.SetActive(false);

            // Cleanup hands control to the race-entered state, which shows the loading overlay.
            fsm.SetState<GUIState_RaceEntered>();
        }

        if (newStateType == typeof(GameStateServerRaceCountdown))
        {
            Display.cameraManager.ShowMainCamera(false);
            hudContainer.SetActive(true);
        }

        base.OnServerStateChange(newStateType);
    }

    #endregion
    
    private void OnPlayerAdded(Player player)
    {
        // Remote players and players without a camera get no HUD.
        if (!player.isLocal || !player.playerCamera)
        {
            return;
        }

        GameObject newHud = Instantiate(playerHudPrefab, Vector3.zero, Quaternion.identity) as GameObject;
        // Local position and scale are reset after parenting, so the HUD lines up with
        // hudContainer.
        newHud.transform.parent = hudContainer.transform;
        newHud.transform.localPosition = Vector3.zero;
        newHud.transform.localScale = Vector3.one;
        newHud.name = "HUD for " + player.name;

        PlayerHUD p = newHud.GetComponent<PlayerHUD>();
        p.player = player;

        playerHuds.Add(player, p);
    }

    public GameObject hudContainer;
    public GameObject title;
    public LocalizedText titleText;
    public LocalizedText infoText;
}
