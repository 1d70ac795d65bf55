using UnityEngine;

/// <summary>
/// Measures along the sections of track elements.
/// </summary>
public static class TrackUtils
{
	/// <summary>
	/// Length of the line through the section origins.
	/// </summary>
	public static float CalculateSectionLength(Matrix4x4[] sections)
	{
		float length = 0;
		for (int i = 1; i < sections.Length; i++)
		{
			length += Vector3.Distance(MatrixUtils.GetPosition(sections[i - 1]), MatrixUtils.GetPosition(sections[i]));
		}
		return length;
	}

	/// <summary>
	/// Where the point nearest to the position lies along the element: 0 at its start, 1 at its
	/// end, below 0 behind the start and above 1 past the end.
	/// </summary>
	public static float GetNormalizedPositionOnTrackElement(Vector3 position, TrackElement element)
	{
		Matrix4x4[] sections = element.sections;
		Vector3 localPosition = element.transform.InverseTransformPoint(position);

		float bestDistance = float.PositiveInfinity;
		float bestLength = 0;
		float length = 0;
		for (int i = 1; i < sections.Length; i++)
		{
			Vector3 start = MatrixUtils.GetPosition(sections[i - 1]);
			Vector3 segment = MatrixUtils.GetPosition(sections[i]) - start;
			float segmentLength = segment.magnitude;

			// Only the first segment reaches back behind the start, only the last one on past the end.
			float t = Vector3.Dot(localPosition - start, segment) / (segmentLength * segmentLength);
			if (i > 1) t = Mathf.Max(t, 0);
			if (i < sections.Length - 1) t = Mathf.Min(t, 1);

			float distance = (start + segment * t - localPosition).sqrMagnitude;
			if (distance < bestDistance)
			{
				bestDistance = distance;
				bestLength = length + t * segmentLength;
			}
			length += segmentLength;
		}
		return bestLength / length;
	}

	/// <summary>
	/// The section of the element nearest to the position, in world space, and where it lies along
	/// the element (0..1).
	/// </summary>
	public static void GetClosestInterpolatedSection(Vector3 position, TrackElement element, out Matrix4x4 section, out float lerp)
	{
		lerp = Mathf.Clamp01(GetNormalizedPositionOnTrackElement(position, element));
		section = element.transform.localToWorldMatrix * MatrixUtils.GetInterpolatedSection(element.sections, lerp);
	}

	/// <summary>
	/// Steering from the lateral offset on a shape: 0 in the middle, 1 at normalCurveDist, 2 at
	/// sharpCurveDist, 3 where the vehicle has left the track; negative to the left.
	/// </summary>
	public static float PosToCurveDir(Vehicle vehicle, float x, TrackShapeType shape)
	{
		TrackShapeDefinition definition = Track.definitions.GetShape(shape);
		float distance = Mathf.Abs(x);
		float edge = definition.borderDist + vehicle.width / 2;

		if (distance < definition.normalCurveDist)
			return x / definition.normalCurveDist;

		if (distance < definition.sharpCurveDist)
			return Mathf.Sign(x) * (1 + (distance - definition.normalCurveDist) / (definition.sharpCurveDist - definition.normalCurveDist));

		return Mathf.Sign(x) * (2 + (distance - definition.sharpCurveDist) / (edge - definition.sharpCurveDist));
	}
}
