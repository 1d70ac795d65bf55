/*
 * Acts as the clock for the music system: a coroutine counts ticks at bpm and raises Tick, Beat
 * and Bar events slightly ahead of time. It passes each listener the seconds left until the tick
 * is due, so audio can be scheduled with that delay.
 */
using System.Collections;
using UnityEngine;

public class MusicSequencer : uLink.MonoBehaviour
{
	public delegate void SequencerEvent(float delay);
	public event SequencerEvent Beat;
	public event SequencerEvent Bar;
	public event SequencerEvent Tick;

	public float maxDelay = 0.24f;
	private float nextTickTime;

	public float tickDur
	{
		// Example: 160 bpm with 2 divisions gives 60 / 160 / 2 = 0.1875 s per tick, so a 4-beat
		// bar is 8 ticks.
		get { return 60f / bpm / beatDivisions; }
	}
	
	public int tickCounter
	{
		get; private set;
	}
	
	public int barCounter
	{
		get { return Mathf.FloorToInt(tickCounter / beatDivisions / beatsPerBar); }
	}
	
	public int beatCounter
	{
		get { return Mathf.FloorToInt(tickCounter / beatDivisions); }
	}
	
	public int ticksPerBar
	{
		get { return beatsPerBar * beatDivisions; }
	}
	
	public float posInTick
	{
		get { return 1 - (nextTickTime - Time.time) / tickDur; }
	}
	
	public float posInBeat
	{
		get { return (tickCounter % beatDivisions + posInTick) / beatDivisions; }
	}
	
	public float posInBar
	{
		get { return (tickCounter % ticksPerBar + posInTick) / ticksPerBar; }
	}
	
	public bool isPlaying
	{
		get; private set;
	}

	public float bpm = 160.0f;
	public int beatsPerBar = 4;
	public int beatDivisions = 2;
	
	void Start()
	{

	}
	
	public void Play()
	{
		if (isPlaying == true)
		{
			Stop();
		}
		
		isPlaying = true;
		nextTickTime = Time.time + maxDelay;
		
		StartCoroutine("TimelineLoop");
	}

	public void Stop()
	{
		if (isPlaying == false)
		{
			return;
		}
		
		isPlaying = false;
		tickCounter = 0;
		StopCoroutine("TimelineLoop");
	}
	
	IEnumerator TimelineLoop()
	{
		while (true)
		{
			// Fires every tick due within maxDelay and catches up several in one pass after a slow
			// frame; realDelay shrinks as the lag grows.
			while (Time.time > nextTickTime - maxDelay)
			{
				float realDelay = nextTickTime - Time.time;
				// Scale is 1 on each beat tick and grows by one for each division after it.
				transform.localScale = Vector3.one * (1 + tickCounter % beatDivisions);
				
				if (Tick != null) Tick(realDelay);
				
				if (tickCounter % beatDivisions == 0 && Beat != null)
					Beat(realDelay);
				
				if (tickCounter % (beatDivisions * beatsPerBar) == 0 && Bar != null)
					Bar(realDelay);

				nextTickTime += tickDur;
				tickCounter++;
			}
			
			yield return new WaitForFixedUpdate();
		}
	}
}
