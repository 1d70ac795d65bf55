/*
 * Builds a chain of section matrices, on wake and in the editor, that bend through angle degrees
 * around X while moving forward by the arc length and sideways by xOffset. It then makes the child
 * count match the section count and moves each child to its section.
 */
using UnityEngine;

[ExecuteInEditMode]
public class TrackLoopGenerator : uLink.MonoBehaviour 
{
	public bool enablePreview;
	
	public float angle = 360.0f;
	public float radius = 60.0f;
	
	public int sectionsCount = 50;
	public float xOffset = 80.0f;
	
	private Matrix4x4[] sections;
	
	private void Awake()
	{
		Generate();
	}
	
	private void Generate()
	{		
		// Clamped to 8 to 100 sections.
		sectionsCount = Mathf.Clamp(sectionsCount, 8, 100);
		sections = new Matrix4x4[sectionsCount];
		
		// With 360 degrees and 50 sections each step pitches by -360/49, about -7.35 degrees, so
		// the last section has turned the full angle.
		float trackAngle = -angle / (sections.Length - 1);
		// Spreads the sideways offset so the loop's ends don't meet: 80 over 49 steps is about
		// 1.63 per step.
		float trackXOffset = xOffset / (sections.Length - 1);
		// Arc length of the given angle split into steps: radius 60, 360 degrees and 50 sections
		// give about 7.69 per step.
		float trackZOffset = (radius * 2 * Mathf.PI * angle / 360.0f) / (sections.Length - 1);
		
		for (int i = 0; i < sections.Length; i++)
		{
			if (i == 0)
			{
				sections[i] = Matrix4x4.identity;
			}
			else
			{
				// Each step is relative to the previous section, so rotations and offsets add up
				// along the chain.
				sections[i] = sections[i - 1] * Matrix4x4.TRS(new Vector3(trackXOffset, 0.0f, trackZOffset), Quaternion.Euler(trackAngle, 0.0f, 0.0f), Vector3.one);
			}
		}

		while (transform.childCount < sections.Length)
		{
			GameObject go = new GameObject("Section");
			go.transform.parent = transform;
		}
		
		while (transform.childCount > sections.Length)
		{
			// Extra children are removed from the front. Each is detached before being destroyed,
			// which brings childCount down before the loop checks it again.
			Transform tr = transform.GetChild(0);
			tr.transform.parent = null;
			DestroyImmediate(tr.gameObject);
		}
		
		for (int i = 0; i < sections.Length; i++)
		{
			Transform child = transform.GetChild(i);
			// Children are renamed by index, so a count change leaves the names in order.
			child.gameObject.name = "Section" + i;

			MatrixUtils.TransformByMatrix(sections[i], child);
		}
	}
}
