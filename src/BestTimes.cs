/*
 * Keeps each track's best run on disk as an array of checkpoint times whose last element is the
 * final time, and derives medals from them. Any accessor loads the data lazily while the cache is
 * null, and every change is written back at once. RemoveAll deletes the file and clears the cache,
 * so the next access reloads or starts empty.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public static class BestTimes {

	[Serializable]
	private class BestTimeData {
		public Dictionary<string, float[]> times = new Dictionary<string, float[]>();
	}
		
	/// <summary>
	/// Null means not loaded yet; each accessor calls Load first in that case.
	/// </summary>
	private static BestTimeData data = null;

	private static string saveFile = "besttimes.dat";

	private static void Load() {
		data = PersistentData.Load<BestTimeData>(saveFile);

		if(data == null) {
			data = new BestTimeData();
		}
	}
	
	private static void Save() {
		PersistentData.Save(saveFile, data);
	}

	public static void RemoveAll() {
		PersistentData.Delete(saveFile);
		data = null;
	}
	
	public static void RemoveBestTime(string trackName) {
		if(data == null) {
			Load();
		}
		
		if(!data.times.ContainsKey(trackName)) {
			return;
		}
		
		data.times.Remove(trackName);
		Save();
	}

	public static bool HasBestTime(string trackName) {
		if(data == null) {
			Load();
		}
		
		if(data.times.ContainsKey(trackName)) {
			return true;
		}
		
		return false;
	}

	public static float GetBestTime() {
		if(String.IsNullOrEmpty(TrackLoadManager.loadedTrackName)) {
			return -1;
		}
		
		return GetBestTime(TrackLoadManager.loadedTrackName);
	}

	public static float GetBestTime(string trackName) {
		if(data == null) {
			Load();
		}

		if(data.times.ContainsKey(trackName)) {
			// The final time is the last checkpoint entry; e.g. {12.1, 30.4, 51.0} gives 51.0.
			return data.times[trackName][data.times[trackName].Length-1];
		}
		
		return -1;
	}

	public static float[] GetBestTimeCheckpoints(string trackName) {
		if(data == null) {
			Load();
		}
		
		if(data.times.ContainsKey(trackName)) {
			return data.times[trackName];
		}
		
		return null;
	}

	public static void SaveBestTime(string trackName, float[] checkpointTimes) {
		if(data == null || data.times == null) {
			Load();
		}
		
		if(!data.times.ContainsKey(trackName)) {
			data.times.Add(trackName, checkpointTimes);
		} else {
			data.times[trackName] = checkpointTimes;
		}

		Save();
	}

	public static MedalType GetMedal() {
		if(String.IsNullOrEmpty(TrackLoadManager.loadedTrackName)) {
			return MedalType.None;
		}
		
		return GetMedal(TrackLoadManager.loadedTrackName);
	}

	public static MedalType GetMedal(string trackName) {
		if(HasBestTime(trackName)) {

			return GetMedal(GetBestTime(trackName), TrackLoadManager.GetDataFromResources(trackName).medalTimes);
		}
		
		return MedalType.None;
	}

	public static MedalType GetMedal(float time, float[] medalTimes) {

		// Scans from the highest index down and returns the first limit the time meets; e.g.
		// limits {60, 50, 40} and time 45 skip index 2 (45 > 40) and return index 1 cast to
		// MedalType, while a time above every limit gives None.
		for(int i=medalTimes.Length-1;i>=0;i--) {
			if(time <= medalTimes[i]) {
				return (MedalType)i;
			}
		}
		
		return MedalType.None;
	}

	public static bool IsNewMedal(string trackName, float newTime) {

		MedalType hadMedal = GetMedal(trackName);
		MedalType hasMedal = GetMedal(newTime, TrackLoadManager.GetDataFromResources(trackName).medalTimes);
		return ((int)hasMedal > (int)hadMedal);
	}

	/// <summary>
	/// Debug helper that wipes all times, then gives each track a 50% chance of 3 to 9 rising
	/// random checkpoint times and otherwise removes its entry.
	/// </summary>
	public static void DebugRandomize() {

		string[] tracks = TrackLoadManager.GetTrackNames();
		
		RemoveAll();
		for(int i=0;i<tracks.Length;i++) {

			if(UnityEngine.Random.value > 0.5f) {
				float[] times = new float[UnityEngine.Random.Range(3, 10)];
				
				for(int j=0;j<times.Length;j++) {
					if(j > 0) {
						times[j] = times[j-1] + UnityEngine.Random.Range(2f, 5f);
					} else {
						times[j] = UnityEngine.Random.Range(3f, 5f);
					}
				}

				SaveBestTime(tracks[i], times);

			} else {
				RemoveBestTime(tracks[i]);
			}
		}
	}
}
