using UnityEngine;

/// <summary>
/// Reads and applies the position, rotation and scale that a section matrix holds.
/// </summary>
public static class MatrixUtils
{
	public static Vector3 GetPosition(Matrix4x4 m)
	{
		return m.MultiplyPoint(Vector3.zero);
	}

	public static Quaternion GetRotation(Matrix4x4 m)
	{
		return Quaternion.LookRotation(m.MultiplyVector(Vector3.forward), m.MultiplyVector(Vector3.up));
	}

	public static Vector3 GetScale(Matrix4x4 m)
	{
		return new Vector3(m.MultiplyVector(Vector3.right).magnitude, m.MultiplyVector(Vector3.up).magnitude, m.MultiplyVector(Vector3.forward).magnitude);
	}

	/// <summary>
	/// The section at t (0 = first, 1 = last, clamped) along the array, interpolated between the two
	/// neighbouring sections.
	/// </summary>
	public static Matrix4x4 GetInterpolatedSection(Matrix4x4[] sections, float t)
	{
		if (sections.Length == 1)
			return sections[0];

		float position = Mathf.Clamp01(t) * (sections.Length - 1);
		int index = Mathf.Min(Mathf.FloorToInt(position), sections.Length - 2);
		float lerp = position - index;
		Matrix4x4 a = sections[index];
		Matrix4x4 b = sections[index + 1];

		return Matrix4x4.TRS(Vector3.Lerp(GetPosition(a), GetPosition(b), lerp),
		                     Quaternion.Slerp(GetRotation(a), GetRotation(b), lerp),
		                     Vector3.Lerp(GetScale(a), GetScale(b), lerp));
	}

	/// <summary>
	/// Places the transform where the matrix says, in world space.
	/// </summary>
	public static void TransformByMatrix(Matrix4x4 m, Transform t)
	{
		t.position = GetPosition(m);
		t.rotation = GetRotation(m);
		t.localScale = GetScale(m);
	}

	/// <summary>
	/// Places the transform where the matrix says, relative to its parent.
	/// </summary>
	public static void TransformByMatrixLocal(Matrix4x4 m, Transform t)
	{
		t.localPosition = GetPosition(m);
		t.localRotation = GetRotation(m);
		t.localScale = GetScale(m);
	}
}
