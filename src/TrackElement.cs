/*
 * Builds and runs one piece of a networked track. Init_RPC generates its meshes, LODs, attachments
 * and renderer list, registers it with Track.manager and fades it in; most other methods then act
 * on the renderers collected there. For the manager's lastElement, RefreshCheckResults asks
 * Track.check for five candidate continuations keyed -2 to 2, and the request getters read that
 * cache, refilling it when it is empty. Boosts, snake boost caps and attachment changes start on
 * the server or offline and reach other peers through uLink RPCs. The boost wave passes from
 * element to element through NextElement.
 */
using System.Collections.Generic;
using UnityEngine;
using Network = uLink.Network;
using NetworkView = uLink.NetworkView;
using NetworkPeerType = uLink.NetworkPeerType;
using RPCMode = uLink.RPCMode;

[RequireComponent(typeof(NetworkView))]
public class TrackElement : uLink.MonoBehaviour
{	
	/// <summary>
	/// Shared by all instances; each Init_RPC increments it, so uid values are 1, 2, 3… in the
	/// order elements are initialized on this peer.
	/// </summary>
	public static int idCounter = 0;

	public int uid { get; private set; }

	private Mesh[] generatedMeshes;

	/// <summary>
	/// -1 marks "not yet computed". Once computed, the value is kept, so sections must already be
	/// final when it is first read.
	/// </summary>
	private float _sectionsLineLength = -1;
	public float sectionsLineLength
	{
		get
		{
			// Returns 0 without caching while sections is null, so a read before Init_RPC does not
			// freeze a zero length.
			if (sections == null) return 0;

			if (_sectionsLineLength == -1)
				_sectionsLineLength = TrackUtils.CalculateSectionLength(sections);

			return _sectionsLineLength;
		}
	}
	
	private TrackSpawn _spawn;
	public TrackSpawn spawn
	{
		get
		{
			if (!_spawn)
			{
		 		// Created lazily from the manager's prefab and parented to this element, so it
		 		// moves with the element and is destroyed with it.
		 		var sp = ((GameObject)Instantiate(Track.manager.spawnPointsPrefab, transform.position, transform.rotation)) as GameObject;
				sp.name = "Spawn Points";
				sp.transform.parent = transform;

				_spawn = sp.GetComponent<TrackSpawn>();

				// _spawn is assigned first because UpdateSpawnDir reads the spawn property again;
				// otherwise the getter would re-enter and instantiate more objects. UpdateSpawnDir
				// also reads trackData and endPoint.
				UpdateSpawnDir();
			}

			return _spawn;
		}
	}

	public TrackElement NextElement
	{
		get
		{
			// The neighbours are found by this element's index in the manager's trackElements
			// list, so they change whenever elements are added to or removed from that list.
			int id = Track.manager.GetLevelElementId(this);

			id++;

			// The id > 0 test means index 0 is never returned as the next element.
			if (id > 0 && id < Track.manager.trackElementCount) return Track.manager.trackElements[id];
			else return null;
		}
	}
	public TrackElement PreviousElement
	{
		get
		{
			int id = Track.manager.GetLevelElementId(this);

			id--;

			if (id >= 0 && id < Track.manager.trackElementCount) return Track.manager.trackElements[id];
			else return null;
		}
	}
	
	public Transform endPoint;

	public Matrix4x4[] sections;

	public Dictionary<TrackAttachmentType, GameObject> attachmentObjects {get;set;}

	public AudioClip[] boostSounds;
	public AudioClip trackShapeChange;
	public AudioClip[] trackNormalBuilt;

	public TrackElementData trackData{get;set;}

	public GameObject hiResObj;
	public GameObject lowResObj;
	public GameObject colliderObj;

	public bool initialized { get; private set; }
	
