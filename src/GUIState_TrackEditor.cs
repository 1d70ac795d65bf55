/*
 * Drives the in-game track editor as a GUI state. Entering the state switches the game into editor
 * mode, sets the editor camera and opens the menu dialog; exiting restores the menu camera. Each
 * frame the feedback panel is refreshed, and input is handled only while that panel is active. Tab
 * flips between Track mode, which edits pieces through the static SceneEditor state and
 * Track.queue, and Environment mode, which places rocks in front of the camera at a distance
 * adjusted by the scroll wheel.
 */
using UnityEngine;
using System;

public class GUIState_TrackEditor : GUIState 
{
	[SerializeField]
	private Material placementMaterial;
	private Material originalMaterial;
	private EditorCameraSettings editorCamera;
	private GameObject envObjPreview;

	public static TrackEditMode editMode = TrackEditMode.Track;
    [SerializeField]
    private float scrollSpeed=0.5f;
	[SerializeField]
    private Vector2 rockDistanceMinMax = new Vector2(50,100);

    TrackShapeType[] trackShapeTypes = new TrackShapeType[] 
    {
        TrackShapeType.NarrowWall,
        TrackShapeType.Medium,
        TrackShapeType.MediumWall,
        TrackShapeType.MediumWallWithAttachments
    };
    TrackShapeType trackShapeType
    {
        get
        {
            // Wraps over all four shapes: index 5 gives 5 % 4 = 1.
            int i = CircularModulo(currentTackShapeTypeIndex, trackShapeTypes.Length);
            return trackShapeTypes[i];
        }
    }

    /// <summary>
    /// The index is never bounded; trackShapeType wraps it on read, so decrementing below zero is
    /// fine: -1 maps to 3.
    /// </summary>
    int _currentTackShapeTypeIndex = 0;
    int currentTackShapeTypeIndex
    {
        get
        {
            return _currentTackShapeTypeIndex;
        }
        set
        {
            _currentTackShapeTypeIndex = value;
        }
    }

    TrackAttachmentType[] attachmentTypes;

    TrackAttachmentType attachmentType
    {
        get
        {
            // Wraps over all but the last entry: with five enum values, index 4 gives 4 % 4 = 0.
            // attachmentTypes must be filled by OnEnterState before this is read.
            int i = CircularModulo(currentAttachmentIndex, attachmentTypes.Length - 1);
            return attachmentTypes[i];
        }
    }
    int _currentAttachmentIndex = 0;
    int currentAttachmentIndex
    {
        get
        {
            return _currentAttachmentIndex;
        }
        set
        {
            _currentAttachmentIndex = value;
        }
    }

	TrackEditorMenuDialog _menuDialog;
	public TrackEditorMenuDialog menuDialog 
	{ 
		get 
		{
			// Looked up once and cached; the search repeats only while the cached reference reads
			// as null, for example after the dialog is destroyed.
			if (!_menuDialog)
			{
				_menuDialog = FindObjectOfType<TrackEditorMenuDialog>();
			}
			return _menuDialog;
		}
	}
	TrackEditorFeedback _feedback;
    protected TrackEditorFeedback feedback
	{ 
		get 
		{
			if (!_feedback)
			{
				_feedback = FindObjectOfType<TrackEditorFeedback>();
			}
			return _feedback;
		}
	}

    public override void OnEnterState(ObjectFSMState previousState)
    {
        base.OnEnterState(previousState);

        // Filled before anything reads attachmentType, since UpdateFeedback depends on it every
        // frame.
        attachmentTypes = (TrackAttachmentType[])Enum.GetValues(typeof(TrackAttachmentType));

        SetBackAction(() =>
        {
            Display.gui.ShowDialogFromPrefab(Display.gui.trackEditorMenuDialogPrefab);
        });

        SceneEditor.editorActive = true;
		SceneEditor.trackName = null;

        Game.stateManager.CleanupAndActivateEditorMode(()=>
        {
            Track.builder.CreateStart();    
        });

		editorCamera = GetComponentInChildren<EditorCameraSettings>();
		Display.cameraManager.mainCamera.settings = editorCamera.cameraSettings;

		Display.gui.ShowDialogFromPrefab(Display.gui.trackEditorMenuDialogPrefab);

		editMode = TrackEditMode.Track;
		menuDialog.menuObject.SetActive(true);
		// The feedback panel is visible only when the menu is hidden; here the menu was just
		// shown, so input handling in Update stays off until the menu closes.
		menuDialog.feedbackObject.SetActive(!menuDialog.menuObject.activeSelf);
    }

