/*
 * Draws an object's icon onto every active minimap camera each frame with Graphics.DrawMesh, using
 * flat quads and materials copied from the minimap's icon material. The icon can spin, follow the
 * object's yaw, copy its full rotation or stay fixed. On the viewing player's own vehicle it can
 * show an alternate texture. With alwaysOnMap it also draws a direction arrow around that player's
 * vehicle, which pulses outward while the target is off screen.
 */
using UnityEngine;
using System.Collections;

public enum IconRotation {Spin, IconFollow, IconRotate3D, None};

public class MiniMapIcon : uLink.MonoBehaviour {

	private float baseYOffset = 0.5f;
	private float defaultScale = 30;

	public bool useCustomScale;

	public float scale = 30;
	public float directionScale = 30;
	public Vector3 offset = Vector3.zero;
	public Vector3 dirOffset = Vector3.zero;
	public Color color = new Color(1.0f,1.0f,1.0f,1.0f);

	public bool alwaysOnMap;

	private Vector3 iconScale;
	private Vector3 iconPosition;
	private Quaternion iconRotation;
	public float rotationSpeed = 50;

	public Texture icon;
	public Texture icon2;
	public Texture directionIcon;
	public IconRotation rotationType;

	private Material material;
	private Material ownMaterial;
	private Material directionMaterial;
	private Mesh quad;
	private Mesh directionQuad;
	
	private float pointingValue;
	private int pointingInt;
	private float dist;

	/// <summary>
	/// Waits for the minimap to exist because both materials are copied from its icon material;
	/// until they are made Update returns early.
	/// </summary>
	IEnumerator Start() {
		// Batch-mode runs draw nothing, so the component removes itself.
		if(StartupOptions.batchmode) {
			Destroy(this);
			yield break;
		}
		
		while(!Display.minimap) {
			yield return null;
		}
		
		material = new Material(Display.minimap.miniMapIcon);
		material.SetTexture("_MainTex", icon);
		// Draws are queued and use a material as it is at render time, so the alternate icon
		// needs its own.
		ownMaterial = new Material(Display.minimap.miniMapIcon);

		directionMaterial = new Material(Display.minimap.miniMapIcon);
		directionMaterial.SetTexture("_MainTex", directionIcon);

		if(!useCustomScale) {
			scale = defaultScale;
		}

		quad = new Mesh();
		// Unit quad in the XZ plane, so scale is its half-width in world units; scale 30 covers 60
		// by 60.
		quad.vertices =	new Vector3[] {
		    new Vector3(-1f, 0, -1f),
		    new Vector3(-1f, 0,  1f),
		    new Vector3( 1f, 0,  1f),
		    new Vector3( 1f, 0, -1f),
		};
		quad.uv = new Vector2[] {
		    new Vector2(0f, 0f),
		    new Vector2(0f, 1f),
		    new Vector2(1f, 1f),
		    new Vector2(1f, 0f)
		};
		quad.triangles = new int[] { 0, 1, 2, 0, 2, 3 };
		quad.RecalculateBounds();

		directionQuad = new Mesh();
		directionQuad.vertices =	new Vector3[] {
		    new Vector3(-1f, 0, -1f),
		    new Vector3(-1f, 0,  1f),
		    new Vector3( 1f, 0,  1f),
		    new Vector3( 1f, 0, -1f),
		};
		directionQuad.uv = new Vector2[] {
		    new Vector2(0f, 0f),
		    new Vector2(0f, 1f),
		    new Vector2(1f, 1f),
		    new Vector2(1f, 0f)
		};
		directionQuad.triangles = new int[] { 0, 1, 2, 0, 2, 3 };
		directionQuad.RecalculateBounds();

	}
	
	/// <summary>
	/// The meshes and materials are created at runtime and are not freed with the component, so
	/// they are destroyed here.
	/// </summary>
	void OnDestroy() {
		Destroy(quad);
		Destroy(directionQuad);
		Destroy(material);
		Destroy(ownMaterial);
		Destroy(directionMaterial);
	}

