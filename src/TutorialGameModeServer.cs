/*
 * Server side of the tutorial mode, running a drive, fly or build tutorial chosen by the mode's
 * tutorialType. Server_OnCreateScene builds the matching scene. Server_OnStartRace unfreezes the
 * first local player and starts the matching coroutine. Each sequence reacts to events through
 * three swappable delegate fields that the event handlers forward to when set. Drive ends by
 * restarting into fly, fly restarts into build, and build leaves the race through the GUI.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Jboy;

public class TutorialGameModeServer : GameModeServer
{
	/// <summary>
	/// The first local player, set in Server_OnStartRace; the text helpers and sequences all read
	/// it, so they rely on the race having started.
	/// </summary>
	private Player player;
	
	/// <summary>
	/// Per-step handlers: sequence steps replace them, and the forwarding methods below drop events
	/// while they are null.
	/// </summary>
	private System.Action<TrackElement> ElementCreateDelegate;
	private System.Action<CheckpointTriggerEvent> CheckPointTriggerEnterDelegate;
	private System.Action<InputDevice> ActiveDeviceChangedDelegate;
	
	/// <summary>
	/// Sibling TutorialGameMode component, fetched in Awake, holding tutorialType, the wing setting
	/// and the goal.
	/// </summary>
	private TutorialGameMode gameMode;

	void Awake()
	{
		gameMode = GetComponent<TutorialGameMode>();
	}

	/// <summary>
	/// Undone in OnDestroy, so these events stop calling into this component once it is destroyed.
	/// </summary>
	void Start()
	{
		Track.manager.OnElementCreate += OnElementCreate;
		InputManager.OnActiveDeviceChanged += OnActiveDeviceChanged;
	}

	void OnDestroy()
	{
		Track.manager.OnElementCreate -= OnElementCreate;
		InputManager.OnActiveDeviceChanged -= OnActiveDeviceChanged;
	}

	/// <summary>
	/// Marks avatars spawned and sets new vehicles to spawn frozen (see
	/// GameStateServer.OnAvatarSpawn); the build tutorial turns wings off before spawning.
	/// </summary>
	void Server_OnPreparePlayersForGame()
	{
		avatarsSpawned = true;
		freezeNewVehicles = true;

		if (gameMode.tutorialType == TutorialType.Build)
		{
			gameMode.vehicleWingsEnabled = false;
		}

		Game.playerManager.SpawnVehiclesForAllPlayers(gameMode.vehicleWingsEnabled);
	}

	void Server_OnCreateScene()
	{
		switch (gameMode.tutorialType)
		{
			case TutorialType.Build:	BuildTutorialScene();	break;
			case TutorialType.Fly:		FlyTutorialScene();		break;
			case TutorialType.Drive:	DriveTutorialScene();	break;
		}
	}

	void Server_OnStartRace()
	{
		// Vehicles spawn frozen in this mode, so the first local player is released here before
		// its sequence starts.
		player = Game.playerManager.localPlayers[0];
		player.vehicle.SetStatus(VehicleState.Car);
		
		switch (gameMode.tutorialType)
		{
			case TutorialType.Build:	StartCoroutine(BuildTutorialSequence());	break;
			case TutorialType.Fly:		StartCoroutine(FlyTutorialSequence());		break;
			case TutorialType.Drive:	StartCoroutine(DriveTutorialSequence());	break;
		}
	}

	/// <summary>
	/// Forwards checkpoint events to the current step's handler, or drops them if none is set.
	/// </summary>
	void Event_OnCheckPointTriggerEnter(CheckpointTriggerEvent evt)
	{
		if (CheckPointTriggerEnterDelegate != null)
		{
			CheckPointTriggerEnterDelegate(evt);
		}
	}

	void OnElementCreate(TrackElement trackElement)
	{
		if (ElementCreateDelegate != null)
		{
			ElementCreateDelegate(trackElement);
		}
	}

	void OnActiveDeviceChanged(InputDevice device)
	{
		if (ActiveDeviceChangedDelegate != null)
		{
			ActiveDeviceChangedDelegate(device);
		}
	}

	#region DRIVE TUTORIAL

	void DriveTutorialScene()
	{
		Track.builder.EnableBuilder(false);
		TrackLoadManager.LoadFromResources("tutorial_drive");
	}

	IEnumerator DriveTutorialSequence()
	{
		// Rewrites the control hint for the active device. A joystick whose name contains "xbox"
		// gets its button names, other joysticks get cross and square, and anything else gets the
		// arrow-key hint.
		ActiveDeviceChangedDelegate = delegate(InputDevice a)
		{
			HideText();
			
			if (InputManager.activeDevice.config.type == InputType.Joystick)
			{
				if (InputManager.activeDevice.displayName.ToLower().Contains("xbox"))
				{
					ShowText("A to accelerate, x to brake, analog stick to steer");
				}
				else
				{
					ShowText("cross to accelerate, square to brake, analog stick to steer");
				}
			}
			else
			{
				ShowText("Use arrow keys to drive");
			}
		};

		// refresh text
		ActiveDeviceChangedDelegate(InputManager.activeDevice);

		bool finished = false;
		
		// Drive ends when the player passes a checkpoint whose root object is the track's last
		// element; any other checkpoint only hides the hint.
		CheckPointTriggerEnterDelegate = delegate(CheckpointTriggerEvent evt)
		{
			if (Track.manager.lastElement == evt.checkpoint.transform.root.GetComponent<TrackElement>())
			{
				ShowText("Nice !");
				finished = true;
			}
			else
			{
				HideText();
			}
		};

		while (!finished)
		{
			yield return 0;
		}

		Display.cameraManager.ShowMainCamera(true);

		yield return new WaitForSeconds(3);

		// Restarts with the mode kept; the callback sets tutorialType to Fly for the next run.
		Game.stateManager.CleanupAndStart_KeepGameMode(delegate
		{
			(Game.gameModeManager.currentMode as TutorialGameMode).tutorialType = TutorialType.Fly;
		});
	}

	#endregion

	#region FLY TUTORIAL

	void FlyTutorialScene()
	{
		Track.builder.EnableBuilder(false);
		TrackLoadManager.LoadFromResources("tutorial_fly");
	}

	IEnumerator FlyTutorialSequence()
	{
		ActiveDeviceChangedDelegate = delegate(InputDevice a)
		{
			HideText();
			
			if (InputManager.activeDevice.config.type == InputType.Joystick)
			{
				if (InputManager.activeDevice.displayName.ToLower().Contains("xbox"))
				{
					ShowText("Get speed and hold B to fly");
				}
				else
				{
					ShowText("Get speed and hold circle to fly");
				}
			}
			else
			{
				ShowText("Get speed and hold space to fly");
			}
		};

		ActiveDeviceChangedDelegate(InputManager.activeDevice);

		// wait until player has held fly for 1 second
		float flyTime = 0;
		// Fly time only grows on frames where the button is held and is not reset on release, so
		// two half-second holds also pass.
		while (flyTime < 1)
		{
			if (InputManager.activeDevice.GetButton(ButtonType.Fly))
				flyTime += Time.deltaTime;
			yield return 0;
		}

		// Second fly step: the hint switches to height control and is run once straight away, so
		// it shows without a device change.
		ActiveDeviceChangedDelegate = delegate(InputDevice a)
		{
			HideText();
			
			if (InputManager.activeDevice.config.type == InputType.Joystick)
			{
				ShowText("Drag back analog stick to gain height");
			}
			else
			{
				ShowText("Hold \"down\" arrow while flying to gain height");
			}
		};

		ActiveDeviceChangedDelegate(InputManager.activeDevice);

		bool finished = false;

		CheckPointTriggerEnterDelegate = delegate(CheckpointTriggerEvent evt)
		{
			if (Track.manager.lastElement == evt.checkpoint.transform.root.GetComponent<TrackElement>())
			{
				ShowText("Nice !");
				finished = true;
			}
			else
			{
				HideText();
			}
		};

		while (!finished)
		{
			yield return 0;
		}

		Display.cameraManager.ShowMainCamera(true);

		yield return new WaitForSeconds(3);

		// Fly restarts into the build tutorial in the same way.
		Game.stateManager.CleanupAndStart_KeepGameMode(delegate
		{
			(Game.gameModeManager.currentMode as TutorialGameMode).tutorialType = TutorialType.Build;
		});
	}

	#endregion

	#region BUILD TUTORIAL

	/// <summary>
	/// Uses MediumWall as the default shape, creates the start, then queues three generated
	/// elements that differ only in their first argument.
	/// </summary>
	void BuildTutorialScene()
	{
		// setup
		Track.queue.defaultShape = TrackShapeType.MediumWall;
		Track.builder.CreateStart();
		Track.queue.RequestShapeChange(TrackShapeType.MediumWall);
		Track.queue.RequestGenerated(0, 0, 0, 100);

		Track.queue.RequestGenerated(-0.4f, 0, 0, 100);
		Track.queue.RequestGenerated(0.4f, 0, 0, 100);
	}

	IEnumerator BuildTutorialSequence()
	{
		// Waits until the vehicle's current level element is the track's last element.
		while (player.vehicle.GetComponent<VehicleWheelController>().currentLevelElement != Track.manager.lastElement)
		{
			yield return 0;
		}

		// Yielding the returned Coroutine blocks this sequence until the player dismisses the
		// prompt, with the camera set to the gate's settings meanwhile.
		yield return ShowTextAndWait("Drive through the gate to expand the raceway", Track.gate.cameraSettings);

		int elementCounter = 10;
		ShowText("Build " + elementCounter + " track elements");

		ElementCreateDelegate = delegate(TrackElement trackElement)
		{
			// Counts only generated elements with no Gap shape at either end; every created
			// element, counted or not, triggers a trim.
			if (trackElement && trackElement.trackData is TrackElementGeneratedData
				&& (trackElement.trackData as TrackElementGeneratedData).endShape != TrackShapeType.Gap
				&& (trackElement.trackData as TrackElementGeneratedData).startShape != TrackShapeType.Gap)
			{
				elementCounter--;
				ShowText("Build " + elementCounter + " more track elements");
			}

			DeleteAllExceptActive();
		};

		while (elementCounter > 0)
		{
			yield return 0;
		}

		ShowText("Drive on the the blue lanes to build bends");

		// Cleared for the 3-second pause, so elements created then are neither counted nor
		// trimmed.
		ElementCreateDelegate = null;
		yield return new WaitForSeconds(3);

		int blueLaneElements = 2;

		ElementCreateDelegate = delegate(TrackElement trackElement)
		{
			// Any nonzero angle counts, in either direction; two such elements end this step
			// without any counter text.
			if (trackElement && trackElement.trackData is TrackElementGeneratedData
				&& Mathf.Abs(((TrackElementGeneratedData)trackElement.trackData).angle) > 0.0f)
			{
				blueLaneElements--;
			}

			DeleteAllExceptActive();
		};

		while (blueLaneElements > 0)
		{
			yield return 0;
		}

		elementCounter = 4;
		ShowText("Build " + elementCounter + " bends to the right");

		ElementCreateDelegate = delegate(TrackElement trackElement)
		{
			// Positive angles count here and negative ones in the next step, matching the right
			// and left prompts.
			if (trackElement && trackElement.trackData is TrackElementGeneratedData
				&& ((TrackElementGeneratedData)trackElement.trackData).angle > 0.0f)
			{
				elementCounter--;
				ShowText("Build " + elementCounter + " more bends to the right");
			}

			DeleteAllExceptActive();
		};

		while (elementCounter > 0)
		{
			yield return 0;
		}

		elementCounter = 4;
		ShowText("Build " + elementCounter + " bends to the left");

		ElementCreateDelegate = delegate(TrackElement trackElement)
		{
			if (trackElement && trackElement.trackData is TrackElementGeneratedData
				&& ((TrackElementGeneratedData)trackElement.trackData).angle < 0.0f)
			{
				elementCounter--;
				ShowText("Build " + elementCounter + " more bends to the left");
			}

			DeleteAllExceptActive();
		};

		while (elementCounter > 0)
		{
			yield return 0;
		}

		ShowText("Use the red borders to create very sharp bends");

		ElementCreateDelegate = null;
		yield return new WaitForSeconds(3);

		elementCounter = 4;

		ElementCreateDelegate = delegate(TrackElement trackElement)
		{
			if (trackElement && trackElement.trackData is TrackElementGeneratedData)
			{
				// Sharp means an angle beyond ±0.7: 0.8 or -0.75 count, but 0.5 does not.
				if(((TrackElementGeneratedData)trackElement.trackData).angle < -0.7f
					|| ((TrackElementGeneratedData)trackElement.trackData).angle > 0.7f)
				{
					elementCounter--;
					ShowText("Build " + elementCounter + " more sharp bends");
				}
			}

			DeleteAllExceptActive();
		};

		while (elementCounter > 0)
		{
			yield return 0;
		}

		// From here on, created elements only trigger trimming and are no longer counted.
		ElementCreateDelegate = delegate(TrackElement trackElement)
		{
			DeleteAllExceptActive();
		};

		// The goal cloud goes 1000 units along the gate's forward axis and 200 along its right
		// axis, parented to this object and registered as the mode's goal and last spawned target.
		Vector3 pos = Track.gate.transform.position + Track.gate.transform.forward * 1000 + Track.gate.transform.right * 200;
		GameObject obj = Instantiate(GetComponent<TutorialGameMode>().goalPrefab, pos, Quaternion.identity) as GameObject;
		obj.transform.parent = transform;
		gameMode.goal = obj;
		GameMode.lastSpawnedTarget = obj.transform;

		yield return ShowTextAndWait("Nice! Now build the track towards this cloud", obj.GetComponentInChildren<CameraSettings>());

		// The tutorial finishes once the gate is within 200 units of the goal, which is then
		// destroyed.
		while ((Track.gate.transform.position - obj.transform.position).magnitude > 200)
		{
			yield return 0;
		}

		GameObject.Destroy(obj);
		ShowText("You're ready to play Krautscape!");

		yield return new WaitForSeconds(3);

		// Leaves the race through the GUI state machine and opens the play menu once the game is
		// left.
		Display.gui.fsm.SetState<GUIState_RaceLeave>().OnGameLeft = delegate
		{
			Display.gui.fsm.SetState<GUIState_MenuPlay>();
		};
	}
    
    #endregion

	#region HELPERS

	/// <summary>
	/// Freezes the player and, if settings are given, overrides the vehicle camera while the
	/// message shows, until Ok or Back is pressed. Then it clears the override, unfreezes the
	/// player and skips the message.
	/// </summary>
	IEnumerator ShowTextAndWait_Coroutine(string text, CameraSettings cameraSettings)
	{
		player.msg.ShowMessage(text, 0, MessageList.Size.Small);
		
		// freeze player
		player.vehicle.SetStatus(VehicleState.Freeze);
		
		if (cameraSettings)
		{
			player.vehicle.vehicleCamera.OverrideSettings(cameraSettings);
		}
		
		// wait until player presses ok
		while (!InputManager.GetButtonDown(ButtonType.MenuOk) && !InputManager.GetButtonDown(ButtonType.MenuBack))
		{
			yield return 0;
		}
		
		player.vehicle.vehicleCamera.ClearOverride();
		player.vehicle.SetStatus(VehicleState.Car);
		
		player.msg.SkipCurrentMessage();
	}

	/// <summary>
	/// Returns the started coroutine so callers can yield until the player dismisses the message.
	/// </summary>
	Coroutine ShowTextAndWait(string text, CameraSettings cameraSettings = null)
	{
		return StartCoroutine(ShowTextAndWait_Coroutine(text, cameraSettings));
	}

	void ShowText(string text) 
	{
		player.msg.ShowMessage(text, 0, MessageList.Size.Small);
	}

	/// <summary>
	/// Skips the player's current message, which is how the hints are removed.
	/// </summary>
	void HideText() 
	{
		player.msg.SkipCurrentMessage();
	}
	
	/// <summary>
	/// The loop re-reads Count on each pass and stops five short of it, so with 5 or fewer elements
	/// nothing is destroyed.
	/// </summary>
	void DeleteAllExceptActive()
	{
		for (int i = 0; i < Track.manager.trackElements.Count - 5; i++)
		{
			Track.manager.DestroyElement(Track.manager.trackElements[i]);
		}
	}

	#endregion
}