    public override void OnExitState(ObjectFSMState nextState)
    {
        base.OnExitState(nextState);
		
		editMode = TrackEditMode.Off;	
		
		Display.cameraManager.mainCamera.settings = Display.cameraManager.cameraSettingsMenu;
		
		if(envObjPreview)
			Destroy(envObjPreview);
    }



    public override void Update()
    {
        base.Update();

		UpdateFeedback();

		// Editing input stops whenever the feedback panel is missing or hidden, so menu navigation
		// and editing never overlap.
		if(!feedback || !feedback.gameObject.activeSelf)
			return;
		

		if (Input.GetKeyDown( KeyCode.Tab ) )
		{
			editMode = editMode == TrackEditMode.Track ? TrackEditMode.Environment : TrackEditMode.Track;

			// Dropping the preview lets Environment mode create a fresh one.
			if(envObjPreview!=null)
				Destroy(envObjPreview);

			// Sets the middle of the allowed distances, 75 with the default 50..100.
			currentDistance = (rockDistanceMinMax.y + rockDistanceMinMax.x) * 0.5f;

		}

		switch(editMode)
		{
			case TrackEditMode.Track:
				TrackModeInputUpdate();
				break;
			case TrackEditMode.Environment:
				EnvironmentModeInputUpdate();
				break;
			// Any other mode, such as Off, falls through to this error.
			default:
				Debug.LogError("Unknow edit mode!?");
				break;
		}
		
    }

	private void UpdateFeedback()
	{
		if(!feedback)
			return;
		
		feedback.modeText = editMode.ToString()+" Mode";	
		feedback.attachmentText = attachmentType.ToString();
		string attachmentString = "Connected attachments: \n \n";
		int attachmentCount = 0;
        for(int i = 0; i < attachmentTypes.Length; i++)
        {
            // Without a selection nothing is listed, so the text ends in "None".
            if(SceneEditor.selectedElement!=null && SceneEditor.selectedElement.HasAttachment(attachmentTypes[i]))
            {
                attachmentString += attachmentTypes[i].ToString() + "\n";
                attachmentCount++;
            }
        }

		if(attachmentCount ==0)
			attachmentString += "None";
        

		feedback.allAttachmentText =attachmentString;

        feedback.selectedSpecialShape = trackShapeType.ToString();
	}


	
    void TrackModeInputUpdate()
    {
        if (Input.GetKeyDown(KeyCode.Comma))
        {
            // From no selection, both Comma and Period jump to the last element. A null neighbour
            // clears the selection, which switches to the build branch below.
            if (SceneEditor.selectedElement == null)
            {
                SceneEditor.selectedElement = Track.manager.lastElement;
            }
            else
            {
                SceneEditor.selectedElement = SceneEditor.selectedElement.PreviousElement;
            }
        }

        if (Input.GetKeyDown(KeyCode.Period))
        {
            if (SceneEditor.selectedElement == null)
            {
                SceneEditor.selectedElement = Track.manager.lastElement;
            }
            else
            {
                SceneEditor.selectedElement = SceneEditor.selectedElement.NextElement;
            }
        }

        // With nothing selected, input shapes the next piece to build; with a piece selected, it
        // edits that piece's attachments.
        if (SceneEditor.selectedElement == null)
        {
            if (InputManager.selectDirection == SelectDirection.Left)
            {
                SceneEditor.trackCurve--;
            }

            if (InputManager.selectDirection == SelectDirection.Right)
            {
                SceneEditor.trackCurve++;
            }

            if (InputManager.selectDirection == SelectDirection.Up)
            {
                SceneEditor.trackSlope--;
            }
            if (InputManager.selectDirection == SelectDirection.Down)
            {
                SceneEditor.trackSlope++;
            }
            if (InputManager.GetButtonDown(ButtonType.Fly))
            {
                // Sends the requests built from the current curve, slope and length; with no track
                // yet, this is an empty list.
                Track.queue.Request(SceneEditor.GetCurrentBuildRequest());
            }

            if (Input.GetKeyDown(KeyCode.A))
            {
                currentTackShapeTypeIndex--;
            }
            if (Input.GetKeyDown(KeyCode.D))
            {
                currentTackShapeTypeIndex++;
            }
            if (Input.GetKeyDown(KeyCode.S))
            {
                Track.queue.RequestShapeChange(trackShapeType);
            }

            if (Input.GetKeyDown(KeyCode.R))
            {
                if(Track.manager.lastElement)
                    Track.manager.DestroyElement(Track.manager.lastElement);
            }

            // Clamping runs after all the increments, so Right at curve 2 goes to 3 and is pulled
            // back to 2.
            SceneEditor.trackSlope = Mathf.Clamp(SceneEditor.trackSlope, -1, 1);
            SceneEditor.trackCurve = Mathf.Clamp(SceneEditor.trackCurve, -2, 2);


        }
        else 
        {
            if (InputManager.selectDirection == SelectDirection.Up)
            {
                currentAttachmentIndex++;
            }
            if (InputManager.selectDirection == SelectDirection.Down)
            {
                currentAttachmentIndex--;
            }

            // The None entry is never toggled onto a piece; Fly adds the chosen attachment if it
            // is missing and removes it if present.
            if (InputManager.GetButtonDown(ButtonType.Fly) && attachmentType != TrackAttachmentType.None)
            {
                if (SceneEditor.selectedElement.HasAttachment(attachmentType))
                {
                    SceneEditor.selectedElement.RemoveAttachment(attachmentType);
                }
                else
                {
                    SceneEditor.selectedElement.AddAttachment(attachmentType);
                }
            }
            if(InputManager.GetButtonDown(ButtonType.MenuPause))
            {
                // MenuPause moves the selection back to the newest piece.
                SceneEditor.selectedElement = Track.manager.lastElement;
            }
            // Removes the selected piece, unless it is the first one.
            if (Input.GetKeyDown(KeyCode.R) && SceneEditor.selectedElement != Track.manager.trackElements[0])
            {
                Track.manager.DestroyElement(SceneEditor.selectedElement);
            }

        }
    }
     
