/*
 * Holds one test in a song state's list: it samples the music player's progress or a random number
 * and compares it with value to pick nextDef.
 */
using UnityEngine;

[System.Serializable]
public class MusicCondition
{
	public MusicConditionType type;
	public MusicConditionOperator op;
	public float value;
	public MusicSongStateDefinition nextDef;
	
	public bool Evaluate()
	{
		// A type not handled below is compared as -1.
		float v = -1;
		
		switch (type)
		{
		case MusicConditionType.Progress:
			MusicPlayer player = Object.FindObjectOfType(typeof(MusicPlayer)) as MusicPlayer;
			v = player.progress;
			break;
		case MusicConditionType.Random:
			v = Random.value;
			break;
		}
		
		if (op == MusicConditionOperator.Equal)
		{
			return (v == value);
		}
		else if (op == MusicConditionOperator.Greater)
		{
			return (v > value);
		}
		else if (op == MusicConditionOperator.Less)
		{
			return (v < value);
		}
		
		return false;
	}
}
