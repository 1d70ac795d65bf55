/*
 * Checks the music player, its tracks and sequencer, the mute keys and a slowed sound against the
 * scene SceneBuilder builds, each test in its own temporary user folder. State builds a one-clip
 * song state that by default moves on to itself. ClipsPlayed samples the clip names on the music
 * tracks over a number of frames, so a test can see which states a song went through.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

// Music and sound through the scene the program builds.
public class MusicTests : IDisposable
{
	readonly string userFolder = Path.Combine(Path.GetTempPath(), "music-tests-" + Guid.NewGuid());

	public MusicTests()
	{
		EngineStandIn.Reset();
		EngineStandIn.persistentDataPath = userFolder;
		SceneBuilder.Build();
		SceneTests.Frames(3);
	}

	public void Dispose()
	{
		EngineStandIn.Reset();
		Directory.Delete(userFolder, true);
		EngineStandIn.persistentDataPath = null;
	}

	static MusicSongStateDefinition State(string name)
	{
		MusicSongStateDefinition state = new GameObject(name).AddComponent<MusicSongStateDefinition>();
		// Half a second of mono sound at 44100 Hz: 22050 samples.
		state.clips = new AudioClip[] { AudioClip.Create(name, 22050, 1, 44100, false, false) };
		state.conditions = new MusicCondition[0];
		// The state moves on to itself, so the song keeps playing it.
		state.defaultTransition = state;
		return state;
	}

	/// <summary>
	/// The names of the clips the music tracks hold over that many frames.
	/// </summary>
	static HashSet<string> ClipsPlayed(int frames)
	{
		HashSet<string> clips = new HashSet<string>();
		for (int i = 0; i < frames; i++)
		{
			SceneTests.Frames(1);
			foreach (MusicTrack track in Music.trackManager.GetComponentsInChildren<MusicTrack>())
				if (track.audio.clip) clips.Add(track.audio.clip.name);
		}
		return clips;
	}

	[Fact]
	public void SongMovesToItsNextStateOnceTheRaceProgressPassesTheCondition()
	{
		MusicSongStateDefinition calm = State("calm"), intense = State("intense");
		// The condition moves calm on to intense once progress exceeds 2.
		calm.conditions = new MusicCondition[] { new MusicCondition { type = MusicConditionType.Progress, op = MusicConditionOperator.Greater, value = 2, nextDef = intense } };
		MusicSong song = new GameObject("Song").AddComponent<MusicSong>();
		song.entryPoint = calm;

		Music.player.Play(song);
		SceneTests.Frames(20);
		Assert.Same(song, Music.player.currentTrack);
		// Only calm plays while progress is below the condition.
		Assert.Equal(new[] { "calm" }, ClipsPlayed(40));

		// Progress 3 is above 2, so the next transition picks intense.
		Music.player.progress = 3;
		Assert.Contains("intense", ClipsPlayed(40));
	}

	[Fact]
	public void MMutesAllSoundAndUTheMusicOnly()
	{
		EngineStandIn.FeedInput("M");
		SceneTests.Frames(2);
		// M mutes the listener volume entirely.
		Assert.Equal(0f, AudioListener.volume);

		// M again restores the volume, and U mutes only the music tracks.
		EngineStandIn.FeedInput("M\nU");
		SceneTests.Frames(3);
		Assert.Equal(1f, AudioListener.volume);
		Assert.True(Music.mute);
		Assert.All(Music.trackManager.GetComponentsInChildren<MusicTrack>(), track => Assert.Equal(0f, track.audio.volume));
	}

	[Fact]
	public void SongWhoseStateHasNoTransitionLeftEndsAndTheSequencerBeatsOn()
	{
		MusicSongStateDefinition last = State("last");
		// With no default transition and no conditions, the song ends after this state.
		last.defaultTransition = null;
		MusicSong song = new GameObject("Song").AddComponent<MusicSong>();
		song.entryPoint = last;

		Music.player.Play(song);
		SceneTests.Frames(60);
		// The tick count still rising shows the sequencer keeps running after the song ends.
		int ticks = Music.sequencer.tickCounter;
		SceneTests.Frames(10);
		Assert.True(Music.sequencer.tickCounter > ticks);
	}

	[Fact]
	public void SoundPlayedSlowedDownLastsUntilItsSlowerEnd()
	{
		// One second of sound at 44100 Hz; played slowed down by 0.5, it lasts longer than its
		// clip.
		AudioClip clip = AudioClip.Create("slow", 44100, 1, 44100, false, false);
		AudioSource source = Display.sound.gameObject.PlayClip(clip, 1, 0.5f);
		SceneTests.Frames(15);
		Assert.True(source);
		SceneTests.Frames(10);
		Assert.False(source);
	}
}
