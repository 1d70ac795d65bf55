/*
 * Base class for the menu GUI states held by an object FSM. Entering a state clears the loading
 * screen, restores the last or default selection and subscribes to server-state and game-mode
 * requests; exiting undoes those subscriptions and clears the selection. Update polls the back
 * buttons set through SetBackAction and runs the stored back action while no dialog is open.
 * Server state changes are mapped onto GUI state switches and music, and the uLink disconnect
 * handlers return the GUI to the menus.
 */
using UnityEngine;

public class GUIState : ObjectFSMState
{
	public GUIItem defaultSelectedItem;
	public bool showFooter = true;
	
	public GUIItem lastSelectedItem { get; set; }
	
	/// <summary>
	/// Stores the action Update runs for the back buttons; with no buttons given, MenuBack alone
	/// triggers it.
	/// </summary>
	protected void SetBackAction(System.Action action, params ButtonType[] buttons)
	{
		backAction = action;
		
		if(buttons.Length > 0)
		{
			backButtons = buttons;
		}
		else
		{
			backButtons = new ButtonType[] { ButtonType.MenuBack };
		}
	}
	
	/// <summary>
	/// Back action that switches to state T, ignored while a dialog is open so a back press meant
	/// for the dialog does not also change state.
	/// </summary>
	protected void SetBackAction<T>(params ButtonType[] buttons) where T : GUIState
	{
		SetBackAction(() =>
		{
			if(!Display.gui.IsDialogActive)
			{
				fsm.SetState<T>();
			}
		},
		buttons);
	}
	
	public override void OnEnterState(ObjectFSMState previousState)
	{
		Display.gui.SetLoading(false, "gui/loading");
		// An unset lastSelectedItem falls back to defaultSelectedItem, so a state re-entered later
		// resumes its previous selection.
		Display.gui.SelectItem(lastSelectedItem ? lastSelectedItem : defaultSelectedItem);
		
		// These subscriptions are removed in OnExitState; without that, states no longer active
		// would keep reacting to server events and mode requests.
		Game.stateManager.OnServerEvent += OnServerEvent;
		Game.gameModeManager.OnRequestGameModeChange += OnRequestGameModeChange;
		Game.gameModeManager.OnRequestSettings += OnRequestSettings;
		
		Debug.Log(Console.Format(ConsoleMessageType.Gui, "Set State: '" + GetType () + "'"));
		
		base.OnEnterState(previousState);
	}
	
	public override void OnExitState(ObjectFSMState nextState)
	{
		Game.stateManager.OnServerEvent -= OnServerEvent;
		Game.gameModeManager.OnRequestGameModeChange -= OnRequestGameModeChange;
		Game.gameModeManager.OnRequestSettings -= OnRequestSettings;
		
		// Clears the selection so no item of the outgoing state stays selected after the switch.
		Display.gui.SelectItem(null);
		
		if(Display.gui.IsDialogActive)
		{
			Debug.LogError("Dialog still active. Close the dialog before changing GUI states.");
		}
		
		base.OnExitState(nextState);
	}

	void OnRequestGameModeChange()
	{
		if(SceneEditor.editorActive)
			return;
			
		Display.gui.ShowDialogFromPrefab(Display.gui.gameModeDialogPrefab);
	}

	void OnRequestSettings()
	{
		fsm.SetState(Game.gameModeManager.currentMode.settingsClass);
	}
	
	public virtual void Update()
	{
	    // backButtons is empty until SetBackAction is called, so states that never set one ignore
	    // back input.
	    if (Display.gui.IsDialogActive == false) 
	    {			
	        for (int i=0; i<backButtons.Length; i++) 
	        {
	            if (InputManager.GetButtonDown(backButtons[i])) 
	            {
	                if (backAction != null) 
	                    backAction();
	            }
	        }
	    }
	
		// Debug dialog
		if(Input.GetKey(KeyCode.LeftShift) && Input.GetKey(KeyCode.D) && Display.gui.IsDialogActive == false)
		{
			// GetKey fires every frame while held, but the IsDialogActive check stops the debug
			// dialog being opened again on top of itself.
			Display.gui.ShowDialogFromPrefab(Display.gui.debugDialogPrefab);
		}
	}
	
	public virtual void OnServerEvent(StateEvent e)
	{
		switch(e.type)
		{
			case StateEventType.StateChange:
				// StateChange content is a type name; an unknown name yields null and matches none
				// of the checks below.
				OnServerStateChange(System.Type.GetType(e.content));
				break;
		}
	}
	
	public virtual void OnServerStateChange(System.Type newStateType)
	{
		// Cleanup only returns to GUIState_RaceEntered while still connected; a disconnected
		// client is handled by the uLink handlers instead.
		if(newStateType == typeof(GameStateServerCleanup) && uLink.Network.status == uLink.NetworkStatus.Connected)
		{
			fsm.SetState<GUIState_RaceEntered>();
		}

		if(newStateType == typeof(GameStateServerPrepareForGame))
		{
			fsm.SetState<GUIState_Race>();
		}

		if(newStateType == typeof(GameStateMenu))
		{
			Music.player.PlayMenuTrack();
		}
		else if(newStateType == typeof(GameStateServerPrepareForGame))
		{
			Music.player.PlayRandomRaceTrack();
		}
		else if(newStateType == typeof(GameStateEditor))
		{
			Music.player.Stop();
		}
	}
	
	void uLink_OnServerUninitialized(uLink.NetworkDisconnection info)
	{
		Game.stateManager.CleanupAndMenu();
		// Checks the type of this state, so a leave or main-menu state already showing is not
		// re-entered.
		if(!(this is GUIState_RaceLeave) && !(this is GUIState_MenuMain))
		{
			fsm.SetState<GUIState_MenuMain>();
		}
	}
	
	void uLink_OnDisconnectedFromServer(uLink.NetworkDisconnection info)
	{
		Game.stateManager.CleanupAndMenu();
		
		if(!(fsm.currentState is GUIState_RaceLeave))
		{
			// A client that drops outside a leave sequence goes through GUIState_RaceLeave, whose
			// callback then shows the play menu with a disconnected notice.
			fsm.SetState<GUIState_RaceLeave>(a => {
				Display.gui.fsm.SetState<GUIState_MenuPlay>();
				var dialog = Display.gui.ShowNotificationDialog();
				dialog.infoText.stringId = "gui/disconnected";
			});
		}
	}
	
	protected System.Action backAction;
	ButtonType[] backButtons = new ButtonType[0];
}
