/*
 * Plays its clip on a free pooled track at the next beat or bar, as chosen by synchronization, and
 * ignores further requests until that boundary has passed.
 */
using System.Collections;
using UnityEngine;

public class MusicSynchronizedAudioSource : uLink.MonoBehaviour
{
	public KeyCode testKey;
	private MusicTrackManager trackManager;
	private MusicSequencer sequencer;
	public SequencerEvent synchronization;
	public AudioClip clip;
	
	private bool isReady = true;
	
	void Start()
	{
		trackManager = FindObjectOfType(typeof(MusicTrackManager)) as MusicTrackManager;
		sequencer = FindObjectOfType(typeof(MusicSequencer)) as MusicSequencer;
	}
	
	void Update()
	{
		if (Input.GetKeyDown(testKey))
		{
			Play();
		}
	}

	public void Play()	{
		PlaySync(synchronization);
	}

	public void PlaySync(SequencerEvent e)
	{
		// The handler subscribed below removes itself on the first matching event. It re-arms
		// isReady once that event's delay has elapsed, which is when the clip starts.
		if (!isReady) return;
		if (e == SequencerEvent.Beat)
		{
			trackManager.GetFreeTrack().PlayClipOnNextBeat(clip);
			sequencer.Beat += Beat;
		}

		if (e == SequencerEvent.Bar)
		{
			trackManager.GetFreeTrack().PlayClipOnNextBar(clip);
			sequencer.Bar += Bar;
		}

		isReady = false;
	}
	
	void Beat(float delay)
	{
		StartCoroutine(ResetReadyDelayed(delay));
		sequencer.Beat -= Beat;
	}
	
	void Bar(float delay)
	{
		StartCoroutine(ResetReadyDelayed(delay));
		sequencer.Bar -= Bar;
	}
	
	IEnumerator ResetReadyDelayed(float delay)
	{
		yield return new WaitForSeconds(delay);
		isReady = true;
	}
}
