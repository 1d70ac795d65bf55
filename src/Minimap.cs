/*
 * Builds a flat strip mesh for each track element, keeps the set in step with the track manager's
 * create and destroy events, and draws every strip into each minimap camera on every frame.
 * Materials are cloned from trackMaterial once per texture and cached, so elements that share a
 * texture also share one material and its scroll and fade settings. Each Update scrolls the
 * standard texture, works out a vertical fade band around the local players' vehicles, writes that
 * band into every cached material and then issues the draw calls. The meshes and the cloned
 * materials belong to this component and are destroyed in OnDestroy.
 */
using UnityEngine;
using System.Collections.Generic;

public class Minimap : uLink.MonoBehaviour
{
	public Material trackMaterial;
	public Texture standardTexture;
	public Texture blackTexture;
	public Material miniMapIcon;
	
	/// <summary>
	/// Cache of materials keyed by texture, filled lazily in Update.
	/// </summary>
	Dictionary<Texture, Material> tempMaterials = new Dictionary<Texture, Material>();
	
	/// <summary>
	/// One mesh per live element, added on create and removed on destroy.
	/// </summary>
	Dictionary<TrackElement, Mesh> meshes = new Dictionary<TrackElement, Mesh>();

	void Start()
	{
		// Elements that exist before Start get their meshes here, and later ones arrive through
		// the event, so none is missed or built twice.
		foreach (TrackElement element in Track.manager.trackElements)
			OnTrackCreate(element);
		
		Track.manager.OnElementCreate += OnTrackCreate;
		Track.manager.OnElementDestroy += OnTrackDestroy;
	}

	void OnDestroy()
	{
		// The track manager may already be gone during teardown, and this Unity object check skips
		// unsubscribing in that case.
		if (Track.manager)
		{
			Track.manager.OnElementCreate -= OnTrackCreate;
			Track.manager.OnElementDestroy -= OnTrackDestroy;
		}
		
		// The meshes and materials are made at runtime and are not freed with the component.
		foreach (Mesh mesh in meshes.Values)
			Destroy(mesh);
		foreach (Material material in tempMaterials.Values)
			Destroy(material);
	}
	
	void Update()
	{
		// The value is negative, so the V offset falls by 0.6 texture units each second.
		float time = -Time.time * 0.6f;
			
		if (tempMaterials.ContainsKey(standardTexture))
		{
			// The track direction's integer value becomes the V scale, so its sign decides which
			// way the stripes scroll.
			tempMaterials[standardTexture].SetTextureScale("_MainTex", new Vector2(1, (int)Track.manager.direction));
			tempMaterials[standardTexture].SetTextureOffset("_MainTex", new Vector2(0, time));
		}
		
		// The range starts inverted so that the first vehicle sets both ends. For example,
		// vehicles at y=10 and y=30 give top 30 and bottom 10.
		float fadeTop = float.MinValue;
		float fadeBottom = float.MaxValue;
		
		foreach (Player player in Game.playerManager.localPlayers)
		{
			if (player.vehicle == null)
				continue;
			
			fadeTop = Mathf.Max(player.vehicle.transform.position.y, fadeTop);
			fadeBottom = Mathf.Min(player.vehicle.transform.position.y, fadeBottom);
		}
		
		// No local player with a vehicle: the fade is centred on 0.
		if (fadeTop < fadeBottom)
		{
			fadeTop = 0;
			fadeBottom = 0;
		}
		
		// The band is padded by 50 units on each side. The example above becomes 80 and -40.
		fadeTop += 50;
		fadeBottom -= 50;
		
		foreach (KeyValuePair<Texture, Material> tuple in tempMaterials)
		{
			tuple.Value.SetFloat("_StartFadeBottom", fadeBottom);
			tuple.Value.SetFloat("_StartFadeTop", fadeTop);
		}
		
		foreach (KeyValuePair<TrackElement, Mesh> tuple in meshes)
		{
			// The texture is chosen again every frame, so a change to snakeBoostOn switches the
			// element's material at once.
			Texture texture = GetTexture(tuple.Key);
			
			// A material created here gets its fade values on the next frame, because the fade
			// loop has already run.
			if (!tempMaterials.ContainsKey(texture))
			{
				Material material = new Material(trackMaterial);
				material.SetTexture("_MainTex", texture);
				
				tempMaterials.Add(texture, material);
			}
			
			Material mat = tempMaterials[texture];
			
			foreach (MinimapCamera camera in MinimapCamera.GetAll())
			{
				// Graphics.DrawMesh only queues the mesh for the current frame, so the call must
				// be repeated on every Update. Passing the camera limits drawing to the minimap
				// views.
				Graphics.DrawMesh(tuple.Value, tuple.Key.transform.localToWorldMatrix, mat, gameObject.layer, camera.camera);
			}
		}
	}
	
