/*
 * Shows the cap at the current end of the track and drives the curve-direction overlay on the
 * track elements. It listens to the track manager's create, destroy, clear and direction events.
 * On each one it copies the end shape's collider mesh into its own cap mesh and moves to the
 * track's end. Builder enable and disable events switch its particle emission on and off. Each
 * LateUpdate it pulses the overlay strength on elements from the leader onward, zeroes it on
 * earlier ones, and eases the direction texture on the newest elements.
 */
using UnityEngine;
using uLink;
using Vectrosity;
using Jboy;

public class TrackEnd : uLink.MonoBehaviour {
	
	float textureDir;
	float textureSpeed;
	float texturePos;
	float overlayStrength;
	
	public MeshFilter endShapeFilter;
	public MeshCollider endShapeCollider;
	Mesh mesh;
	public ParticleSystem particles;
	
	/// <summary>
	/// False after a curve direction change, until the overlay strength has ramped back up to full.
	/// </summary>
	bool readyForFadeout = true;
	
	void Awake() {
		// UpdatePosition places the cap in world coordinates, so it starts at the origin.
		transform.position = Vector3.zero;
		transform.rotation = Quaternion.identity;
		
		mesh = new Mesh();
		mesh.name = "Cap - GENERATED";
	}
	void Start() {
		Track.manager.OnElementCreate += OnElementCreate;
		Track.manager.OnElementDestroy += OnElementDestroy;
		Track.manager.OnClear += OnClear;
		Track.manager.OnTrackDirectionChange += OnTrackDirectionChange;
		
		Track.builder.OnEnableBuilder += OnEnableBuilder;
		Track.builder.OnDisableBuilder += OnDisableBuilder;
		
		
		UpdateShape();
		UpdatePosition();
		
	}
	
	void OnDestroy() {
		// The managers may already be gone during teardown, so each one is checked before
		// unsubscribing.
		if (Track.manager) {
			Track.manager.OnElementCreate -= OnElementCreate;
			Track.manager.OnElementDestroy -= OnElementDestroy;
			Track.manager.OnClear -= OnClear;
			Track.manager.OnTrackDirectionChange -= OnTrackDirectionChange;
		}
		if (Track.builder) {
			Track.builder.OnEnableBuilder -= OnEnableBuilder;
			Track.builder.OnDisableBuilder -= OnDisableBuilder;
		}
		
		if (mesh)
			Destroy(mesh);
	}
	void OnElementCreate(TrackElement track) {
		UpdateShape();
		UpdatePosition();
	}
	void OnElementDestroy(TrackElement track) {
		UpdateShape();
		UpdatePosition();
	}
	void OnClear() {
		UpdateShape();
		UpdatePosition();
	}
	void OnTrackDirectionChange(TrackDirection newDir) {
		UpdateShape();
		UpdatePosition();
	}
	
	void OnEnableBuilder() {
		particles.enableEmission = true;
	}
	
	void OnDisableBuilder() {
		particles.enableEmission = false;
	}
	
	void LateUpdate() {
		float minLeader = 0.2f;
		if(!Display.instance || !Track.manager.lastElement )
			return;
		if (Track.gate.leaderTrackElement && Track.gate.leader) {
			if (Track.gate.curveDir != Track.gate.prevCurveDir)
				readyForFadeout = false;
			// After a change, the strength climbs by one per second until it reaches 1. It then
			// eases toward a pulse of 0.2 plus or minus 0.1, at a rate of Time.deltaTime.
			if (readyForFadeout) {
				overlayStrength = Mathf.Lerp(overlayStrength, minLeader + Mathf.Sin(Time.time*0.8f)*0.1f, Time.deltaTime);
			} else {
				overlayStrength += Time.deltaTime;
				if (overlayStrength >= 1f) {
					overlayStrength = 1f;	
					readyForFadeout = true;
				}
			}
			
			
			int leaderIndex = Track.manager.GetLevelElementId(Track.gate.leaderTrackElement);
			
			for(int i = leaderIndex; i < Track.manager.trackElementCount; i++) {
				Track.manager.trackElements[i].SetCurveDirTextureStrength(overlayStrength);
			}
			
		}
		
		//hide all track that comes before leader, we want leaders color showing in front of leader
		int endIndex = Track.manager.GetLevelElementId(Track.manager.lastElement);
		if (Track.gate.leaderTrackElement && Track.gate.leader && Track.builder.builderEnabled) {
			endIndex = Track.manager.GetLevelElementId(Track.gate.leaderTrackElement) - 1;
		}
		// This runs after the leader loop, so it overrides it. With the builder off or no leader,
		// every element up to the last gets strength 0; with both present, only the elements
		// before the leader do.
		for (int i = 0; i <= endIndex; i++) {
			Track.manager.trackElements[i].SetCurveDirTextureStrength(0f);
		}
		
		
		float textureDirTarget =	Track.gate.curveDir*0.333f;

		textureDir = Mathf.Lerp(textureDir, textureDirTarget, Time.deltaTime*6f);
		texturePos += Time.deltaTime*textureSpeed;
		
		// Only the newest maxLeaderElementCount + 1 elements get the texture; for example, 10
		// elements with a maximum of 3 gives indices 6 to 9.
		int startIndex = Mathf.Max(0, Track.manager.trackElementCount - (Track.gate.maxLeaderElementCount+1));
		for (int i = startIndex; i < Track.manager.trackElementCount; i++) {
			Track.manager.trackElements[i].SetCurveDirTexture(textureDir) ;
		}
		
	}
	
	void UpdateShape() {
		Mesh shapeMesh = null;
		
		if (Track.manager.lastElement) {
			// Uses the first collider sub-shape of the last element's end shape. If there is no
			// such sub-shape, or no last element, the cap mesh is left empty.
			foreach (TrackSubShapeDefinition subShape in Track.definitions.GetShape(Track.manager.lastElement.trackData.endShape).subShapes) {
				if (subShape.isCollider) {
					shapeMesh = subShape.mesh;
					break;
				}
			}
		
		}
		
		mesh.Clear() ;
		if (shapeMesh) {
			mesh.vertices = shapeMesh.vertices;
			mesh.triangles = shapeMesh.triangles;
			mesh.uv = shapeMesh.uv;
			mesh.normals = shapeMesh.normals;
		}
		
		endShapeCollider.sharedMesh = 
		endShapeFilter.sharedMesh = mesh;		
	}
	
	void UpdatePosition() {
		if(Track.manager.trackElements.Count == 0) {
			transform.position = Vector3.zero;
			transform.rotation = Quaternion.identity;
		} else if(Track.manager.direction == TrackDirection.Backward && Track.manager.lastElement.trackData.direction != TrackDirection.Backward) {
			transform.position = Track.manager.lastElement.transform.position;
			transform.rotation = Track.manager.lastElement.transform.rotation * Quaternion.Euler(0, 180, 0);
		} else {
			transform.position = Track.manager.lastElement.endPoint.position;
			transform.rotation = Track.manager.lastElement.endPoint.rotation;
		}
	}
	
}
