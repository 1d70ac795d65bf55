// Stand-in for Vectrosity (line renderer): a VectorLine holds its points, colours and material;
// Draw3D puts the points, placed by drawTransform, into the line's mesh. Nothing is drawn.
using System;
using UnityEngine;

namespace Vectrosity
{
	public enum LineType { Continuous, Discrete }

	public enum Joins { Fill, Weld, None }

	public class VectorLine
	{
		static Camera camera3D;

		public Vector3[] points3;
		public Color[] colors;
		public Material material;
		public bool active = true;
		public Transform drawTransform;
		public GameObject vectorObject;
		public Mesh mesh;

		public VectorLine(string lineName, Vector3[] linePoints, Color[] colors, Material lineMaterial, float width, LineType lineType, Joins joins)
		{
			points3 = linePoints;
			this.colors = colors;
			material = lineMaterial;
			vectorObject = new GameObject(lineName);
			mesh = new Mesh();
			mesh.name = lineName;
		}

		public static Camera SetCamera3D(Camera thisCamera)
		{
			camera3D = thisCamera;
			return camera3D;
		}

		public void Resize(int newSize) { Array.Resize(ref points3, newSize); }

		public void SetColors(Color[] lineColors) { colors = lineColors; }

		public void Draw3D()
		{
			Vector3[] vertices = new Vector3[points3.Length];
			for (int i = 0; i < vertices.Length; i++)
				vertices[i] = drawTransform != null ? drawTransform.TransformPoint(points3[i]) : points3[i];
			mesh.vertices = vertices;
		}
	}
}