	void OnTrackCreate(TrackElement trackElement)
	{
		// Each section gives two vertices, one on each edge of the strip.
		int cap = trackElement.sections.Length * 2;
		
		Vector3[] verts = new Vector3[cap];
		Vector2[] uvs = new Vector2[cap];
		
		float startBorder = Track.definitions.GetShape(trackElement.trackData.startShape).borderDist;
		float endBorder = Track.definitions.GetShape(trackElement.trackData.endShape).borderDist;
		
		for (int i = 0; i < trackElement.sections.Length; i++)
		{
			float t = 0.0f;
			
			// t runs from 0 to 1 across the sections. The guard on i stops a division by zero when
			// there is one section. With 5 sections, t is 0, 0.25, 0.5, 0.75 and 1.
			if (i > 0)
				t = (float)i / (float)(trackElement.sections.Length - 1);

			// The half-width blends between the start and end shapes' border distances. For
			// example, 4 and 6 give 5 at t=0.5.
			float border = Mathf.Lerp(startBorder, endBorder, t);
			
			// Even indices hold the +X edge and odd indices the -X edge, placed by each section's
			// matrix.
			verts[i * 2] = trackElement.sections[i].MultiplyPoint(Vector3.right * border);
			verts[i * 2 + 1] = trackElement.sections[i].MultiplyPoint(-Vector3.right * border);
			
			float t2 = t;
			
			// Backward elements run V from 1 down to 0, so the texture follows the travel
			// direction.
			if (trackElement.trackData.direction == TrackDirection.Backward)
				t2 = 1.0f - t;
			
			uvs[i * 2] = new Vector2(0, t2);
			uvs[i * 2 + 1] = new Vector2(1, t2);
		}
		
		// Each pair of neighbouring sections forms one quad of two triangles. For example, 5
		// sections give 4 quads, 8 triangles and 24 indices.
		int numTriangles = (trackElement.sections.Length - 1) * 2;
		int[] triangles = new int[numTriangles * 3];
		
		for (int i = 0; i < trackElement.sections.Length - 1; i++)
		{
			// Quad i uses vertices 2i to 2i+3. For i=0 that gives the triangles (0,1,2) and
			// (1,3,2).
			triangles[i * 6] = i * 2;
			triangles[i * 6 + 1] = i * 2 + 1;
			triangles[i * 6 + 2] = i * 2 + 2;

			triangles[i * 6 + 3] = i * 2 + 1;
			triangles[i * 6 + 4] = i * 2 + 3;
			triangles[i * 6 + 5] = i * 2 + 2;
		}

		Mesh trackMesh = new Mesh();
		trackMesh.name = trackElement.name + "-MinimapMesh";
		trackMesh.vertices = verts;
		trackMesh.uv = uvs;
		trackMesh.triangles = triangles;
		trackMesh.RecalculateNormals();
		trackMesh.RecalculateBounds();
		
		meshes.Add(trackElement, trackMesh);
	}
	
	void OnTrackDestroy(TrackElement trackElement)
	{
		// The mesh is destroyed explicitly because it was created at runtime.
		Destroy(meshes[trackElement]);
		meshes.Remove(trackElement);
	}
	
	Texture GetTexture(TrackElement element)
	{
		// A generated element's start shape can supply its own minimap texture, and that texture
		// takes priority. Otherwise the snake boost flag picks the black texture, and everything
		// else uses the standard one.
		if (element.trackData is TrackElementGeneratedData)
		{
			TrackShapeDefinition shape = Track.definitions.GetShape((element.trackData as TrackElementGeneratedData).startShape);
			
			if (shape.minimapTexture)
				return shape.minimapTexture;
		}
		
		if (element.snakeBoostOn)
			return blackTexture;
		
		return standardTexture;
	}
}
