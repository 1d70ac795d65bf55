/*
 * Builds the meshes of a track element, in the editor and once at play start, by extruding each
 * sub-shape of the chosen shape along the world transforms of the source's children. Update keeps
 * one child per sub-shape under a TempContainer object and reuses their meshes. It then fills the
 * sibling TrackElement's end point, sections and start and end shapes. At play, Start runs Update
 * before calling Init_RPC, so the element already has its sections and end point when it
 * initialises. OnDisable, or turning doPreview off, destroys the generated children and their
 * meshes.
 */
using UnityEngine;

[ExecuteInEditMode()]
public class TrackElementEditorPreview : uLink.MonoBehaviour {

	public Transform source;
	public TrackShapeType previewShape;
	public bool doPreview = true;

	Transform tempContainer;
	bool isRuntimeGenerated = false;
	
	void Start() {
		if (Application.isPlaying) {
			Update();
			this.GetComponent<TrackElement>().Init_RPC(null);
		}
	}
	
	void OnDisable() {
		if (!tempContainer)
			return;
		isRuntimeGenerated = false;
		while(tempContainer.childCount > 0) {
			DestroyImmediate(tempContainer.GetChild(0).GetComponent<MeshFilter>().sharedMesh);
			DestroyImmediate(tempContainer.GetChild(0).gameObject);
		}
	}


	void Update() {
		// The container is first looked up by name, so one already under this transform is reused
		// and not duplicated.
		if(!tempContainer)
			tempContainer = transform.Find("TempContainer");
		if (!tempContainer) {
			tempContainer = new GameObject("TempContainer").transform;
			tempContainer.parent = transform;
		}
		if (!doPreview) {
			while(tempContainer.childCount > 0) {
				DestroyImmediate(tempContainer.GetChild(0).GetComponent<MeshFilter>().sharedMesh);
				DestroyImmediate(tempContainer.GetChild(0).gameObject);
			}
			return;
		}

		// At runtime the mesh is generated once, and again after OnDisable has destroyed it.
		if (Application.isPlaying && isRuntimeGenerated)
			return;

		// Extrusion needs at least two sections; with fewer, the meshes already built stay as they
		// are.
		if (!source || source.childCount < 2)
			return;
			
		
		Matrix4x4[] sections = new Matrix4x4[source.childCount];
		for (int i = 0; i < source.childCount; i++) {
			// These are world-space matrices, so the extruded mesh follows the source children
			// wherever they are placed.
			sections[i] = source.GetChild(i).localToWorldMatrix;
		}
				
		TrackDefinitions definitions = FindObjectOfType(typeof(TrackDefinitions)) as TrackDefinitions;
		if (!definitions)
			return;
			
		TrackShapeDefinition shape = definitions.GetShape(previewShape);
			
		// Together the two loops make the child count equal the sub-shape count; for example, 3
		// children and 2 sub-shapes drops the last child. New children start at the container's
		// pose.
		while(tempContainer.childCount > shape.subShapes.Length) {
			var shapeChild = tempContainer.GetChild(tempContainer.childCount - 1).gameObject;
			DestroyImmediate(shapeChild.GetComponent<MeshFilter>().sharedMesh);
			DestroyImmediate(shapeChild.GetComponent<MeshCollider>().sharedMesh);
			DestroyImmediate(shapeChild);
		}
		while(tempContainer.childCount < shape.subShapes.Length) {
			var shapeChild = new GameObject("SubShape", typeof(MeshFilter), typeof(MeshRenderer), typeof(MeshCollider));
			shapeChild.transform.parent = tempContainer;
			shapeChild.transform.position = tempContainer.position;
			shapeChild.transform.rotation = tempContainer.rotation;
		}
		
		for(int i = 0; i < tempContainer.childCount; i++) {
			var shapeChild = tempContainer.GetChild(i).gameObject;
			var mesh = shapeChild.GetComponent<MeshFilter>().sharedMesh;
			
			if(!mesh)
				mesh = new Mesh();
			
			TrackModelGenerator.ExtrudeShape(shape.subShapes[i], sections, mesh);
			
			shapeChild.GetComponent<MeshFilter>().sharedMesh = mesh;
			shapeChild.GetComponent<MeshRenderer>().sharedMaterial = shape.subShapes[i].material;
			
			shapeChild.GetComponent<MeshCollider>().sharedMesh = mesh;
			shapeChild.GetComponent<MeshCollider>().sharedMaterial = shape.subShapes[i].physicalMaterial;
			// Sub-shapes not marked as colliders still get a mesh collider, but it acts only as a
			// trigger.
			shapeChild.GetComponent<MeshCollider>().isTrigger = !shape.subShapes[i].isCollider;
		}
		
		TrackElement newElem = this.GetComponent<TrackElement>();
		
		// The end point is created once, and later updates only reposition it.
		if (!newElem.endPoint) {
			TrackModelGenerator.CreateTriggerAndEndPoint(sections, gameObject, out newElem.endPoint);
		} else {
			TrackModelGenerator.SetTriggerAndEndPoint(sections, gameObject, newElem.endPoint);
			
		}
		newElem.sections = sections;
			
		if (newElem.trackData == null)
			newElem.trackData = new TrackElementGeneratedData();
		newElem.trackData.endShape = previewShape;
		newElem.trackData.startShape = previewShape;
		
		isRuntimeGenerated = true;
		
		
	}
}
