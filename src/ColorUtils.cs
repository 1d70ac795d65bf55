using UnityEngine;
using System.Collections.Generic;

public static class ColorUtils
{
	/// <summary>
	/// Blends through the colours in turn over time, each taking secondsPerColor; offset shifts the
	/// cycle by that many seconds.
	/// </summary>
	public static Color GetDiscoColor(List<Color> colors, float offset, float secondsPerColor)
	{
		float position = (Time.time + offset) / secondsPerColor % colors.Count;
		int index = Mathf.FloorToInt(position);
		return Color.Lerp(colors[index % colors.Count], colors[(index + 1) % colors.Count], position - index);
	}
}
