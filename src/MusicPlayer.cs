/*
 * Chooses which song plays and restarts the music system for it. Songs come from the track loader
 * and are split into a menu song (useInGame false) and race songs. If the wanted kind has not
 * loaded yet, a flag is set and Update retries each frame. Each switch fades the master music
 * volume out and stops the sequencer, tracks and flow controller. It then hands the song's entry
 * state to the flow controller and restarts the sequencer.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MusicPlayer : uLink.MonoBehaviour
{
	public float progress;
	public MusicSong testTrack;
	
	public bool isPlaying
	{
		get; private set;
	}

	public bool isPlayingRaceTrack
	{
		// isPlaying is checked first so that currentTrack, which Stop clears, is not read while
		// stopped.
		get { return isPlaying && currentTrack.useInGame; }
	}
	
	public MusicSong mainMenuTrack
	{
		get
		{
			// Returns the first loaded song not marked for in-game use, or null while none has
			// loaded.
			foreach(MusicSong trk in Music.trackLoader.loadedTracks)
			{
				if (trk.useInGame == false)
				{
					return trk;	
				}
			}
			
			return null;
		}
	}
	
	public List<MusicSong> raceTracks
	{
		get
		{
			// Builds a new list on each access.
			List<MusicSong> tracks = new List<MusicSong>();
			
			foreach(MusicSong trk in Music.trackLoader.loadedTracks)
			{
				if (trk.useInGame == true)
				{
					tracks.Add(trk);	
				}
			}
			
			return tracks;
		}
	}
	
	public MusicSong currentTrack
	{
		get; private set;
	}
	
	void Start()
	{
		if (testTrack)
		{
			Play(testTrack);
		}
	}
	
	private bool waitingForMenuTrackLoad = false;
	private bool waitingForGameTrackLoad = false;
	void Update()
	{
		if (waitingForMenuTrackLoad && mainMenuTrack)
		{
			PlayMenuTrack();
		}
		
		if (waitingForGameTrackLoad && raceTracks.Count > 0)
		{
			PlayRandomRaceTrack();
		}

		if (Input.GetKeyDown(KeyCode.N))
		{
			PlayNextRaceTrack();
		}
	}

	void PlayNextRaceTrack()
	{
		int idx = -1;

		if (currentTrack)
		{
			idx = raceTracks.FindIndex((MusicSong t) =>
			                           {
				return t == currentTrack;
			});
		}
		
		// Nothing happens when no song is playing or the current song is not a race song. Example:
		// with three race songs and the current one at index 2, idx becomes 3 and wraps to 0.
		if (idx == -1) return;

		idx++;

		if (idx > raceTracks.Count - 1)
		{
			idx = 0;
		}

		Play(raceTracks[idx]);
	}
	
	public void Play(MusicSong track)
	{
		// An explicit choice cancels any pending wait, so Update does not replace it once songs
		// load.
		waitingForMenuTrackLoad = false;
		waitingForGameTrackLoad = false;

		StartCoroutine(FadePlay(track));
	}
	
	IEnumerator FadePlay(MusicSong track)
	{
		float fadeTime = 1.5f;
		FadeMusic(Music.trackManager.volume, 0, fadeTime);

		// The extra 0.1 s lets the 1.5 s fade finish before playback stops.
		yield return new WaitForSeconds(fadeTime + 0.1f);

		Stop();

		progress = 0;
		
		currentTrack = track;
		Music.trackManager.volume = Music.trackManager.startVolume;
		Music.flowController.SetDefinition(currentTrack.entryPoint);
		Music.sequencer.Play();

		isPlaying = true;
	}
	
	public void Play()
	{
		Play(currentTrack);
	}
	
	public void PlayRandomRaceTrack()
	{
		if (raceTracks.Count == 0)
		{
			waitingForGameTrackLoad = true;
			waitingForMenuTrackLoad = false;
			
			return;
		}
		
		Play(raceTracks[Random.Range(0, Music.player.raceTracks.Count)]);
	}
	
	public void PlayMenuTrack()
	{
		if (!mainMenuTrack)
		{
			waitingForMenuTrackLoad = true;
			waitingForGameTrackLoad = false;
			
			return;
		}
		
		if (currentTrack != mainMenuTrack)
		{
			Play(mainMenuTrack);
		}
	}
	
	public void Stop()
	{
		isPlaying = false;
		currentTrack = null;
		
		Music.sequencer.Stop();
		Music.trackManager.StopAll();
		Music.flowController.SetDefinition(null);
	}
	
	public void FadeMusic(float from, float to, float time)
	{
		iTween.ValueTo(gameObject, iTween.Hash("from", from, "to", to, "time", time, "onupdate", "MusicFade"));
	}
	
	void MusicFade(float value)
	{
		Music.trackManager.volume = value;
	}
	
	public void FadeAll(float from, float to)
	{
		iTween.ValueTo(gameObject, iTween.Hash("from", from, "to", to, "time", 0.9f, "onupdate", "AudioFade"));
	}
	
	void AudioFade(float value)
	{
		AudioListener.volume = value;
	}
}
