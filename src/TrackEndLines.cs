/*
 * Draws a line preview of the next track piece while the builder is on. The preview has lines
 * along each shape vertex from section to section, plus the outline of the shape at the last
 * section. Each LateUpdate gets the sections and shape from the builder's temporary data, the
 * editor, the request queue or the last element. It then fills the point and color arrays and
 * copies them into one discrete VectorLine, shrinking the line to two points when nothing is
 * shown. Builder events switch both the component and the line on and off.
 */
using UnityEngine;
using Vectrosity;

public class TrackEndLines : uLink.MonoBehaviour {
	
	public Material lineMaterial;
	
	Color[] allColors;
	
	/// <summary>
	/// Resolution passed to TrackModelGenerator.GetSections for generated requests.
	/// </summary>
	int previewRes = 20;
	Color startColor = new Color(0f, 0f, 0f, 0.9f);
	Color endColor = new Color(0f, 0f, 0f, 0.4f);
	
	void Start() {
		// Lines are not drawn in batch mode, so the component turns off, as it goes only at the
		// frame's end, and removes itself.
		if(StartupOptions.batchmode) {
			enabled = false;
			Destroy(this);
			return;
		}
		
		Track.builder.OnEnableBuilder += OnEnableBuilder;
		Track.builder.OnDisableBuilder += OnDisableBuilder;
		
		
		
		// Starts at two points, the smallest discrete line; LateUpdate resizes it as needed.
		previewLine = new VectorLine("Track Preview Line" , new Vector3[2], new Color[1], lineMaterial, 2f , LineType.Discrete , Joins.None );
		previewLine.drawTransform = transform;
		LineRenderManager.AddLine(previewLine);
	}
	void OnDestroy() {
		Track.builder.OnEnableBuilder -= OnEnableBuilder;
		Track.builder.OnDisableBuilder -= OnDisableBuilder;
	}
	
	void OnEnableBuilder() {
		enabled = true;
		previewLine.active = true;
	}
	
	void OnDisableBuilder() {
		enabled = false;
		previewLine.active = false;
	}
	
	void HideLine() {
		previewLine.Resize(2);
	}
	
	VectorLine previewLine;
	Matrix4x4[] sections;
	TrackShapeType shapeType;
	void LateUpdate() {
		//get sections and shapeType
		UpdateSectionsAndShape();
		
		// Empty arrays give no points, so the line is shrunk to its minimum two points.
		if(sections.Length == 0 || shapeType == TrackShapeType.Undefined || !enabled || !Track.manager.lastElement) { //not showing preview
			
			points = new Vector3[0];
			colors = new Color[0];
		}
		else
			SetColorsAndPoints( ref points, ref colors);
		
		// A discrete line draws one segment per pair of points, which is the layout
		// SetColorsAndPoints produces.
		if (points.Length >= 2) {
			if (previewLine.points3.Length != points.Length) {
				previewLine.Resize(points.Length);
			} 
			
			previewLine.points3 = points;
			previewLine.SetColors(colors);
		} else {
			if (previewLine.points3.Length != 2) {
				previewLine.Resize(2);
			} 
		}
	}
	
	
	void UpdateSectionsAndShape() {
		// Sources are checked in this order: nothing during the build phase, then the builder's
		// temporary sections, then the first request from the editor, the queue or the last
		// element.
		if(Track.builder.buildPhase == BuildPhase.Build) {
			sections = new Matrix4x4[0];
		} else if (Track.builder.tempTrackData) {
			sections = Track.builder.tempSections;
		} else {
			//gets sections for the next track element to be created
			System.Collections.Generic.List<TrackRequest> requests = null;
			
			//get TrackRequest
			if(SceneEditor.editorActive && !SceneEditor.selectedElement) { //in editor, no piece selected
				requests = SceneEditor.GetCurrentBuildRequest();
			} else if (Track.queue.requestQueue.Count > 0) {
				requests = Track.queue.requestQueue;
			} else if (Track.manager.lastElement) {
				requests = Track.manager.lastElement.GetNextElementRequestCorrected(Track.gate.curveDir);
			}
			if(requests != null && requests.Count > 0) {
				if(requests[0] is GeneratedTrackRequest) {
					GeneratedTrackRequest request = requests[0] as GeneratedTrackRequest;
					// Sections for a generated request are computed from this object's position
					// and rotation together with the request's curve values.
					sections = TrackModelGenerator.GetSections(transform.position, transform.rotation, request.angle, request.slope, request.torque, request.length, previewRes);
				} else if (requests[0] is PrefabTrackRequest) {
					PrefabTrackRequest request = requests[0] as PrefabTrackRequest;
					sections = TrackModelGenerator.GetSections(request.type);
				}
			} else
				sections = new Matrix4x4[0];
		}
		
		//get shape
		if (Track.queue.requestQueue.Count > 0 && Track.queue.requestQueue[0] is GeneratedTrackRequest) {
			shapeType = ((GeneratedTrackRequest)Track.queue.requestQueue[0]).shape;
		} else if (Track.manager.lastElement){
			shapeType = Track.manager.lastElement.trackData.endShape;
		} else {
			shapeType = TrackShapeType.Undefined;
		}
		
	}
	
