using UnityEngine;

// represents a complex song structured that can use sound features and random variations to generate an infinite loop
// each music song state definition knows the audio clips to use and how long they exists (one bar by default)
// the flow controller uses these definitions to make the decision of what the next state in the track should be

public class MusicSongStateDefinition : uLink.MonoBehaviour
{
	/// <summary>
	/// Length in beats is numBars * beatsPerBar + numBeats, so the defaults give one bar.
	/// </summary>
	public int numBeats = 0;
	/// <summary>
	/// Needs at least one clip. One is picked at random each time the state starts.
	/// </summary>
	public AudioClip[] clips;
	public AudioClip[] onRandomBar;
	public MusicCondition[] conditions;
	public MusicSongStateDefinition defaultTransition;

	public int numBars = 1;
	
	public override string ToString()
	{
		return string.Format("[MusicStateDefinition] {0} - {1}", name, numBars);
	}
}