	[RPC]
	public void Init_RPC(TrackElementData trackData)
	{
		// A second call is refused, so the model, the event subscriptions and uid are created only
		// once per element.
		if (initialized)
			throw new UnityException("Already Initialized");

		idCounter++;
		uid = idCounter;

		if (trackData)
		{
			this.trackData = trackData;

			//Fix position
			transform.position = trackData.position;
			transform.rotation = trackData.rotation;
		}

		name = "TrackElement" + uid;

		// With no trackData, no model, LODs, attachments or sound are created, but renderers,
		// style, fade and registration still run.
		if (trackData)
		{
			//Create new track model
			TrackModelGenerator.CreateModel(gameObject, trackData, out hiResObj, out lowResObj, out colliderObj, out endPoint, out sections);
			
			//Add attachments
			attachmentObjects = TrackModelGenerator.AddAttachments(gameObject, trackData.attachments, sections, trackData);
			TrackModelGenerator.AddDefaultAttachments(gameObject, sections, trackData);

			LODGroup lodGroup = GetComponent<LODGroup>(); 

			// LOD 0 uses the high-resolution renderers until the object covers less than 15% of
			// the screen height, then the low-resolution ones down to 1%; below that nothing is
			// drawn.
			LOD[] lods = new LOD[2] {
					new LOD(0.15f, hiResObj.GetComponentsInChildren<Renderer>()),
					new LOD(0.01f, lowResObj.GetComponentsInChildren<Renderer>())
			};

			lodGroup.SetLODS(lods);
			lodGroup.RecalculateBounds();

			UpdateDirection();

			AudioClip audioClip = null;
			// A shape change is silent while TrackLoadManager is loading; an unchanged shape
			// always plays a random built clip, picked from the whole array because Random.Range's
			// int upper bound is exclusive.
			if (trackData.startShape != trackData.endShape)
			{
				if (!TrackLoadManager.isLoading)
					audioClip = trackShapeChange;
			}
			else audioClip = trackNormalBuilt[UnityEngine.Random.Range(0, trackNormalBuilt.Length)];

			if (audioClip) gameObject.PlayClip(audioClip);
		}
			
		// Only renderers using the Custom/Track shader and not tagged NoFadein are collected.
		// Every later fade, style, direction and boost effect works on this list only.
		var meshRenderers = GetComponentsInChildren<MeshRenderer>();
		for (int i = 0; i < meshRenderers.Length; i++)
		{
			if (!meshRenderers[i].sharedMaterial) print(meshRenderers[i].gameObject.name);
			if (!meshRenderers[i].sharedMaterial.shader) print(meshRenderers[i].gameObject.name);

			if (meshRenderers[i].sharedMaterial.shader.name == "Custom/Track" && meshRenderers[i].CompareTag("NoFadein") == false)
				trackRenderers.Add(meshRenderers[i]);
		}

		HandleOnStyleChange(Game.styleManager.currentStyle);
		
		FadeTrack();

		// This runs before AddElement. If the manager's lastElement is not yet this element, the
		// cache stays empty, and GetNextElementRequest fills it on first use.
		RefreshCheckResults();
		
		// Events are subscribed only after the model exists, because the handlers read trackData
		// and endPoint. Both subscriptions are removed in OnDestroy.
		Track.manager.AddElement(this);
		Track.manager.OnTrackDirectionChange += OnTrackDirectionChange;

		Game.styleManager.OnStyleChange += HandleOnStyleChange;

		initialized = true;
	}
	
	/// <summary>
	/// Accessing .material gives each renderer its own material instance, so the textures are set
	/// per element rather than on the shared asset.
	/// </summary>
	private void HandleOnStyleChange(Style style)
	{
		foreach (var t in trackRenderers)
		{
			t.material.SetTexture("_MainTex", style.trackTexture);
			t.material.SetTexture("_RimTex", style.trackTextureRim);
		}
	}

	public void SetCurveDirTexture(float dirNormalized)
	{
		foreach (Renderer t in trackRenderers)
		{
			t.material.SetFloat("_Dir", dirNormalized);
		}
	}

	public void SetCurveDirTextureStrength(float strength)
	{
		foreach (Renderer t in trackRenderers)
		{
			t.material.SetFloat("_DirStrength", strength);
		}
	}

