using UnityEngine;
using System;
using System.IO;
using Jboy;

/// <summary>
/// Loads tracks into the scene and saves the scene's track: built-in tracks from the Resources
/// folder, the user's tracks as files under Application.persistentDataPath. Both are TrackData
/// JSON, read and written through the codecs SerializationHelper registers.
/// </summary>
public static class TrackLoadManager
{
	/// <summary>
	/// The practice tracks, in the order they are played.
	/// </summary>
	private static string[] practiceTracks = { "practice_1", "practice_2", "practice_3" };

	private static TrackData loadedTrack;

	/// <summary>
	/// Name of the track in the scene; null when the scene was not loaded from a track.
	/// </summary>
	public static string loadedTrackName { get; private set; }

	/// <summary>
	/// True while the loaded track's elements are being created.
	/// </summary>
	public static bool isLoading { get; private set; }

	public static string[] GetTrackNames()
	{
		return (string[])practiceTracks.Clone();
	}

	/// <summary>
	/// The practice track after the loaded one; null after the last and for other tracks.
	/// </summary>
	public static string GetNextTrackName()
	{
		int index = Array.IndexOf(practiceTracks, loadedTrackName);
		if (index < 0 || index + 1 >= practiceTracks.Length)
			return null;
		return practiceTracks[index + 1];
	}

	public static TrackData GetLoadedTrack()
	{
		return loadedTrack;
	}

	public static TrackData GetDataFromResources(string trackName)
	{
		TextAsset asset = (TextAsset)Resources.Load(trackName, typeof(TextAsset));
		// A track loaded from the user's files is not in Resources: its own data holds its medal times.
		if (asset == null && trackName == loadedTrackName)
			return loadedTrack;
		return Read(asset.text);
	}

	public static void LoadFromResources(string trackName)
	{
		Load(trackName, GetDataFromResources(trackName), null);
	}

	public static void LoadFromFile(string trackName, Action onLoaded)
	{
		Load(trackName, Read(File.ReadAllText(GetPath(trackName))), onLoaded);
	}

	public static bool TrackExists(string trackName)
	{
		return File.Exists(GetPath(trackName));
	}

	/// <summary>
	/// Written before it returns.
	/// </summary>
	public static void WriteToFile(string trackName, TrackData data, Action onWritten)
	{
		SerializationHelper.Init();
		Directory.CreateDirectory(Application.persistentDataPath);
		File.WriteAllText(GetPath(trackName), Json.Serialize(data));
		Debug.Log(Console.Format(ConsoleMessageType.Track, "Track '{0}' written", trackName));

		if (onWritten != null)
			onWritten();
	}

	/// <summary>
	/// The track elements and environment objects of the scene.
	/// </summary>
	public static TrackData GetCurrentSceneData()
	{
		TrackData data = new TrackData();
		data.SetTrackElementsData(Track.manager.trackElements);
		data.SetEnviromentData(Track.environment.objects);
		return data;
	}

	/// <summary>
	/// Clears the track and its environment; onCleared is called once the elements are gone.
	/// </summary>
	public static void ClearScene(Action onCleared)
	{
		loadedTrackName = null;
		loadedTrack = null;
		isLoading = false;

		Track.environment.ClearObjects();
		Track.manager.ClearTrack(onCleared);
	}

	/// <summary>
	/// Replaces what is in the scene with the track; its elements are created one per frame.
	/// </summary>
	private static void Load(string trackName, TrackData data, Action onLoaded)
	{
		ClearScene(null);

		loadedTrackName = trackName;
		loadedTrack = data;
		isLoading = true;
		Debug.Log(Console.Format(ConsoleMessageType.Track, "Loading track '{0}'", trackName));

		Track.environment.Load(data.environmentObjectData);
		Track.manager.Load(data.trackElementsData, delegate
		{
			isLoading = false;
			if (onLoaded != null)
				onLoaded();
		});
	}

	private static TrackData Read(string json)
	{
		SerializationHelper.Init();
		return Json.Deserialize<TrackData>(json);
	}

	private static string GetPath(string trackName)
	{
		return Path.Combine(Application.persistentDataPath, trackName + ".track");
	}
}
