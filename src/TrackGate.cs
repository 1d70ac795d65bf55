/*
 * Places a gate on the newest track element and each frame picks the leading vehicle near it. The
 * leader's lateral offset becomes a curve direction from -2 to 2, which drives the frame colour
 * and a pitch-shifted sound. The gate moves when the track manager reports a removed last element,
 * a load, a clear or a change of direction. It fades in and out with the builder, and it raises
 * VehicleTriggerEnter when a vehicle chassis crosses its trigger plane.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TrackGate : uLink.MonoBehaviour 
{
	public delegate void VehicleTriggerEvent(Vehicle vehicle);
	public event VehicleTriggerEvent VehicleTriggerEnter;
	
	public VehicleTrigger triggerPlane;
	public VehicleTrigger blockTriggerPlane;
	public CameraSettings cameraSettings;
	public AudioClip triggerSound;
	public GameObject frame;
	
	internal const float defaultFadeTime = 0.3f;
	/// <summary>
	/// Fraction of the last element's length at which the gate stands; also the limit a vehicle on
	/// the last element must stay below to lead.
	/// </summary>
	internal float normalizedTargetPos = 0.75f;
	/// <summary>
	/// How many non-gap generated elements, counted back from the newest, are searched for a
	/// leader.
	/// </summary>
	internal int maxLeaderElementCount = 2;
		
	public int prevCurveDir { get; private set; }
	public int curveDir { get; private set; }
	public float curveDirFloat;
	
	public Vehicle leader { get; private set; }
	public TrackElement leaderTrackElement { get; private set; }
	public Matrix4x4 leaderSection { get; private set; }
	
	/// <summary>
	/// Set whenever an element is created, and cleared only by FadeIn, so crossings in between
	/// raise no event.
	/// </summary>
	private bool disableTriggerEvent;
	
	public Color currentColor { get; private set; }

	public Color defaultColor;
	public Color warningColor;	
	public List<Color> colors;
	
	private Color triggerColor;
	
	private float alpha;
	
	private void Awake()
	{
		// Cached before any fade changes the tint, so Fade can scale its alpha from the original.
		triggerColor = triggerPlane.renderer.material.GetColor("_TintColor");
		transform.position = Vector3.zero;
		transform.rotation = Quaternion.identity;
	}
	
	private void Start()
	{		
		Track.manager.OnElementCreate += OnElementCreate;
		Track.manager.OnLastElementDestroy += OnLastElementDestroy;
		Track.manager.OnClear += OnClear;
		Track.manager.OnTrackDirectionChange += OnTrackDirectionChange;
		Track.manager.OnTrackElementsLoaded += OnTrackElementsLoaded;
		
		triggerPlane.TriggerEnter += TriggerEnter;
		
		Track.builder.OnEnableBuilder += OnEnableBuilder;
		Track.builder.OnDisableBuilder += OnDisableBuilder;
		// Starts hidden, with its colliders off, until the builder is enabled.
		OnDisableBuilder();
	}
	
	private void OnDestroy()
	{
		// The manager or builder may already be destroyed during teardown, so unsubscribing stops
		// there.
		if (!Track.manager) return;
		
		Track.manager.OnElementCreate -= OnElementCreate;
		Track.manager.OnLastElementDestroy -= OnLastElementDestroy;
		Track.manager.OnClear -= OnClear;
		Track.manager.OnTrackDirectionChange -= OnTrackDirectionChange;
		Track.manager.OnTrackElementsLoaded -= OnTrackElementsLoaded;
		
		triggerPlane.TriggerEnter -= TriggerEnter;
		
		if (!Track.builder) return;
		
		Track.builder.OnEnableBuilder -= OnEnableBuilder;
		Track.builder.OnDisableBuilder -= OnDisableBuilder;
	}
		
	private void OnElementCreate(TrackElement trackElement)
	{
		disableTriggerEvent = true;
	}
	
	private void OnLastElementDestroy(TrackElement trackElement)
	{
		UpdatePosition();
	}
	
	private void OnTrackElementsLoaded()
	{
		UpdatePosition();
	}

	private void OnClear()
	{
		UpdatePosition();
	}
	
	private void OnTrackDirectionChange(TrackDirection newDir)
	{
		UpdatePosition();
	}
	
	private void Update()
	{		
		Vehicle newLeader = null;
		
		// Leaders are only looked for while a last element exists, at most one request is queued
		// and the builder is on. Otherwise newLeader stays null and the current leader is dropped
		// below.
		if (Track.manager.lastElement && Track.queue.requestQueue.Count <= 1 && Track.builder.builderEnabled)
		{
			// Walks back from the newest element; i counts every element, but c counts only
			// generated elements with no gap at either end. The search stops at the first element
			// with a leader, after two counted elements, or when elements run out.
			for (int i = 0, c = 0; newLeader == null && (c < maxLeaderElementCount && i < Track.manager.trackElements.Count); i++)
			{
				leaderTrackElement = Track.manager.trackElements[Track.manager.trackElements.Count - 1 - i];
				
				float bestLeaderPosition = 0.0f;
				
				foreach (Player player in Game.playerManager.players)
				{
					if (player.vehicle == null)
						continue;
					if (player.vehicle.currentState == VehicleState.Freeze)
						continue;
						
					float normalizedVehiclePosition = TrackUtils.GetNormalizedPositionOnTrackElement(player.vehicle.transform.position, leaderTrackElement);
					if (normalizedVehiclePosition > bestLeaderPosition)
					{
						// On older elements any vehicle with progress above 0 qualifies. On the
						// last element it must lie between 0 and 0.75, before the gate: a vehicle
						// at 0.8 is skipped there.
						if ((normalizedVehiclePosition < normalizedTargetPos && normalizedVehiclePosition > 0.0f) || leaderTrackElement != Track.manager.lastElement)
						{
							newLeader = player.vehicle;
							bestLeaderPosition = normalizedVehiclePosition;
						}
					}
				}
				
				// Loaded elements whose data isn't generated never raise c, so they don't use up
				// the search.
				if (leaderTrackElement.trackData is TrackElementGeneratedData)
				{
					if ((leaderTrackElement.trackData as TrackElementGeneratedData).startShape != TrackShapeType.Gap
					 && (leaderTrackElement.trackData as TrackElementGeneratedData).endShape != TrackShapeType.Gap)
					 {
						 c++;
					 }
				}
			}
			
			prevCurveDir = curveDir;
			if (newLeader)
			{
				float lerp;				
				
				Matrix4x4 section;
				// leaderTrackElement still holds the element where the leader was found, because
				// the loop ended on it.
				TrackUtils.GetClosestInterpolatedSection(newLeader.transform.position, leaderTrackElement, out section, out lerp);
				leaderSection = section;
			
				Vector3 playerPos = leaderSection.inverse.MultiplyPoint(newLeader.transform.position);
										
				curveDirFloat = TrackUtils.PosToCurveDir(newLeader, playerPos.x, leaderTrackElement.trackData.startShape);
				
				// An offset of 3 or more drops the leader, so the truncated curveDir always lies
				// between -2 and 2.
				if (Mathf.Abs(curveDirFloat) >= 3.0f)
				{				
					curveDirFloat = 0.0f;
					newLeader = null;
				}
			}
			else
			{
				curveDirFloat = 0.0f;
			}
			
			// The cast truncates toward zero: 2.7 gives 2, and -1.4 gives -1.
			curveDir = (int)curveDirFloat;
		}

		Vehicle prevLeader = leader;
		if (newLeader != leader)
		{
			if (leader && leader.player.isLocal)
			{

			}
			if (newLeader && newLeader.player.isLocal)
			{
				
			}
			leader = newLeader;
		}

		if (Display.sound && curveDir != prevCurveDir)
		{
			// Higher pitch when the curve gets sharper or the leader changes, lower when it eases.
			if (Mathf.Abs(curveDir) > Mathf.Abs(prevCurveDir) || newLeader != prevLeader)
			{
				gameObject.PlayClip(Display.sound.changeLeadDir, 1.0f, 1.25f);
			}
			else
			{
				gameObject.PlayClip(Display.sound.changeLeadDir, 1.0f, 0.75f);
			}
		}

		currentColor = defaultColor;
		if (leader)
		{
			// Warning applies only while the leader is on the newest element and the next request
			// for this direction is corrected.
			bool dirCorrected = IsDirCorrected() && leaderTrackElement == Track.manager.lastElement;
			if (dirCorrected)
			{
				// Color.Lerp clamps its factor, so the negative half of the sine stays at
				// defaultColor and the frame blinks.
				currentColor = Color.Lerp(defaultColor, warningColor, Mathf.Sin(Time.time * 15.0f));
			}
			else
			{
				// The index is 0 to 2, so colors needs at least three entries.
				currentColor = colors[Mathf.Abs(Track.gate.curveDir)];
			}
		}
		
		// Moves the frame colour part of the way toward the target each frame instead of jumping.
		frame.renderer.material.SetColor("_Color", Color.Lerp(frame.renderer.material.GetColor("_Color"), currentColor, Time.deltaTime * 12.0f));
	}
	
	public bool IsDirCorrected()
	{
		// Assumes a last element exists; Update only calls this with a leader, which requires one.
		List<TrackRequest> nextRequests = Track.manager.lastElement.GetNextElementRequest(Track.gate.curveDir);
		
		if (nextRequests.Count > 0 && nextRequests[0] is DynamicTrackRequest)
		{
			return (nextRequests[0] as DynamicTrackRequest).isCorrected;
		}
		return false;
	}
	
	private void OnEnableBuilder()
	{
		if (GetComponent<MiniMapIcon>()) GetComponent<MiniMapIcon>().enabled = true;
		
		FadeIn(defaultFadeTime);
		foreach (Collider childCollider in GetComponentsInChildren<Collider>())
		{
			childCollider.enabled = true;
		}
		rigidbody.WakeUp();
	}
	
	private void OnDisableBuilder()
	{	
		FadeOut(defaultFadeTime);
		foreach (Collider childCollider in GetComponentsInChildren<Collider>())
		{
			childCollider.enabled = false;
		}
		
		if (GetComponent<MiniMapIcon>()) GetComponent<MiniMapIcon>().enabled = false;
	}
	
	private void TriggerEnter(Collider collider)
	{
		if (disableTriggerEvent) return;
		
		// Only chassis colliders with a parent count, and never during the build phase.
		if (!collider.transform.parent || !collider.CompareTag("VehicleChassis")) return;
		
		if (Track.builder.buildPhase == BuildPhase.Build) return;
		
		Vehicle vehicle = collider.transform.root.GetComponent<Vehicle>();
		if (!vehicle) return;
		
		// A collider also touching the block plane is ignored.
		if (blockTriggerPlane.colliders.Contains(collider)) return;
		
		gameObject.PlayClip(triggerSound);
		if (VehicleTriggerEnter != null) 
			VehicleTriggerEnter(vehicle);
	}
	
	public void FadeIn(float fadeTime = TrackGate.defaultFadeTime)
	{		
		// Moves into place before events are allowed again, so a crossing can't fire at the old
		// spot.
		UpdatePosition();
					
		disableTriggerEvent = false;
		// Stops a fade still running, and the new one starts from the current alpha, so reversing
		// halfway is smooth.
		StopAllCoroutines();
		StartCoroutine(Fade(alpha, 1.0f, fadeTime));
	}
	
	public void FadeOut(float fadeTime = TrackGate.defaultFadeTime)
	{		
		StopAllCoroutines();
		StartCoroutine(Fade(alpha, 0.0f, fadeTime));
	}
	
	private IEnumerator Fade(float startAlpha, float targetAlpha, float fadeTime)
	{
		float lerp = 0.0f;
		while (lerp < 1.0f)
		{
			// With a fade time of 0.3 the loop ends after about 0.3 seconds of frames.
			lerp += Time.deltaTime / fadeTime;
			alpha = InterpolationUtils.Hermite(startAlpha, targetAlpha, lerp);
			// Cutoff 1 - alpha clips the whole frame at alpha 0 and none of it at alpha 1.
			frame.renderer.material.SetFloat("_Cutoff", 1.0f - alpha);
			
			Color col = triggerColor;
			col.a = alpha * triggerColor.a;			
			triggerPlane.renderer.material.SetColor("_TintColor", col);	
					
			yield return 0;
		}
	}
	
	public void UpdatePosition()
	{
		if (Track.manager.lastElement)
		{
			Matrix4x4 targetMtx = Track.manager.lastElement.transform.localToWorldMatrix;
			
			// A last element that runs against the track direction is measured from its other end
			// and turned 180 degrees: 1 - 0.75 puts the gate at 0.25 along its sections.
			if (Track.manager.lastElement.trackData.direction != Track.manager.direction)
			{
				targetMtx *= MatrixUtils.GetInterpolatedSection(Track.manager.lastElement.sections, 1.0f - normalizedTargetPos) * Matrix4x4.TRS(Vector3.zero, Quaternion.Euler(0.0f, 180.0f, 0.0f), Vector3.one);
			}
			else
			{
				targetMtx *= MatrixUtils.GetInterpolatedSection(Track.manager.lastElement.sections, normalizedTargetPos);
			}
			
			// Sets Track.gate's transform, not necessarily this component's own.
			Track.gate.transform.position = MatrixUtils.GetPosition(targetMtx);
			Track.gate.transform.rotation = MatrixUtils.GetRotation(targetMtx);
		}
		else
		{
			Track.gate.transform.position = Vector3.zero;
			Track.gate.transform.rotation = Quaternion.identity;
		}
	}
}
