using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// One track shape: the cross-sections extruded along a piece, and the lanes measured out from the
/// centre line. Inside normalCurveDist the next piece goes straight, up to sharpCurveDist it bends,
/// up to borderDist (the track's edge) it bends sharply.
/// </summary>
public class TrackShapeDefinition : uLink.MonoBehaviour
{
	public TrackShapeType type;
	public TrackSubShapeDefinition[] subShapes = new TrackSubShapeDefinition[0];

	public float normalCurveDist;
	public float sharpCurveDist;
	public float borderDist;
	public float planeHeight;

	public Texture minimapTexture;
	public bool usePillars;

	/// <summary>
	/// Added to every generated piece of this shape.
	/// </summary>
	public List<TrackAttachmentType> attachments = new List<TrackAttachmentType>();
}
