/*
 * Acts as one pooled audio voice that queues a clip and starts it on the sequencer's next beat or
 * bar, scheduled with the sequencer's delay. The track counts as busy from the moment a clip is
 * queued until, after some beat, it has no pending actions and its audio is not playing. Freeing
 * it clears the clip.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

// track representation used by the track manager during playback
// a track can have actions assigned to each bar or beat that will be executed accordingly before the end of the bar or beat

public class MusicTrack : uLink.MonoBehaviour
{
	private MusicSequencer sequencer;
	private List<MusicTrackAction> barActions = new List<MusicTrackAction>();
	private List<MusicTrackAction> beatActions = new List<MusicTrackAction>();
	
	private bool _isFree = true;
	
	public AudioHighPassFilter highPass
	{
		get; private set;
	}

	public bool isFree
	{
		private set
		{
			_isFree = value;

			if (_isFree)
			{
				audio.clip = null;
			}
		}
		
		get
		{
			return _isFree;
		}
	}
	
	void Awake()
	{
		highPass = gameObject.AddComponent<AudioHighPassFilter>();
		// Starts at 0 Hz; the track manager eases it toward its target each frame.
		highPass.cutoffFrequency = 0;
	}
	
	void Start()
	{
		sequencer = FindObjectOfType(typeof(MusicSequencer)) as MusicSequencer;
		sequencer.Bar += Bar;
		sequencer.Beat += Beat;
	}
	
	void OnDestroy()
	{
		sequencer.Bar -= Bar;
		sequencer.Beat -= Beat;
	}
	
	public void AddBarAction(MusicTrackAction action)
	{
		barActions.Add(action);
	}
	
	public void AddBeatAction(MusicTrackAction action)
	{
		beatActions.Add(action);
	}
	
	public void PlayClipOnNextBar(AudioClip clip)
	{
		isFree = false;
		
		audio.clip = clip;
		AddBarAction(MusicTrackAction.Play);
	}
	
	public void PlayClipOnNextBeat(AudioClip clip)
	{
		isFree = false;
		
		audio.clip = clip;
		AddBeatAction(MusicTrackAction.Play);
	}

	void Bar(float delay)
	{
		ExecuteActions(barActions, delay);
	}
	
	void Beat(float delay)
	{
		ExecuteActions(beatActions, delay);
		
		// Checked after the next fixed update, once this beat's actions have run; a track with bar
		// actions still pending stays busy.
		StartCoroutine(WaitAndCleanup());
	}

	IEnumerator WaitAndCleanup()
	{
		yield return new WaitForFixedUpdate();

		if (isFree == false && audio.isPlaying == false && beatActions.Count == 0 && barActions.Count == 0)
		{
			isFree = true;
		}
	}
	
	void ExecuteActions(List<MusicTrackAction> actions, float delay)
	{
		foreach(MusicTrackAction action in actions)
		{
			switch (action)
			{
				case MusicTrackAction.Play:
					audio.PlayDelayed(delay);
					break;
				
				case MusicTrackAction.Stop:
				default:
					break;
			}
		}
		// Each queued action runs once, then the list is emptied.
		actions.Clear();
	}

	public void StopNow()
	{
		StopCoroutine("StopDelayed");
		audio.Stop();
		barActions.Clear();
		beatActions.Clear();
		// Frees the track at once, dropping queued actions and clearing its clip.
		isFree = true;
	}
}
