/*
 * Tells whether the given seconds of game time have passed since construction.
 */
using UnityEngine;

public class Timeout {

	private float startTime = 0;
	private float timeout = 0;

	public Timeout(float timeout)
	{
		this.timeout = timeout;
		startTime = Time.time;
	}

	public bool HasTimedOut()
	{
		return Time.time > startTime+timeout;
	}
}
