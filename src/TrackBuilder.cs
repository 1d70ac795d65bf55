/*
 * Drives the construction of track elements one at a time through a repeating Wait, Build, Reload
 * coroutine. Build, BuildPrefab and BuildGenerated run on the server or offline and leave a single
 * pending element. BuildLoop hands that element to Track.manager.CreateElement, and the server
 * then mirrors each phase to clients through PhaseStarted_RPC and PhaseInstantiated_RPC so their
 * loops advance in step. A vehicle entering the gate makes the server queue the next requests,
 * while a client builds a temporary preview collider for the first one. The enabled flag is
 * replicated to every peer and shows or hides check results on the newest element.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TrackBuilder : uLink.MonoBehaviour
{
    public event System.Action OnEnableBuilder;
    public event System.Action OnDisableBuilder;

	public Player activePlayer { get; private set; }
    public int previewHitCount { get; private set; }
	
	/// <summary>
	/// True from the moment an element is pending until the loop returns to Wait, so Build refuses
	/// a second element while one is queued or being built.
	/// </summary>
	public bool isBuilding { get { return buildPhase != BuildPhase.Wait || elementToBuild; } }
	public BuildPhase buildPhase { get; private set; }
	public bool builderEnabled { get; set; }
	
	/// <summary>
	/// Seconds of build time per 100 units of element line length; BuildLoop scales it by each
	/// element's length.
	/// </summary>
	private float buildTimePerHundredUnits = 0.3f;
	private float reloadTime = 0.3f;
    private Color startColor;

    /// <summary>
    /// Set on clients by the phase RPCs to release the matching wait in BuildLoop, and cleared
    /// right after each wait.
    /// </summary>
    private bool clientPhaseStarted = false;
    private bool clientPhaseInstantiated = false;

    /// <summary>
    /// Counts down the elements left before a generated element may get a pillar: Build decrements
    /// it, and placing a pillar resets it to Random.Range(3, 7), an int from 3 to 6.
    /// </summary>
    private int nextPillarIn = 0;

    /// <summary>
    /// Client-side preview of the next element, set by UpdateTemporaryCollider and cleared once the
    /// real element is created.
    /// </summary>
    public TrackElementGeneratedData tempTrackData { get; private set; }
    public Matrix4x4[] tempSections { get; private set; }

    #region static initialization functions

	private void Start()
	{
		Track.manager.OnElementCreate += OnElementCreate;
        Track.manager.OnElementDestroy += OnElementDestroy;
		Track.manager.OnClear += OnClear;	
		Track.manager.OnTrackDirectionChange += OnTrackDirectionChange;
		Track.gate.VehicleTriggerEnter += OnVehicleTriggerEnter;
		builderEnabled = true;
		// Later restarts go through the same names; stopping by name works only because the loop
		// is always started with the same string.
		ResetBuildLoop();
	}

	private void OnDestroy()
	{
		// Unity's bool test is false for destroyed objects, so these checks skip unsubscribing
		// from managers that are already gone.
		if(Track.manager)
		{
			Track.manager.OnElementCreate -= OnElementCreate;
			Track.manager.OnElementDestroy -= OnElementDestroy;
			Track.manager.OnClear -= OnClear;
			Track.manager.OnTrackDirectionChange -= OnTrackDirectionChange;
		}
		
		if(Track.gate)
		{
			Track.gate.VehicleTriggerEnter -= OnVehicleTriggerEnter;
		}
	}

    private void uLink_OnPlayerConnected(uLink.NetworkPlayer player)
    {
        // A joining player gets only the current enabled state; later changes reach it through
        // EnableBuilder's RPC.
        networkView.RPC("EnableBuilder_RPC", player, builderEnabled);
    }
	
	private void OnTrackDirectionChange(TrackDirection direction)
	{
		// Restarting puts the loop back in Wait and abandons any build or reload delay in
		// progress.
		ResetBuildLoop();
		Track.gate.UpdatePosition();
	}
	
	private void OnElementCreate(TrackElement trackElement)
	{
        // The real element replaces the preview, so the preview collider and its data are dropped.
        if (temporaryTrackCollider)
        {
            Destroy(temporaryTrackCollider);
            tempTrackData = null;
            tempSections = null;
        }

        // Check results stay visible only on the newest element, so the previous one, second from
        // last, is hidden.
        if (Track.manager.trackElements.Count > 1)
        {
            Track.manager.trackElements[Track.manager.trackElements.Count - 2].HideCheckResults();
        }
        if (builderEnabled)
        {
            Track.manager.lastElement.ShowCheckResults();
        }
	}
	
	private void OnElementDestroy(TrackElement trackElement)
	{
	}

    private void OnClear()
    {
        // Same restart as ResetBuildLoop, except the phase is forced to Wait at once and the gate
        // is moved to the cleared track.
        buildPhase = BuildPhase.Wait;
        Track.gate.UpdatePosition();
        StopCoroutine("BuildLoop");
        StartCoroutine("BuildLoop");
    }

    #endregion
	
	void Update () {
	}
	
	public void Build(TrackElementData trackData)
	{
        // Building is decided only on the server or offline; clients only follow along through the
        // phase RPCs.
        if (uLink.Network.peerType == uLink.NetworkPeerType.Client)
        {
		    throw new UnityException("Must be called on server");
        }

		if (isBuilding) {
			throw new UnityException("Build in progress");
		}

        // Every element built counts down the pillar spacing, whether or not it gets a pillar.
        nextPillarIn--;
		elementToBuild = trackData;
	}

    #region build loop

    private TrackElementData elementToBuild;
    private GameObject temporaryTrackCollider;
    
    [RPC]
    void PhaseStarted_RPC()
    {
        // Also sets the Build phase at once, so isBuilding on the client turns true before its
        // loop runs again.
        clientPhaseStarted = true;
        buildPhase = BuildPhase.Build;
    }

    [RPC]
    void PhaseInstantiated_RPC()
    {
        clientPhaseInstantiated = true;
    }

    private void ResetBuildLoop()
    {
		StopCoroutine("BuildLoop");
		StartCoroutine("BuildLoop");
	}

    IEnumerator BuildLoop()
    {
        while (true)
        {
            buildPhase = BuildPhase.Wait;

            // The server leaves this wait when Build sets a pending element; a client leaves it
            // when PhaseStarted_RPC arrives.
            while (!elementToBuild && !clientPhaseStarted)
            {
                yield return 0;
            }

            // Offline also counts as not a client here, so it creates the element too, but only a
            // real server has peers to notify.
            if (!uLink.Network.isClient)
            {
                Track.manager.CreateElement(elementToBuild);
                elementToBuild = null;


                if (uLink.Network.peerType == uLink.NetworkPeerType.Server)
                {
                    networkView.RPC("PhaseStarted_RPC", uLink.RPCMode.Others);
                }
            }

            clientPhaseStarted = false;

            buildPhase = BuildPhase.Build;


            // The server waits for the manager to finish instantiating; a client also leaves this
            // wait when PhaseInstantiated_RPC arrives.
            while (Track.manager.isInstantiating && !clientPhaseInstantiated)
            {
                yield return 0;
            }

            clientPhaseInstantiated = false;

            if (!uLink.Network.isClient && uLink.Network.peerType == uLink.NetworkPeerType.Server)
            {
                networkView.RPC("PhaseInstantiated_RPC", uLink.RPCMode.Others);
            }

            TrackElement builtElement = Track.manager.lastElement;

            // With no last element there is nothing to time, so the loop restarts from Wait.
            if (!builtElement)
            {
                ResetBuildLoop();
                yield break;
            }


            Track.gate.FadeOut(0.3f);

            // Build time scales with length: a 250-unit element waits 0.3 * 250 / 100 = 0.75 s,
            // and a Gap start shape cuts that tenfold to 0.075 s.
            float buildTime = buildTimePerHundredUnits * builtElement.sectionsLineLength / 100f;
            if (builtElement.trackData.startShape == TrackShapeType.Gap)
            {
                buildTime /= 10f;
            }
            
            yield return new WaitForSeconds(buildTime);

            // The element can be destroyed during the wait; the loop then restarts instead of
            // entering Reload.
            if (!builtElement)
            {
                ResetBuildLoop();
                yield break;
            }

            buildPhase = BuildPhase.Reload;

            // The gate reappears only when no further requests are queued, so back-to-back builds
            // keep it hidden.
            if (Track.queue.requestQueue.Count == 0)
            {
                Track.gate.FadeIn(0.3f);
            }

            yield return new WaitForSeconds(reloadTime);
        }
	}
    #endregion

	private void OnVehicleTriggerEnter (Vehicle vehicle)
	{
        if (uLink.Network.isClient)
        {
            // On a client the corrected next request is only previewed; only the server queues
            // requests.
            List<TrackRequest> request = Track.manager.lastElement.GetNextElementRequestCorrected(Track.gate.curveDir);
            if (request.Count > 0)
            {
                UpdateTemporaryCollider(request[0]);
            }
        }
        else
        {
            Track.queue.Request(Track.manager.lastElement.GetNextElementRequestCorrected(Track.gate.curveDir));


            // When the two calls' results compare unequal, a shape change back to the queue's
            // default shape is requested as well.
            if (Track.manager.lastElement.GetNextElementRequestCorrected(Track.gate.curveDir) != Track.manager.lastElement.GetNextElementRequest(Track.gate.curveDir))
            {
                Track.queue.RequestShapeChange(Track.queue.defaultShape);
            }
        }
	}



	private void UpdateTemporaryCollider(TrackRequest request)
	{
        // Each call first removes the previous preview; request types other than
        // GeneratedTrackRequest leave no new one.
        if (temporaryTrackCollider)
        {
            Destroy(temporaryTrackCollider);
        }

        if (request is GeneratedTrackRequest)
        {
            GeneratedTrackRequest realRequest = request as GeneratedTrackRequest;

            // The preview starts at the track end's current pose and direction, the same pose
            // BuildGenerated uses for real elements.
            tempTrackData = new TrackElementGeneratedData(realRequest.angle, realRequest.slope, realRequest.torque, realRequest.length, realRequest.shape,
                                                Track.end.transform.position, Track.end.transform.rotation, Track.manager.direction);

            Matrix4x4[] sections;
            temporaryTrackCollider = TrackModelGenerator.CreateTemporary(tempTrackData, out sections);

            tempSections = sections;
        }
    }

	public void EnableBuilder(bool val)
	{
		// Clients cannot change the flag; offline there are no peers, so the handler runs
		// directly.
		if(uLink.Network.isClient)
            return;
		
		if(uLink.Network.peerType == uLink.NetworkPeerType.Disconnected)
		{
			EnableBuilder_RPC(val);
		}
		else
		{
			// RPCMode.All includes the server itself, so its own flag is set by the same handler.
			networkView.RPC("EnableBuilder_RPC", uLink.RPCMode.All, val);
		}
	}

	[RPC]
	protected void EnableBuilder_RPC(bool isEnabled)
	{
		builderEnabled = isEnabled;

		if(isEnabled)
		{
            if (OnEnableBuilder != null)
            {
                OnEnableBuilder();
            }
		}
		else if (OnDisableBuilder != null)
		{
			OnDisableBuilder();
		}
		
        // Keeps the newest element's check results in line with the new flag.
        if (Track.manager.lastElement)
        {
            if (builderEnabled)
            {
                Track.manager.lastElement.ShowCheckResults();
            }
            else
            {
                Track.manager.lastElement.HideCheckResults();
            }
        }

        Debug.Log(Console.Format(ConsoleMessageType.Track, (isEnabled ? "Enable" : "Disable") + " Builder"));
	}

	public void BuildPrefab(TrackPrefabType prefabType, List<TrackAttachmentType> attachments)
	{
		TrackElementPrefabData trackData = new TrackElementPrefabData(prefabType, Track.end.transform.position, Track.end.transform.rotation, Track.manager.direction, attachments);
		
		// A GapEnd takes its shape from the first queued request, which must be a
		// GeneratedTrackRequest; otherwise the as-cast yields null and reading shape throws.
		if(prefabType == TrackPrefabType.GapEnd)
		{
			trackData.endShape = trackData.startShape = (Track.queue.requestQueue[0] as GeneratedTrackRequest).shape;
		}
		// Shapes left Undefined continue from the last element's end shape, so a last element must
		// exist here.
		if (trackData.startShape == TrackShapeType.Undefined)
		{
			trackData.startShape = Track.manager.lastElement.trackData.endShape;
		}
		if (trackData.endShape == TrackShapeType.Undefined)
		{
			trackData.endShape = Track.manager.lastElement.trackData.endShape;
		}

        bool hitPillar = CheckPillarHit(trackData);

        // A pillar is placed only if nothing else lies under the element's middle, and then only
        // when the prefab's definition asks for one.
        if (!hitPillar)
        {
            TrackPrefabDefinition def = Track.definitions.GetPrefab(prefabType);
            if (def.createPillar)
            {
                trackData.hasPillar = true;
                nextPillarIn = Random.Range(3, 7);
            }

        }
		Build(trackData);
	}
	
	public void BuildGenerated(float angle, float slope, float torque, float length, TrackShapeType shape, List<TrackAttachmentType> attachments)
	{
		TrackElementGeneratedData trackData = new TrackElementGeneratedData(angle, slope, torque, length, shape, 
																			Track.end.transform.position, Track.end.transform.rotation, Track.manager.direction, attachments);
        
        bool hitPillar = CheckPillarHit(trackData);

        // Uses the same free-space test. An attachment with forcePillar adds a pillar without
        // resetting the countdown, while a pillar-using start shape adds one only once the
        // countdown has reached zero.
        if (!hitPillar)
        {
            foreach (TrackAttachmentType attachmentType in trackData.attachments)
            {
                if (Track.definitions.GetAttachment(attachmentType).forcePillar)
                {
                    trackData.hasPillar = true;
                    break;
                }
            }
            if (Track.definitions.GetShape(trackData.startShape).usePillars && nextPillarIn <= 0)
            {
                trackData.hasPillar = true;
                nextPillarIn = Random.Range(3, 7);
            }
        }
		Build(trackData);
	}

    /// <summary>
    /// Returns true when something other than the two newest elements or a rock lies below the new
    /// element's middle section, meaning no pillar should be placed.
    /// </summary>
    private bool CheckPillarHit(TrackElementData trackData)
    {
        Matrix4x4[] sections;
        
        if (trackData is TrackElementGeneratedData)
        {
            sections = TrackModelGenerator.GetSections(trackData as TrackElementGeneratedData, TrackModelGenerator.GetHiResDivisionCount(trackData as TrackElementGeneratedData));
        }
        else
        {
            sections = TrackModelGenerator.GetSections((trackData as TrackElementPrefabData).prefabType);
        }

        // Picks the middle section: 7 sections give index 3 and 8 give index 4; the array must not
        // be empty.
        int sectionId = Mathf.FloorToInt(sections.Length / 2);

        // Section matrices are local to the element, so the element's start pose is applied first
        // to get a world position.
        Matrix4x4 mat = Matrix4x4.TRS(trackData.position, trackData.rotation, Vector3.one) * sections[sectionId];
        
        Ray ray = new Ray(MatrixUtils.GetPosition(mat), -Vector3.up);

        // The 15-unit-radius cast straight down hits every layer except Ignore Raycast.
        int layerMask = ~(1 << LayerMask.NameToLayer("Ignore Raycast"));

        foreach (RaycastHit hit in Physics.SphereCastAll(ray, 15f, float.PositiveInfinity, layerMask))
        {
            // Hits on the newest element and the one before it are skipped, as are roots tagged
            // Rock; any other hit counts.
            if (Track.manager.trackElements.Count > 0 && hit.transform.root == Track.manager.trackElements[Track.manager.trackElements.Count - 1].transform)
                continue;
            
            if (Track.manager.trackElements.Count > 1 && hit.transform.root == Track.manager.trackElements[Track.manager.trackElements.Count-2].transform)
                continue;

            if (hit.transform.root.CompareTag("Rock"))
                continue;

            return true;
        }

        return false;
    }

	public void CreateStart()
	{
		List<TrackAttachmentType> attachments = new List<TrackAttachmentType>() { TrackAttachmentType.StartCap, TrackAttachmentType.StartLights };
		// Builds the opening element: a 100-unit piece with no angle, slope or torque, carrying
		// the start cap and start lights.
		Track.queue.RequestGenerated(0f, 0f, 0f, 100f, attachments, true);
	}
}
