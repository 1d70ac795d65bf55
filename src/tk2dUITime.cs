/*
 * Tracks a frame delta that ignores Time.timeScale. Call Init once, then Update each frame.
 */
using UnityEngine;

public static class tk2dUITime
{
	private static double lastRealTime = 0.0f;
	private static float _deltaTime = 0.016666668f;  // initialize with 1/60 s

	
	public static float deltaTime {
		get {
			return _deltaTime;
		}
	}

	public static void Init()
	{
		lastRealTime = Time.realtimeSinceStartup;
		// Init seeds the delta with maximumDeltaTime, replacing the 1/60 s fallback.
		_deltaTime = Time.maximumDeltaTime;
	}
	
	public static void Update()
	{
		float realTime = Time.realtimeSinceStartup;

		// A timeScale below 0.001 counts as paused, which keeps the division below from running on
		// zero.
		if (Time.timeScale < 0.001f) {  // Real zero
			// pause
			// guaruntees the game doesn't freeze
			_deltaTime = Mathf.Min(1.0f / 15.0f, (float)(realTime - lastRealTime));
		} else {
			// Dividing undoes scaling: at timeScale 0.5, a deltaTime of 0.008 gives 0.016.
			_deltaTime = Time.deltaTime / Time.timeScale;
		}
		
		// Stored every frame so that the first paused frame measures only one frame.
		lastRealTime = realTime;
	}
}