	void OnDestroy()
	{
		//Destroy meshes
		var meshFilters = GetComponentsInChildren<MeshFilter>();
		// Only meshes flagged DontSave are destroyed here; shared meshes with other flags are left
		// alone.
		foreach (MeshFilter mesh in meshFilters)
			if (mesh.sharedMesh && mesh.sharedMesh.hideFlags == HideFlags.DontSave)
				Destroy(mesh.sharedMesh);

		var meshColliders = GetComponentsInChildren<MeshCollider>();
		foreach (MeshCollider col in meshColliders)
			if (col.sharedMesh && col.sharedMesh.hideFlags == HideFlags.DontSave)
				Destroy(col.sharedMesh);
		
		if (Track.manager)
		{
			//Remove from list in case it further up the chain is destroyed
			if (Track.manager.trackElements.Contains(this)) Track.manager.RemoveElement(this);

			Track.manager.OnTrackDirectionChange -= OnTrackDirectionChange;
		}

		if (Game.styleManager)
			Game.styleManager.OnStyleChange -= HandleOnStyleChange;
	}

	private List<Vehicle> touchVehicles = new List<Vehicle>();
	/// <summary>
	/// The list stays free of duplicates, so a vehicle touching the element many times is stored
	/// once.
	/// </summary>
	public void Touch(Vehicle vehicle)
	{
		if (touchVehicles.Contains(vehicle)) return;
		touchVehicles.Add(vehicle);
	}
	
	void OnTrackDirectionChange(TrackDirection direction)
	{
		UpdateDirection();
		RefreshCheckResults();
	}
	
	void UpdateDirection()
	{
		// The product of the manager's direction and the element's own direction. The same value
		// is used as the V texture scale, so the track texture flips when the two directions
		// disagree.
		TrackDirection actualDirection = (TrackDirection)((int)Track.manager.direction * (int)trackData.direction);

		UpdateSpawnDir();

		foreach (Renderer r in trackRenderers)
		{
			r.material.SetTextureScale("_MainTex", new Vector2(1, (float)actualDirection));
			r.material.SetTextureScale("_MainTex2", new Vector2(1, (float)actualDirection));

			if (actualDirection == TrackDirection.Backward)
			{
				// With a flipped V scale, the offset of 1 keeps the texture within the same 0..1
				// range.
				r.material.SetTextureOffset("_MainTex", new Vector2(0, 1));
				r.material.SetTextureOffset("_MainTex2", new Vector2(0, 1));
			}
			else
			{
				r.material.SetTextureOffset("_MainTex", new Vector2(0, 0));
				r.material.SetTextureOffset("_MainTex2", new Vector2(0, 0));
			}
		}
	}

	private void UpdateSpawnDir()
	{
		TrackDirection actualDirection = (TrackDirection)((int)Track.manager.direction * (int)trackData.direction);

		// A backward-running element spawns at its endPoint, turned 180 degrees, so spawned
		// objects face the direction of travel.
		if (actualDirection == TrackDirection.Backward)
		{
			spawn.transform.position = endPoint.position;
			spawn.transform.rotation = endPoint.rotation * Quaternion.Euler(0, 180, 0);
		}
		else
		{
			spawn.transform.position = transform.position;
			spawn.transform.rotation = transform.rotation;
		}
	}
	
	
	void FadeTrack()
	{
		foreach (Renderer r in trackRenderers)
		{
			r.material.SetFloat("_Fade", 0);
		}

		// iTween calls FadeCallback by name each frame with a value rising from 0 to 1 over 0.5
		// seconds; FadeComplete is named as its oncomplete target.
		iTween.ValueTo(gameObject, iTween.Hash("from", 0, "to", 1, "onupdate", "FadeCallback", "time", 0.5, "oncomplete", "FadeComplete"));
	}
	
	void FadeCallback(float value)
	{
		foreach (Renderer r in trackRenderers)
		{
			r.material.SetFloat("_Fade", value);
		}
	}
	
	void FadeComplete()
	{
		
	}
	
