/*
 * Drives an orthographic camera that renders a minimap into a square render texture shown on
 * displayTarget. Every live instance sits in a static list that GetAll exposes. Each LateUpdate
 * eases toward targets: above the followed vehicle at a fixed zoom, turned with its heading, or
 * else over the track center sized to the bounds. Resize snaps to these targets and rebuilds the
 * texture on start and on each GUI resolution change.
 */
using UnityEngine;
using System.Collections.Generic;

public class MinimapCamera : uLink.MonoBehaviour {

	public Player player;
	public GameObject displayTarget;

	private float playerFollowOrthographicSize = 650;
	private float lerpSpeed = 5;

	private static List<MinimapCamera> list = new List<MinimapCamera>();

	public static MinimapCamera[] GetAll() {
		// Returns a new array, so callers can iterate while cameras register or unregister.
		return list.ToArray();
	}

	void Start() {
		camera.transparencySortMode = TransparencySortMode.Orthographic;
		Resize();
		list.Add(this);
		GUICamera.OnResolutionChanged += OnResolutionChanged;
	}

	void OnResolutionChanged() {
		Resize();
	}

	void OnDestroy() {
		GUICamera.OnResolutionChanged -= OnResolutionChanged;
		list.Remove(this);
	}
	
	void LateUpdate () {
		transform.position = Vector3.Lerp(transform.position, CalculateCameraPos(), Time.deltaTime * lerpSpeed);
		transform.rotation = Quaternion.Slerp(transform.rotation, CalculateCameraRot(), Time.deltaTime * lerpSpeed);
		camera.orthographicSize = Mathf.Lerp(camera.orthographicSize, CalculateOrthographicSize(), Time.deltaTime * lerpSpeed);
	}

	public void Resize() {
		HardReset();

		if(!camera.targetTexture) {
			// create new texture with height 1 (this will be resized directly after anyways)
			camera.targetTexture = new RenderTexture(1,1,0,RenderTextureFormat.Default);
		}
		
		// Side length is half the display's lossy Y scale times the screen height; e.g. scale 1 on
		// a 1080-pixel screen gives 540.
		float scale = displayTarget.transform.lossyScale.y * 0.5f;
		int width = Mathf.FloorToInt(Screen.height * scale);
		
		// Render textures use 1 for no antialiasing, so a quality setting of 0 becomes 1.
		int aa = QualitySettings.antiAliasing;
		if(QualitySettings.antiAliasing == 0) {
			aa = 1;
		}
		
		if(width != camera.targetTexture.width || camera.targetTexture.antiAliasing != aa) {
			// resize
			camera.targetTexture.Release();
			camera.targetTexture.width = width;
			camera.targetTexture.height = width;
			camera.targetTexture.antiAliasing = aa;
			camera.targetTexture.depth = 0;
			camera.targetTexture.Create();

			camera.ResetAspect();
			camera.ResetProjectionMatrix();

			displayTarget.renderer.material.mainTexture = camera.targetTexture;
		}
	}

	private Vector3 CalculateCameraPos() {
		Vector3 target;

		if(player && player.vehicle != null) {
			target = player.vehicle.gameObject.transform.position;
		} else {
			target = Track.manager.bounds.center;
		}

		target.y += 1000;

		return target;
	}

	private Quaternion CalculateCameraRot() {
		if(player && player.vehicle != null) {
			Quaternion q = Quaternion.LookRotation(player.vehicle.gameObject.transform.forward, Vector3.up);
			return Quaternion.Euler(90f, 0f, -q.eulerAngles.y);
		} else {
			return transform.rotation;
		}
	}
	
	private float CalculateOrthographicSize() {

		if(player) {
			return playerFollowOrthographicSize;
		}

		Bounds b = Track.manager.bounds;
		float pad = 20;

		return Mathf.Max(b.extents.x, b.extents.z) + pad;
	}

	public void HardReset() {
		transform.position = CalculateCameraPos();
		transform.rotation = CalculateCameraRot();
		camera.orthographicSize = CalculateOrthographicSize();
	}


}
