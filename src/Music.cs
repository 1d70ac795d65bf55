/*
 * Gathers the music components from its children into static fields that the rest of the music
 * code reads, and keeps the mute choice in player prefs.
 */
using UnityEngine;

public class Music : uLink.MonoBehaviour
{
	public static MusicPlayer player;
	public static MusicSequencer sequencer;
	public static MusicTrackManager trackManager;
	public static MusicFlowController flowController;
	public static MusicTrackLoader trackLoader;
	
	/// <summary>
	/// The getter reads the saved value on every access; the setter pushes it to the track manager
	/// and stores 1 or 0.
	/// </summary>
	public static bool mute
	{
		get
		{
			return (PlayerPrefs.GetInt("muteMusic", 0) == 1);
		}
		set
		{
			trackManager.mute = value;
			PlayerPrefs.SetInt("muteMusic", (value == true) ? 1 : 0);
		}
	}
	
	void Awake()
	{
		player = GetComponentInChildren<MusicPlayer>();
		sequencer = GetComponentInChildren<MusicSequencer>();
		trackLoader = GetComponentInChildren<MusicTrackLoader>();
		trackManager = GetComponentInChildren<MusicTrackManager>();
		flowController = GetComponentInChildren<MusicFlowController>();
		
		mute = mute; // hack: to initialize the setter
	}

	void Update()
	{
		if (Input.GetKeyDown(KeyCode.U))
		{
			mute = !mute;
		}
	}
}