    float _currentDistance;
    float currentDistance
    {
        get
        {
            return _currentDistance;
        }
        set
        {
            // Every write is clamped, so scrolling past the range stays at the bound: 120 becomes
            // 100 with the default 50..100.
            _currentDistance = Mathf.Clamp(value, rockDistanceMinMax.x, rockDistanceMinMax.y);
        }
    }
    
    void OnGUI()
    {
						
		Event currentEvent = Event.current;

		if (currentEvent.type == EventType.ScrollWheel ) 
		{
			// Scrolling with delta.y 3 at speed 0.5 pulls the placement point 1.5 units toward the
			// camera.
			currentDistance -= (currentEvent.delta.y * scrollSpeed);
		}
	}
	void EnvironmentModeInputUpdate()
	{
        // Only rocks are placed in this mode.
        EnvironmentObjectType type = EnvironmentObjectType.Rock;
		
		

		Camera currentCamera = Display.cameraManager.mainCamera.camera;
		
		Ray ray = currentCamera.ScreenPointToRay (Input.mousePosition);


  		// Holding the right mouse button hides the preview, so the raycast on release can hit the
  		// object under the cursor; the preview is rebuilt on the next frame after the button comes
  		// up.
  		if( Input.GetMouseButtonDown(1) )
		{
			Destroy(envObjPreview);
		}

		RaycastHit hit;
		if (Input.GetMouseButtonUp (1) && Physics.Raycast (ray, out hit)) 
		{
			Debug.Log(hit.collider.transform.root.name);
			// Only objects whose root carries EnvironmentObject are deleted, which keeps track
			// pieces out of reach.
			if(hit.collider.transform.root.GetComponent<EnvironmentObject>())
			{
				Destroy (hit.collider.transform.root.gameObject);
			}
		}

		if(!envObjPreview && !Input.GetMouseButton(1))
		{

			envObjPreview = Instantiate(Track.environment.GetDefinition(type).prefab) as GameObject;

			envObjPreview.name = "Preview";

			MeshRenderer mRenderer = envObjPreview.GetComponentInChildren<MeshRenderer>();

			// The prefab's material is kept so that placed objects can get it back; the preview
			// shows placementMaterial instead.
			originalMaterial = mRenderer.material;
			mRenderer.material = placementMaterial;

		}

		if(!envObjPreview)
			return;

		// The preview floats straight ahead of the camera at currentDistance.
		Vector3 target = currentCamera.transform.forward * currentDistance + currentCamera.transform.position;

		
		envObjPreview.transform.position = target;
		Debug.DrawLine(currentCamera.transform.position,target,Color.blue);
		
		if (Input.GetMouseButtonDown(0))
		{
			EnvironmentObject envObj = Track.environment.CreateObject( type, envObjPreview.transform.position, envObjPreview.transform.rotation ,envObjPreview.transform.localScale);
			MeshRenderer mRenderer = envObj.gameObject.GetComponentInChildren<MeshRenderer>();
			
			// The placed copy is built by Track.environment, and its first mesh renderer gets the
			// saved material back.
			mRenderer.material = originalMaterial;
		}
	}


    int CircularModulo( int x, int n)
    {
        // C# % keeps the sign of x, so adding n moves negatives into 0..n-1: -5 % 4 = -1, plus 4
        // gives 3. n must be non-zero, or this throws DivideByZeroException.
        int result = x % n;

        if (result < 0)
            result += n;

        return result;
    }



}