	void Update () {
		iconScale = Vector3.one * scale;
		
		// The minimap can appear before Start's wait resumes and makes the materials.
		if(!Display.minimap || !material) {
			return;
		}

		if(rotationType == IconRotation.IconFollow) {
			iconRotation = Quaternion.Euler(0, transform.eulerAngles.y, 0);
		} else if(rotationType == IconRotation.Spin) {
			iconRotation = Quaternion.Euler(0, Time.time * rotationSpeed, 0);
		} else if(rotationType == IconRotation.IconRotate3D) {
			iconRotation = transform.rotation;
		} else {
			iconRotation = Quaternion.Euler(0, 0, 0);
		}

		float yOff = 0;
		iconPosition = new Vector3(transform.position.x, transform.position.y + yOff + baseYOffset, transform.position.z) + offset;
		Vector3 dirPos = new Vector3(transform.position.x, transform.position.y + yOff + baseYOffset, transform.position.z) + dirOffset;

		foreach(MinimapCamera maps in MinimapCamera.GetAll()) {
			if(!maps.gameObject.activeInHierarchy) {
				continue;
			}

			// The arrow is drawn only for a camera that follows a player whose vehicle is a
			// Vehicle.
			if(alwaysOnMap && maps.player && maps.player.vehicle is Vehicle) {
				
				Vector3 dirVec = iconPosition - maps.player.vehicle.transform.position;
				Vector3 viewportPos = maps.camera.WorldToViewportPoint(dirPos);
				Quaternion dirRotation = Quaternion.LookRotation(dirVec);
				
				// Target on screen: the arrow length eases toward 150 short of the target, e.g. a
				// target 500 away pulls dist toward 350.
				if(viewportPos.x < 1f && viewportPos.x > 0f && viewportPos.y < 1f && viewportPos.y > 0f) {
					dist = Mathf.Lerp(dist, dirVec.magnitude-150,1.5f*Time.deltaTime);
					dirVec = dirVec.normalized * dist;
				} else {
					// Target off screen: pointingValue rises toward 10 until past 9, then falls at
					// 12.5 per second until under 2, and the arrow sits 150 plus ten times that
					// value out, roughly 170 to 240.
					if(pointingInt == 0) {
						pointingValue = Mathf.Lerp(pointingValue, 10, 2.5f*Time.deltaTime);
						if(pointingValue > 9f) {
							pointingInt = 1;
						}
					}
					if(pointingInt == 1) {
						pointingValue -= 12.5f*Time.deltaTime;
						if(pointingValue < 2f) {
							pointingInt = 0;
						}
					}
					
					dirVec = dirVec.normalized * (150+(pointingValue*10));
					// Keeps dist in step so the on-screen easing starts from the current arrow
					// length.
					dist = dirVec.magnitude;
				}

				Vector3 drawPos = maps.player.vehicle.transform.position + dirVec;

				// The arrow only appears once it is more than 150 units out.
				if(dirVec.magnitude > 150 && directionIcon) {
					Graphics.DrawMesh(directionQuad, Matrix4x4.TRS(drawPos + new Vector3(0, yOff, 0) + dirOffset, dirRotation, iconScale), directionMaterial, LayerMask.NameToLayer("Minimap"), maps.camera);
				} 
			}
			
			Material drawMaterial = material;
			// icon2, if set, goes on ownMaterial for the followed player's own vehicle, so the
			// shared material keeps icon for the other cameras drawn this frame.
			if(GetComponent<Vehicle>() && GetComponent<Vehicle>().player == maps.player) {
				if(icon2) {
					ownMaterial.SetTexture("_MainTex", icon2);
					drawMaterial = ownMaterial;
				}
			} else {
				material.SetTexture("_MainTex", icon);
			}
			
			Graphics.DrawMesh(quad, Matrix4x4.TRS(iconPosition, iconRotation, iconScale), drawMaterial, LayerMask.NameToLayer("Minimap"), maps.camera);
		}
		
		// Applied after the loop; the draws queued above still render with it.
		material.SetColor("_Color",color);
		ownMaterial.SetColor("_Color",color);
		directionMaterial.SetColor("_TintColor",color);
	}
}
