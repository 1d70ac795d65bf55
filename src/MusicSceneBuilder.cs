using UnityEngine;

/// <summary>
/// The Music root: player, sequencer, the loader with a menu song and a race song (blank clips,
/// each one state looping on itself), the track manager with its audio track prefab, and the flow
/// controller.
/// </summary>
public static class MusicSceneBuilder
{
	public static GameObject Build()
	{
		GameObject music = EngineStandIn.MakePrefab("Music");
		music.AddComponent<Music>();
		SceneBuilder.Child<MusicPlayer>(music, "Player");
		SceneBuilder.Child<MusicSequencer>(music, "Sequencer");
		MusicTrackLoader loader = SceneBuilder.Child<MusicTrackLoader>(music, "Songs");
		Song(loader.gameObject, "Menu", false);
		Song(loader.gameObject, "Race", true);
		MusicTrackManager tracks = SceneBuilder.Child<MusicTrackManager>(music, "Tracks");
		tracks.audioTrackPrefab = EngineStandIn.MakePrefab("MusicTrack");
		tracks.audioTrackPrefab.AddComponent<AudioSource>();
		tracks.audioTrackPrefab.AddComponent<MusicTrack>();
		SceneBuilder.Child<MusicFlowController>(music, "Flow");
		return music;
	}

	static void Song(GameObject loader, string name, bool useInGame)
	{
		MusicSong song = SceneBuilder.Child<MusicSong>(loader, name);
		song.useInGame = useInGame;
		song.entryPoint = SceneBuilder.Child<MusicSongStateDefinition>(song.gameObject, "Loop");
		song.entryPoint.clips = new AudioClip[] { SceneBuilder.clip };
		song.entryPoint.conditions = new MusicCondition[0];
		song.entryPoint.defaultTransition = song.entryPoint;
	}
}