	//Gap check stuff
	public bool NoValidNextTrack()
	{
		// True only when the first request of every one of the five directions is corrected. The
		// non-short-circuit & evaluates all five lookups.
		return ((GetNextElementRequest(-2)[0] as DynamicTrackRequest).isCorrected &
				(GetNextElementRequest(-1)[0] as DynamicTrackRequest).isCorrected &
				(GetNextElementRequest(0)[0] as DynamicTrackRequest).isCorrected &
				(GetNextElementRequest(1)[0] as DynamicTrackRequest).isCorrected &
				(GetNextElementRequest(2)[0] as DynamicTrackRequest).isCorrected);
	}

	/// <summary>
	/// Returns 1 only for an outer direction (plus or minus 2) whose best corrected request still
	/// needs correction. Every other case, also an empty request list, returns 0.
	/// </summary>
	public int GetTriggerBoostDir(int dir)
	{
		// Always queries the manager's lastElement, not this element.
		List<TrackRequest> requests = Track.manager.lastElement.GetNextElementRequestCorrected(dir);
		if (requests.Count == 0 || (requests[0] as DynamicTrackRequest).isCorrected)
		{
			//Dir ok
		}
		else if (Mathf.Abs(dir) == 2)
			return 1;
		
		return 0;
	}
	

	//Find the nearest direction whose dynamic request needs no correction
	public List<TrackRequest> GetNextElementRequestCorrected(int dir)
	{
		// The cache is refilled when empty. It stays empty when this is not the last element or is
		// a GapStart prefab, and then an empty list is returned.
		if (checkResults.Count == 0) RefreshCheckResults();

		if (checkResults.Count == 0) return new List<TrackRequest>();

		// A request that is not corrected is taken as usable as it stands, so the asked-for
		// direction wins if it is usable.
		if (!(checkResults[dir][0] as DynamicTrackRequest).isCorrected)
			return checkResults[dir];

		// Steps toward 0 on the same side, then back out to 2. For dir 2 the order is 1, 0, 1, 2;
		// for dir -1 it is 0, -1, -2. Mathf.Sign(0) is 1, so dir 0 checks 1 and 2.
		int i = dir;
		while (Mathf.Abs(i) > 0)
		{
			i = (Mathf.Abs(i) - 1) * (int)Mathf.Sign(dir);
			if (!(checkResults[i][0] as DynamicTrackRequest).isCorrected)
				return checkResults[i];
		}

		while (Mathf.Abs(i) < 2)
		{
			i = (Mathf.Abs(i) + 1) * (int)Mathf.Sign(dir);
			if (!(checkResults[i][0] as DynamicTrackRequest).isCorrected)
				return checkResults[i];
		}

		// The opposite side is reached only here, in the order 0, same-side 1, other-side 1,
		// other-side 2, same-side 2. For dir 2 that is 0, 1, -1, -2, 2.
		i = 0;
		if (!(checkResults[i][0] as DynamicTrackRequest).isCorrected)
			return checkResults[i];
		
		i = 1 * (int)Mathf.Sign(dir);
		if (!(checkResults[i][0] as DynamicTrackRequest).isCorrected)
			return checkResults[i];

		i = -1 * (int)Mathf.Sign(dir);
		if (!(checkResults[i][0] as DynamicTrackRequest).isCorrected)
			return checkResults[i];
		
		i = -2 * (int)Mathf.Sign(dir);
		if (!(checkResults[i][0] as DynamicTrackRequest).isCorrected)
			return checkResults[i];

		i = 2 * (int)Mathf.Sign(dir);
		if (!(checkResults[i][0] as DynamicTrackRequest).isCorrected)
			return checkResults[i];
		
		// When every direction needs correction, the straight (key 0) requests are returned.
		return checkResults[0];
	}
	
	public List<TrackRequest> GetNextElementRequest(int dir)
	{
		if (checkResults.Count == 0) RefreshCheckResults();

		if (checkResults.ContainsKey(dir))
			return checkResults[dir];
		else
			return new List<TrackRequest>();
	}
	
