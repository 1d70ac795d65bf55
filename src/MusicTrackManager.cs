/*
 * Owns a pool of two music tracks built from a prefab under this object and hands out free ones.
 * Each frame it eases every track's high-pass filter and volume toward targets. When the first
 * local player's vehicle has a wheel controller that is not grounded, the filter target rises to
 * 1200 Hz and the volume target halves.
 */
using System.Collections.Generic;
using UnityEngine;

// responsible for assigning and releasing tracks from the source pool

public class MusicTrackManager : uLink.MonoBehaviour
{
	public GameObject audioTrackPrefab;

	private int numTracks = 2;
	private List<MusicTrack> tracks = new List<MusicTrack>();
	
	public float startVolume
	{
		get; private set;
	}
	
	public float volume = 1.0f;
	public bool mute;
	
	void Start()
	{
		startVolume = volume;
		
		for (int i=0; i<numTracks; i++)
		{
			AddTrack();
		}
	}
	
	void Update()
	{
		float highPass = 0;
		float resonance = 3;
		float volumeFactor = 1;

		if (Game.playerManager && Game.playerManager.localPlayers.Count > 0 && (Game.playerManager.localPlayers[0].vehicle != null) && (Game.playerManager.localPlayers[0].vehicle is Vehicle) && Game.playerManager.localPlayers[0].vehicle.GetComponent<VehicleWheelController>() && !Game.playerManager.localPlayers[0].vehicle.GetComponent<VehicleWheelController>().grounded)
		{
			highPass = 1200;
			resonance = 3;

			volumeFactor = 0.5f;
		}

		foreach(MusicTrack track in tracks)
		{
			track.highPass.cutoffFrequency = Mathf.Lerp(track.highPass.cutoffFrequency, highPass, Time.deltaTime * 4);
			track.highPass.highpassResonaceQ = Mathf.Lerp(track.highPass.highpassResonaceQ, resonance, Time.deltaTime * 0.5f);

			// The epsilon check also keeps the division below from running with a zero master
			// volume.
			if (volume < float.Epsilon || this.mute)
			{
				track.audio.volume = 0.0f;
			}
			else
			{
				// The track's level is divided by the master volume to get a relative factor,
				// eased toward volumeFactor, then scaled back. Example: master 0.8 and track 0.8
				// give 1, which moves toward 0.5 while airborne.
				track.audio.volume = Mathf.Lerp(track.audio.volume / volume, volumeFactor, Time.deltaTime * 1);
				track.audio.volume *= volume;
			}
		}
	}

	MusicTrack AddTrack()
	{
		GameObject trackObj = (GameObject)Instantiate(audioTrackPrefab, transform.position, transform.rotation);
		trackObj.transform.parent = transform;
		MusicTrack track = trackObj.GetComponent<MusicTrack>();
		tracks.Add(track);

		return track;
	}
	
	public MusicTrack GetFreeTrack()
	{
		foreach(MusicTrack track in tracks)
		{
			if (track.isFree)
			{
				return track;
			}
		}
		
		// Start already fills the pool to numTracks, so once it has run, a call with every track
		// busy throws.
		if (tracks.Count < numTracks)
		{
			return AddTrack();
		}
		
		throw new UnityException("No free track available");
	}
	
	public bool hasFreeTrack
	{
		get
		{
			foreach(MusicTrack track in tracks)
			{
				if (track.isFree)
				{
					return true;
				}
			}
			return false;
		}
	}
	
	public void StopAll()
	{
		foreach(MusicTrack track in tracks)
		{
			track.StopNow();	
		}
	}
}
