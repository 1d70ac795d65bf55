using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The track's build queue. On the server or offline it hands one request at a time to the
/// builder; a request that is not checked yet is checked first, from the track end as it is then.
/// </summary>
public class TrackQueue : uLink.MonoBehaviour
{
	/// <summary>
	/// Pending requests; [0] is built next.
	/// </summary>
	public List<TrackRequest> requestQueue = new List<TrackRequest>();

	/// <summary>
	/// The shape that generated requests get.
	/// </summary>
	public TrackShapeType currentRequestShape { get; private set; }

	/// <summary>
	/// The shape the track returns to after the checker bridged an obstacle.
	/// </summary>
	public TrackShapeType defaultShape { get; set; }

	private bool paused;

	private void Start()
	{
		Track.manager.OnElementCreate += OnElementCreate;
		Track.manager.OnClear += OnClear;
		Track.manager.OnTrackDirectionChange += OnTrackDirectionChange;
	}

	private void OnDestroy()
	{
		if (Track.manager)
		{
			Track.manager.OnElementCreate -= OnElementCreate;
			Track.manager.OnClear -= OnClear;
			Track.manager.OnTrackDirectionChange -= OnTrackDirectionChange;
		}
	}

	private void OnElementCreate(TrackElement trackElement)
	{
		// With nothing pending the track's end decides the shape, also for loaded tracks.
		if (requestQueue.Count == 0)
			currentRequestShape = trackElement.trackData.endShape;
	}

	private void OnClear()
	{
		requestQueue.Clear();
		paused = false;
		currentRequestShape = defaultShape = TrackShapeType.Medium;
	}

	/// <summary>
	/// Pending requests and a pause belong to the end the track had.
	/// </summary>
	private void OnTrackDirectionChange(TrackDirection direction)
	{
		requestQueue.Clear();
		paused = false;
	}

	private void Update()
	{
		if (uLink.Network.isClient || paused || requestQueue.Count == 0 || Track.builder.isBuilding)
			return;

		// Removed before building: a gap end takes its shape from the request after it.
		DynamicTrackRequest request = requestQueue[0] as DynamicTrackRequest;
		requestQueue.RemoveAt(0);

		if (request == null)
		{
			paused = true;
			return;
		}

		if (!request.isChecked)
		{
			requestQueue.InsertRange(0, Check(request));
			request = requestQueue[0] as DynamicTrackRequest;
			requestQueue.RemoveAt(0);
		}

		if (request is GeneratedTrackRequest)
		{
			GeneratedTrackRequest generated = request as GeneratedTrackRequest;
			Track.builder.BuildGenerated(generated.angle, generated.slope, generated.torque, generated.length, generated.shape, generated.attachments);
		}
		else
		{
			Track.builder.BuildPrefab((request as PrefabTrackRequest).type, request.attachments);
		}
	}

	private List<TrackRequest> Check(DynamicTrackRequest request)
	{
		Transform end = Track.end.transform;

		if (request is GeneratedTrackRequest)
		{
			GeneratedTrackRequest generated = request as GeneratedTrackRequest;
			return Track.check.CheckGenerated(end.position, end.rotation, generated.angle, generated.slope, generated.torque, generated.length, generated.shape, generated.attachments);
		}

		PrefabTrackRequest prefab = request as PrefabTrackRequest;
		if (Track.definitions.GetPrefab(prefab.type).doCheck)
			return Track.check.CheckPrefab(end.position, end.rotation, prefab.type, prefab.attachments, Track.manager.lastElement.trackData.endShape);

		prefab.isChecked = true;
		return new List<TrackRequest>() { prefab };
	}

	/// <summary>
	/// Appends requests as they are; unchecked ones are checked when they come up.
	/// </summary>
	public void Request(List<TrackRequest> requests)
	{
		requestQueue.AddRange(requests);
	}

	public void RequestGenerated(float angle, float slope, float torque, float length, List<TrackAttachmentType> attachments = null, bool isChecked = false)
	{
		GeneratedTrackRequest request = new GeneratedTrackRequest();
		request.angle = angle;
		request.slope = slope;
		request.torque = torque;
		request.length = length;
		request.shape = currentRequestShape;
		request.attachments = attachments;
		request.isChecked = isChecked;
		requestQueue.Add(request);
	}

	/// <summary>
	/// Queues the prefabs that change the current shape into the new one; later generated requests
	/// get the new shape.
	/// </summary>
	public void RequestShapeChange(TrackShapeType shape)
	{
		if (shape == currentRequestShape)
			return;

		foreach (TrackPrefabType changer in Track.definitions.GetShapeChangerElements(currentRequestShape, shape))
		{
			RequestPrefab(changer);
		}
		currentRequestShape = shape;
	}

	/// <summary>
	/// Queues the piece a button of this type stands for: its prefab, or else a straight piece with
	/// the attachment for that side.
	/// </summary>
	public void RequestObstacle(TrackButtonType type, TrackButtonPosition position)
	{
		TrackButtonDefinition trigger = Track.definitions.GetTrigger(type);

		if (trigger.spawnPrefab != TrackPrefabType.None)
		{
			TrackPrefabDefinition definition = Track.definitions.GetPrefab(trigger.spawnPrefab);
			if (definition.startShape != TrackShapeType.Undefined)
				RequestShapeChange(definition.startShape);

			RequestPrefab(trigger.spawnPrefab);

			if (definition.endShape != TrackShapeType.Undefined)
				currentRequestShape = definition.endShape;
			return;
		}

		TrackAttachmentType attachment = trigger.spawnAttachment;
		if (position == TrackButtonPosition.Left)
			attachment = trigger.spawnAttachmentLeft;
		else if (position == TrackButtonPosition.Right)
			attachment = trigger.spawnAttachmentRight;

		RequestGenerated(0, 0, 0, TrackConst.LENGTH_MEDIUM, new List<TrackAttachmentType>() { attachment });
	}

	/// <summary>
	/// Nothing queued after this is built until the track is cleared or turned.
	/// </summary>
	public void RequestPause()
	{
		requestQueue.Add(new TrackRequest());
	}

	private void RequestPrefab(TrackPrefabType type)
	{
		PrefabTrackRequest request = new PrefabTrackRequest();
		request.type = type;
		requestQueue.Add(request);
	}
}