	bool showCheckResults;
	/// <summary>
	/// Keys -2..2 each map to the requests from one CheckGenerated call; the dictionary is empty
	/// until RefreshCheckResults fills it, and attachment changes clear it again.
	/// </summary>
	Dictionary<int, List<TrackRequest>> checkResults = new Dictionary<int, List<TrackRequest>>();
	List<Renderer> trackRenderers = new List<Renderer>();

	void RefreshCheckResults()
	{
		checkResults.Clear();

		// Only the current end of the track gets continuation checks.
		if (this != Track.manager.lastElement) return;

		if (trackData is TrackElementPrefabData && (trackData as TrackElementPrefabData).prefabType == TrackPrefabType.GapStart)
			return;
		
		// When the element runs against the manager's direction, the check starts at its start
		// point turned 180 degrees and every key is negated. Key 2 then holds the -0.8 check
		// instead of 0.8.
		int matchDirection = 1;
		Vector3 checkPosition = endPoint.position;
		Quaternion checkRotation = endPoint.rotation;
		if (trackData.direction != Track.manager.direction)
		{
			matchDirection = -1;
			checkPosition = transform.position;
			checkRotation = transform.rotation * Quaternion.Euler(0, 180, 0);
		}

		// The five checks differ only in the third argument, key × 0.4 when matchDirection is 1:
		// -0.8, -0.4, 0, 0.4, 0.8.
		checkResults.Add(-2 * matchDirection, Track.check.CheckGenerated(
										checkPosition,
										checkRotation,
										-0.8f,
										0,
										0,
										150,
										trackData.endShape));
		
		checkResults.Add(-1 * matchDirection, Track.check.CheckGenerated(
										checkPosition,
										checkRotation,
										-0.4f,
										0,
										0,
										150,
										trackData.endShape));
		
		checkResults.Add(0 * matchDirection, Track.check.CheckGenerated(
										checkPosition,
										checkRotation,
										0.0f,
										0,
										0,
										150,
										trackData.endShape));
		
		checkResults.Add(1 * matchDirection, Track.check.CheckGenerated(
										checkPosition,
										checkRotation,
										0.4f,
										0,
										0,
										150,
										trackData.endShape));
		
		checkResults.Add(2 * matchDirection, Track.check.CheckGenerated(
										checkPosition,
										checkRotation,
										0.8f,
										0,
										0,
										150,
										trackData.endShape));

		// Restarts the curve overlay tween from 0 so it matches the new results.
		if (showCheckResults) ShowCheckResults();
	}

	/// <summary>
	/// The flag persists, so every later RefreshCheckResults on this element shows the overlay
	/// again.
	/// </summary>
	public void ShowCheckResults()
	{
		showCheckResults = true;
		SetBlackFadeTargets();
		iTween.ValueTo(gameObject, iTween.Hash("from", 0, "to", 1, "onupdate", "CurveFadeCallback", "time", 0.3));
	}

	public void HideCheckResults()
	{
		if (!showCheckResults) return;
		showCheckResults = false;
		SetBlackFadeTargets();
		// Fades the _Curve values back from the targets to 1 over 0.3 seconds, using targets
		// recomputed from the current cache.
		iTween.ValueTo(gameObject, iTween.Hash("from", 1, "to", 0, "onupdate", "CurveFadeCallback", "time", 0.3));
	}

	private float blackFadeTarget0;
	private float blackFadeTarget1;
	private float blackFadeTarget2;
	private float blackFadeTarget3;
	private float blackFadeTarget4;