	Vector3[] points;
	Color[] colors;
	//setup line
	void SetColorsAndPoints(ref Vector3[] points, ref Color[] colors) {
		if(shapeType == TrackShapeType.Undefined)
			return;
		
		TrackShapeDefinition shapeDef = Track.definitions.GetShape(shapeType);
		
		int numVecticies = 0;
		int numVerticiesWithEdge = 0;
		int numPointsInEdges = 0;
		foreach(TrackSubShapeDefinition subShapeDef in shapeDef.subShapes) {
			
			if (!subShapeDef.showLines) //skip hidden lines
				continue;
			
			Mesh mesh = subShapeDef.mesh;
			// A dedicated line mesh, if set, replaces the render mesh and its edge list for
			// drawing.
			if (subShapeDef.lineMesh)
				mesh = subShapeDef.lineMesh;
			
			MeshExtrusion.Edge[] shapeEdge;
			shapeEdge = subShapeDef.precomputedShapeEdges;
			if (subShapeDef.lineMesh)
				shapeEdge = subShapeDef.precomputedLineShapeEdges;
			
			
			numVerticiesWithEdge += mesh.vertices.Length;
			numVecticies += (mesh.vertices.Length*(sections.Length-1) + shapeEdge.Length)*2;
			numPointsInEdges += shapeEdge.Length;
		}
		
		// Colors are rebuilt only when the segment count changes. Each vertex gets the section
		// gradient, and the cap edges at the end all use endColor.
		if(colors == null || colors.Length != (sections.Length-1)*numVerticiesWithEdge + numPointsInEdges) {//regenerate colors
			Color[] gradient = Display.lineManager.GetGradient(sections.Length-1, startColor, endColor);
			colors = new Color[gradient.Length *numVerticiesWithEdge + numPointsInEdges];

			for(int i = 0; i < numVerticiesWithEdge; i++) {
				System.Array.Copy(gradient, 0, colors, i*gradient.Length, gradient.Length);
			}
			
			for(int i = gradient.Length *numVerticiesWithEdge; i < colors.Length; i++) {
				colors[i] = endColor;
			}
		}
		
		if (points == null || points.Length != numVecticies)
			points = new Vector3[numVecticies];
		if (points.Length == 0)
			return;
		
		int pointsIndex = 0;
		foreach(TrackSubShapeDefinition subShapeDef in shapeDef.subShapes) {
			if (!subShapeDef.showLines) //skip hidden lines
				continue;
			
			Mesh mesh = subShapeDef.mesh;
			if (subShapeDef.lineMesh)
				mesh = subShapeDef.lineMesh;
			
			
			MeshExtrusion.Edge[] shapeEdge;
			shapeEdge = subShapeDef.precomputedShapeEdges;
			if (subShapeDef.lineMesh)
				shapeEdge = subShapeDef.precomputedLineShapeEdges;
			
			Matrix4x4 matr0 = Matrix4x4.identity;
			// After the vertex loop, matr1 holds the last section, so the cap edges below are
			// drawn at the end of the piece.
			Matrix4x4 matr1 = Matrix4x4.identity; //start out at global space
			for(int vIndex = 0; vIndex  < mesh.vertices.Length; vIndex ++) {
				Vector3 vec = mesh.vertices[vIndex];
				for (int i = 0; i < sections.Length-1; i++) {
					matr0 = sections[i];
					matr1 = sections[i+1];
					
					points[pointsIndex + i*2] = matr0.MultiplyPoint(vec);
					points[pointsIndex + i*2+1] = matr1.MultiplyPoint(vec);
				}
				// Each vertex's points form one contiguous block, in which segment i runs from
				// entry 2i to entry 2i+1.
				pointsIndex += (sections.Length-1)*2;
			}

					
			for(int i = 0; i < shapeEdge.Length; i++) {		
				points[pointsIndex + i*2] = matr1.MultiplyPoint(mesh.vertices[shapeEdge[i].vertexIndex[0]]);
				points[pointsIndex + i*2+1] = matr1.MultiplyPoint(mesh.vertices[shapeEdge[i].vertexIndex[1]]);

			}
			pointsIndex += shapeEdge.Length*2;
		}
		
	}
}
