using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The songs available to the music player: the MusicSong objects below this one.
/// </summary>
public class MusicTrackLoader : MonoBehaviour {

	public List<MusicSong> loadedTracks = new List<MusicSong>();

	void Awake() {
		loadedTracks.AddRange(GetComponentsInChildren<MusicSong>(true));
	}
}