	void SetBlackFadeTargets()
	{
		// A target is 0 when its key exists and the first request is a prefab request or is
		// corrected, otherwise 1. A missing key always gives 1.
		blackFadeTarget0 = checkResults.ContainsKey(-2) && (checkResults[-2][0] is PrefabTrackRequest || (checkResults[-2][0] as DynamicTrackRequest).isCorrected) ? 0 : 1;
		blackFadeTarget1 = checkResults.ContainsKey(-1) && (checkResults[-1][0] is PrefabTrackRequest || (checkResults[-1][0] as DynamicTrackRequest).isCorrected) ? 0 : 1;
		blackFadeTarget2 = checkResults.ContainsKey(0) && (checkResults[0][0] is PrefabTrackRequest || (checkResults[0][0] as DynamicTrackRequest).isCorrected) ? 0 : 1;
		blackFadeTarget3 = checkResults.ContainsKey(1) && (checkResults[1][0] is PrefabTrackRequest || (checkResults[1][0] as DynamicTrackRequest).isCorrected) ? 0 : 1;
		blackFadeTarget4 = checkResults.ContainsKey(2) && (checkResults[2][0] is PrefabTrackRequest || (checkResults[2][0] as DynamicTrackRequest).isCorrected) ? 0 : 1;
	}

	/// <summary>
	/// Interpolates each _Curve value from 1 toward its target. With target 0 and value 0.5 the
	/// material gets 0.5.
	/// </summary>
	void CurveFadeCallback(float value)
	{
		foreach (Renderer r in trackRenderers)
		{
			r.material.SetFloat("_Curve0", Mathf.Lerp(1, blackFadeTarget0, value));
			r.material.SetFloat("_Curve1", Mathf.Lerp(1, blackFadeTarget1, value));
			r.material.SetFloat("_Curve2", Mathf.Lerp(1, blackFadeTarget2, value));
			r.material.SetFloat("_Curve3", Mathf.Lerp(1, blackFadeTarget3, value));
			r.material.SetFloat("_Curve4", Mathf.Lerp(1, blackFadeTarget4, value));
		}
	}

	public void BoostEffectServer(TrackButtonType type, TrackButtonPosition position)
	{
		StartCoroutine(BoostEffectServer_Coroutine(type, position));
	}
	
	/// <summary>
	/// Runs only on the server or offline. Each element waits 0.1 seconds and passes the boost on,
	/// so with three elements after this one the obstacle request follows about 0.4 seconds after
	/// the call.
	/// </summary>
	System.Collections.IEnumerator BoostEffectServer_Coroutine(TrackButtonType type, TrackButtonPosition position)
	{
		if (Network.isClient) yield break;

		yield return new WaitForSeconds(boostFadeInDuration);

		TrackElement nextElement = NextElement;
		if (nextElement)
		{
			//Launch next boost element
			nextElement.BoostEffectServer(type, position);
		}
		else if (Network.peerType == NetworkPeerType.Server || Network.peerType == NetworkPeerType.Disconnected)
		{
			//Create next track element
			Track.queue.RequestObstacle(type, position);
			
			//Launch after element got created
			Track.manager.OnElementCreate += OnBoostElementCreate;
		}
	}

	void OnBoostElementCreate(TrackElement trackElement)
	{
		trackElement.ShowBoostVisual();
		// Unsubscribing here makes the handler one-shot, so only the first element created
		// afterwards shows the boost.
		Track.manager.OnElementCreate -= OnBoostElementCreate;
	}

	public bool snakeBoostOn { get; set; }
	public void BlackSnakeBoost(bool isBoost)
	{
		if (Network.isClient) throw new UnityException("BlackSnakeBoost - Don't do this on client");

		// Does nothing if the flag already equals isBoost.
		if (snakeBoostOn == isBoost) return;

		if (Network.peerType == NetworkPeerType.Disconnected)
		{
			BlackSnakeBoost_RPC(isBoost);
		}
		else if (Network.peerType == NetworkPeerType.Server)
		{
			// Sent with RPCMode.All, not buffered, unlike attachment changes, so only peers
			// connected now receive it.
			networkView.RPC("BlackSnakeBoost_RPC", RPCMode.All, isBoost);
		}
	}

