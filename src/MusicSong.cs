using UnityEngine;

// represents a sequence of song states and provides a gateway to the first track state

public class MusicSong : MonoBehaviour
{
	public MusicSongStateDefinition entryPoint;
	/// <summary>
	/// False marks the menu song. True puts the song in the race pool.
	/// </summary>
	public bool useInGame = true;
}
