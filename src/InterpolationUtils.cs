using UnityEngine;

public static class InterpolationUtils
{
	/// <summary>
	/// Smooth-step from start to end; t is clamped to 0..1.
	/// </summary>
	public static float Hermite(float start, float end, float t)
	{
		t = Mathf.Clamp01(t);
		return Mathf.Lerp(start, end, t * t * (3.0f - 2.0f * t));
	}
}
