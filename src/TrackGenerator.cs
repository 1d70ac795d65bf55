/*
 * Instantiates the game, startup and test settings prefabs as children in Start and exposes their
 * settings components. The static GenerateTrack turns one settings object into a run of requests
 * on Track.queue: generated elements with smoothed curve, slope and torque, plus occasional shape
 * changes, up buttons and obstacles.
 */
using UnityEngine;

public class TrackGenerator : uLink.MonoBehaviour 
{	
	public GameObject gameTrackPrefab;
	public GameObject startupTrackPrefab;
	public GameObject testTrackPrefab;
	
	public TrackGenerateSettings gameTrack { get; private set; }	
	public TrackGenerateSettings startupTrack { get; private set; }
	public TrackGenerateSettings testTrack { get; private set; }

	public static TrackGenerator instance;

	private void Awake()
	{
		// The last instance to wake replaces any earlier one.
		instance = this;
	}

	private void Start()
	{	
		if (gameTrackPrefab)
		{
			GameObject gameTrackObject = Instantiate(gameTrackPrefab) as GameObject;
			gameTrack = gameTrackObject.GetComponent<TrackGenerateSettings>();
			gameTrack.transform.parent = transform;
		}
		
		if (startupTrackPrefab)
		{
			GameObject startupTrackObject = Instantiate(startupTrackPrefab) as GameObject;
			startupTrack = startupTrackObject.GetComponent<TrackGenerateSettings>();
			startupTrack.transform.parent = transform;
		}
		
		if (testTrackPrefab)
		{
			GameObject testTrackObject = Instantiate(testTrackPrefab) as GameObject;
			testTrack = testTrackObject.GetComponent<TrackGenerateSettings>();
			testTrack.transform.parent = transform;
		}
	}
	
	public static void GenerateTrack(TrackGenerateSettings settings)
	{
		float curve = 0.0f;
		float slope = 0.0f;
		float torque = 0.0f;
		
		// At least 1, so the first step never changes shape. Random.Range with ints excludes the
		// maximum: 10 and 30 give 10 to 29.
		int shapeElementCounter = Mathf.Max(1, Random.Range(settings.minShapeElementCount, settings.maxShapeElementCount));;
		
		for (int i = 0; i < settings.elementCount; i++)
		{
			if (shapeElementCounter == 0)
			{
				TrackShapeType shape = TrackShapeType.Medium;
				if (settings.randomShapes.Length > 0)
				{
					shape = settings.randomShapes[Random.Range(0, settings.randomShapes.Length)];
				}
				Track.queue.RequestShapeChange(shape);
				shapeElementCounter = Random.Range(settings.minShapeElementCount, settings.maxShapeElementCount);
			}

			shapeElementCounter--;
			
			float extraLength = 100.0f;
		
			float selectedCurve = Random.Range(settings.defaultCurve - settings.curveRandomness, settings.defaultCurve + settings.curveRandomness);
			float selectedSlope = Random.Range(settings.defaultSlope - settings.slopeRandomness, settings.defaultSlope + settings.slopeRandomness);
			float selectedTorque = Random.Range(settings.defaultTorque - settings.torqueRandomness, settings.defaultTorque + settings.torqueRandomness);
							
			// Moves halfway toward each new random pick to smooth changes: from 0 with picks of
			// 0.4 the curve goes 0.2, then 0.3.
			curve = Mathf.Lerp(curve, selectedCurve, 0.5f);
			slope = Mathf.Lerp(slope, selectedSlope, 0.5f);
			torque = Mathf.Lerp(torque, selectedTorque, 0.5f);
			
			// Up buttons are added on top of the step's element, and only from the seventh step
			// on.
			if (i > 5 && Random.value < settings.upDownProbability)
			{				
				Track.queue.RequestObstacle(TrackButtonType.Up, TrackButtonPosition.Center);					
			}
			
			// An obstacle takes the place of the generated element for that step; when the pick is
			// ObstacleWall, nothing is queued for the step.
			if (i > 5 && Random.value < settings.obstacleProbability)
			{				
				TrackButtonType obstacleType = TrackButtonSpawner.GetRandomButtonType();
				if (obstacleType != TrackButtonType.ObstacleWall)
				{
					Track.queue.RequestObstacle(obstacleType, TrackButtonPosition.Center);					
				}
			}
			else
			{		
				Track.queue.RequestGenerated(curve, slope, torque, extraLength);
			}
		}
	}
}