	[RPC]
	public void BlackSnakeBoost_RPC(bool isBoost)
	{
		// Only the server or offline peer removes the attachment, because RemoveAttachment throws
		// on clients and itself sends the buffered RPC to them.
		if (!Network.isClient && HasAttachment(TrackAttachmentType.ButtonCenter)) RemoveAttachment(TrackAttachmentType.ButtonCenter);
		
		TrackShapeDefinition shape = Track.definitions.GetShape(trackData.startShape);
		
		// Only switches the boost on, and never on a gap start shape.
		if (!snakeBoostOn && shape.type != TrackShapeType.Gap)
		{
			snakeBoostOn = true;
			
			float boostLineDistance = 15;
			
			// Caps are spaced 15 world units apart, converted to the element's 0..1 line fraction.
			// For a 40-unit element the step is 0.375.
			float normalizedDistance = boostLineDistance / sectionsLineLength;

			float start = 0;
			// The previous element's leftover distance sets where the first cap goes, so the
			// spacing continues across element boundaries.
			if (PreviousElement) start = PreviousElement.nextStartingPointBoost / sectionsLineLength;
		
			while (start < 1)
			{
				GameObject snakeBoostCapObj = ((GameObject)Instantiate(BoostBandPrefab)) as GameObject;
				snakeBoostCapObj.transform.parent = transform;
				
				Matrix4x4 snakeBoostCapPos = MatrixUtils.GetInterpolatedSection(sections, start);
				Matrix4x4 snakeBoostCapWorldPos = transform.localToWorldMatrix * snakeBoostCapPos;
				
				snakeBoostCapObj.transform.position = snakeBoostCapWorldPos.MultiplyPoint(new Vector3(0, shape.planeHeight, 0));
				snakeBoostCapObj.transform.rotation = MatrixUtils.GetRotation(snakeBoostCapWorldPos);
				snakeBoostCapObj.transform.localScale = MatrixUtils.GetScale(snakeBoostCapPos);
				
				float normalScale = shape.normalCurveDist;
				
				snakeBoostCapObj.GetComponent<SnakeStartCapBoost>().Init(start, normalScale);
				
				start += normalizedDistance;
				
				if (start >= 1)
				{
					// Stored in world units for the next element. With length 40, caps at 0.125,
					// 0.5 and 0.875 push start to 1.25, so 10 units are carried; 5 units left here
					// plus 10 keep the 15-unit spacing.
					nextStartingPointBoost = start - 1;
					nextStartingPointBoost *= sectionsLineLength;
				}
			}
		}
	}

	public GameObject BoostBandPrefab;
	private float boostFadeInDuration = 0.1f;
	private float boostFadeOutDuration = 0.3f;

	public float nextStartingPointBoost = 0;
	
	public int boost { get; private set; }

	public void ShowBoostVisual()
	{
		// Only the server or offline peer starts the visual; on a server every peer, the server
		// included, runs it through the RPC.
		if (Network.isClient) throw new UnityException("ShowBoostVisual - Don't do this on client");

		if (Network.peerType == NetworkPeerType.Disconnected)
		{
			ShowBoostVisual_RPC();
		}
		else if (Network.peerType == NetworkPeerType.Server)
		{
			networkView.RPC("ShowBoostVisual_RPC", RPCMode.All);
		}
	}

	[RPC]
	public void ShowBoostVisual_RPC()
	{
		// Peers without a Display instance skip the visual entirely.
		if (!Display.instance) return;

		StartCoroutine(ShowBoostVisual_Coroutine());
	}
	
	System.Collections.IEnumerator ShowBoostVisual_Coroutine()
	{
		gameObject.PlayClip(boostSounds[UnityEngine.Random.Range(0, boostSounds.Length)]);

		float t = 0;
		// t rises by deltaTime divided by 0.1 each frame. At 60 frames per second that is about
		// 0.17 per frame, so the fade-in takes about six frames.
		while (t < 1f)
		{
			t += Time.deltaTime / boostFadeInDuration;
			// The cast to MeshRenderer holds because only MeshRenderers are added to
			// trackRenderers.
			foreach (MeshRenderer r in trackRenderers)
			{
				if (!r) continue;
				if (r.material.HasProperty("_Boost")) r.material.SetFloat("_Boost", Mathf.Clamp01(t));
			}
			yield return null;
		}

		TrackElement next = NextElement;
		// The next element's coroutine starts once this fade-in ends, sending a wave down the
		// track, with each element 0.1 seconds behind the last. It is started on this component,
		// so it stops if this element's GameObject is destroyed.
		if (next) StartCoroutine(next.ShowBoostVisual_Coroutine());

		t = 0;
		while (t < 1f)
		{
			t += Time.deltaTime / boostFadeOutDuration;
			foreach (MeshRenderer r in trackRenderers)
			{
				if (!r) continue;
				if (r.sharedMaterial.HasProperty("_Boost")) r.material.SetFloat("_Boost", Mathf.Clamp01(1 - t));
			}
			yield return null;
		}
	}
	
