using System.Collections;
using UnityEngine;

public class MusicFlowController : uLink.MonoBehaviour
{
	
	private MusicSongStateDefinition definition;
	private MusicTrack audioTrack;
	private MusicTrackManager trackManager;
	private int startBeats = -1;
	
	void Start()
	{
		Music.sequencer.Beat += Beat;
	}

	public void OnDestroy()
	{
		if (Music.sequencer)
		{
			Music.sequencer.Beat -= Beat;
		}
	}

	void Beat(float delay)
	{
		// A state with no transition to take ends the song: no state is left to count beats for.
		if (!definition)
		{
			return;
		}
		
		// startBeats is reset to -1 by SetDefinition, so the first beat of each new state marks
		// its start.
		if (startBeats == -1)
		{
			startBeats = Music.sequencer.beatCounter;
		}
		
		// Example: numBars 1, beatsPerBar 4, numBeats 0 gives 3. The next state is chosen on the
		// state's fourth beat alone, even when a slow frame fires several beats at once, and its
		// clip queues for the following beat.
		if (Music.sequencer.beatCounter - startBeats == definition.numBars * Music.sequencer.beatsPerBar + definition.numBeats - 1)
		{
			MusicSongStateDefinition nextDef = definition.defaultTransition;
			
			foreach(MusicCondition condition in definition.conditions)
			{
				if (condition.Evaluate())
				{
					nextDef = condition.nextDef;
					break;	
				}
			}
			
			StartCoroutine(WaitAndSetDef(nextDef));
		}
	}

	IEnumerator WaitAndSetDef(MusicSongStateDefinition def)
	{
		// Deferring past the current beat event keeps the new clip's play action from being run by
		// a MusicTrack handler still handling this same beat.
		yield return new WaitForFixedUpdate();
		SetDefinition(def);
	}
	
	public void SetDefinition(MusicSongStateDefinition newDef)
	{
		definition = newDef;
		
		// A null definition, as passed by Stop, clears the state and queues nothing.
		if (!definition)
		{
			return;
		}
		
		startBeats = -1;
		
		audioTrack = Music.trackManager.GetFreeTrack();
		audioTrack.PlayClipOnNextBeat(definition.clips[Random.Range(0, definition.clips.Length)]);
	}
}
