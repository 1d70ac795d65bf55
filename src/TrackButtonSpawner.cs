/*
 * Places one button per spawner and picks its type. On Start, the server or offline game chooses a
 * lane and a weighted random type, then creates the button prefab. Offline it is instantiated
 * locally; on a server it is network-instantiated and set up through a buffered Init_RPC.
 * Destroying the spawner destroys the button the same way. GetRandomButtonType favors walls on
 * straight track and leans toward Up or Down to bring the gate to its height target.
 */
using UnityEngine;
using System.Collections.Generic;

public class TrackButtonSpawner : uLink.MonoBehaviour {

	public GameObject prefab;

	private GameObject obj;

    void Start()
    {
        if (!prefab)
        {
            return;
        }

        // Only server decides about what triggers are needed
        if (!uLink.Network.isClient)
        {
            TrackElement trackElement = transform.root.GetComponent<TrackElement>();

            TrackButtonPosition position = TrackButtonPosition.Center;
            
            // Straight track over the last two elements keeps the center lane; otherwise Left or
            // Right is picked, because Random.Range with ints excludes the upper bound.
            if (Track.manager.IsEndOfTrackStraight(2))
            {
                position = TrackButtonPosition.Center;
            }
            else
            {
                List<TrackButtonPosition> posList = new List<TrackButtonPosition>() { TrackButtonPosition.Left, TrackButtonPosition.Right };
                position = posList[Random.Range(0, posList.Count)];
            }

            TrackButtonType type = GetRandomButtonType();

            if (uLink.Network.peerType == uLink.NetworkPeerType.Disconnected)
            {
                obj = Instantiate(prefab, transform.position, transform.rotation) as GameObject;
                TrackButton trigger = obj.GetComponent<TrackButton>();
                trigger.Init(trackElement, type, position);
            }
            else if (uLink.Network.isServer)
            {
                obj = uLink.Network.Instantiate(prefab, transform.position, transform.rotation, uLink.NetworkGroup.Unassigned);
                // AllBuffered makes peers that join later run Init as well.
                obj.GetComponent<uLink.NetworkView>().RPC("Init_RPC", uLink.RPCMode.AllBuffered, trackElement.GetComponent<uLink.NetworkView>().viewID, type, position);
            }
        }
    }

    /// <summary>
    /// The button is removed with the same mechanism that created it.
    /// </summary>
    private void OnDestroy()
    {
        if (!obj)
            return;

        if (uLink.Network.peerType == uLink.NetworkPeerType.Disconnected)
        {
            Destroy(obj);
        }
        else
        {
            uLink.Network.Destroy(obj);
        }
    }

	public static TrackButtonType GetRandomButtonType()
	{
        // Straight track returns a wall outright unless the game mode disables walls.
        if (Track.manager.IsEndOfTrackStraight(2) && !Game.gameModeManager.currentMode.disableWalls)
		{
			return TrackButtonType.ObstacleWall;
		}
		
		// Positive when the gate is above the height target.
		float heightDifference = Track.gate.transform.position.y - Track.manager.heightTarget.position.y;

		float heightMax = 50f;
		float heightExtreme = 100f;
		
		// The factor is 1 up to 50 units off target and rises linearly to 2 at 100 and beyond, so
		// 75 units give 1.5.
		float upDownFactor = Mathf.Lerp(1f, 2f, Mathf.InverseLerp(heightMax, heightExtreme, Mathf.Abs(heightDifference)));
		
		TrackButtonType[] types = new TrackButtonType[Track.definitions.triggers.Length];
		float[] probababilites = new float[Track.definitions.triggers.Length];
		for (int i = 0; i < Track.definitions.triggers.Length; i++)
		{
			types[i] = Track.definitions.triggers[i].type;

			if (types[i] == TrackButtonType.Up)
			{
				// Up weight runs from 0 at 100 units above the target to twice the definition
				// probability at 100 below: 75 below gives 0.875 * 2p * 1.5 = 2.625p.
				probababilites[i] = Mathf.Lerp(0f, 2f * Track.definitions.GetTrigger(TrackButtonType.Up).probability, Mathf.InverseLerp(heightExtreme, -heightExtreme, heightDifference)) * upDownFactor;
			}
			else if (types[i] == TrackButtonType.Down)
			{
				// Mirror of Up: Down grows as the gate rises above the target.
				probababilites[i] = Mathf.Lerp(0f, 2f * Track.definitions.GetTrigger(TrackButtonType.Down).probability, Mathf.InverseLerp(-heightExtreme, heightExtreme, heightDifference)) * upDownFactor;
            }
            else if (Game.gameModeManager.currentMode.disableWalls && types[i].ToString().ToLower().Contains("wall"))
            {
                probababilites[i] = 0f;
            }
			else
			{
				probababilites[i] = Track.definitions.GetTrigger(types[i]).probability;
			}
		}

		float totalProbability = 0f;
		for (int i = 0; i < probababilites.Length; i++)
		{
			totalProbability += probababilites[i];
		}
		

		float currentCounter = 0f;
		// Float Random.Range can return either end, which the band test below accounts for.
		float randomValue = Random.Range(0f, totalProbability);
		for (int i = 0; i < probababilites.Length; i++)
		{
			// The draw may be zero, a band's boundary or the total: a boundary goes to the band
			// below it, and a type of zero weight is never drawn.
			if (probababilites[i] > 0f && randomValue <= currentCounter + probababilites[i])
			{
				return types[i];
			}
			currentCounter += probababilites[i];
		}
		
		// Reached only when no trigger has a positive weight.
		throw new UnityException("no trigger type found");
	}
}