	public void AddAttachment(TrackAttachmentType type)
	{
		if (Network.isClient) throw new UnityException("Don't do this on client");

		if (Network.peerType == NetworkPeerType.Server)
		{
			// AllBuffered sends the change to peers that connect later as well.
			networkView.RPC("AddAttachment_RPC", RPCMode.AllBuffered, type);
		}
		else if (Network.peerType == NetworkPeerType.Disconnected)
		{
			AddAttachment_RPC(type);
		}
	}

	[RPC]
	private void AddAttachment_RPC(TrackAttachmentType type)
	{
		// Throws on a duplicate type. The attachment is recorded in both attachmentObjects and
		// trackData.attachments so the two stay in step.
		if (attachmentObjects.ContainsKey(type))
			throw new UnityException(string.Format("Can't ad attachment '{0}' because it's already added", type));

		attachmentObjects.Add(type, TrackModelGenerator.AddAttachment(gameObject, type, sections, trackData));
		trackData.attachments.Add(type);

		// Clearing the cache makes the next request lookup recompute the continuation checks.
		checkResults.Clear();

		Debug.Log(Console.Format(ConsoleMessageType.Track, "Add Attachment '{0}' to track element '{1}'", type, name));
	}

	public void RemoveAllAttachments()
	{
		// The keys are copied first because offline removal changes attachmentObjects at once, and
		// changing a dictionary while enumerating its keys throws.
		List<TrackAttachmentType> currentAttachments = new List<TrackAttachmentType>(attachmentObjects.Keys);
		
		foreach (var attachType in currentAttachments)
		{
			RemoveAttachment(attachType);
		}
	}

	public void RemoveAttachment(TrackAttachmentType type)
	{
		if (Network.isClient) throw new UnityException("Don't do this on client");

		if (Network.peerType == NetworkPeerType.Server)
		{
			networkView.RPC("RemoveAttachment_RPC", RPCMode.AllBuffered, type);
		}
		else if (Network.peerType == NetworkPeerType.Disconnected)
		{
			RemoveAttachment_RPC(type);
		}
	}

	[RPC]
	private void RemoveAttachment_RPC(TrackAttachmentType type)
	{
		if (!attachmentObjects.ContainsKey(type))
			throw new UnityException(string.Format("Can't remove attachment '{0}' because it doesn't exist", type));

		// Colliders are disabled first because Destroy only takes effect at the end of the frame,
		// and they would otherwise still collide until then.
		var colliders = attachmentObjects[type].GetComponentsInChildren<Collider>();
		for (int i = 0; i < colliders.Length; i++)
			colliders[i].enabled = false;

		Destroy(attachmentObjects[type]);
		attachmentObjects.Remove(type);
		trackData.attachments.Remove(type);

		checkResults.Clear();

		Debug.Log(Console.Format(ConsoleMessageType.Track, "Removed Attachment '{0}' of track element '{1}'", type, name));
	}
	
	public bool HasAttachment(TrackAttachmentType type)
	{
		return attachmentObjects.ContainsKey(type);
	}

	public GameObject GetAttachment(TrackAttachmentType type)
	{
		// Returns null, not an exception, for a type that is not attached.
		if (attachmentObjects.ContainsKey(type)) return attachmentObjects[type];
		return null;
	}
}
