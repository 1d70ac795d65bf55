/*
 * Exposes scene-wide display components through static fields so other code can reach them without
 * lookups. Awake fills each by searching the whole scene for its type, and OnDestroy clears them
 * all so no references outlive this object; a type that is absent stays null.
 */
using UnityEngine;

public class Display : uLink.MonoBehaviour {
	
	public static Display instance;

	public static GUIManager gui;
	public static InputManager input;
	public static CameraManager cameraManager;
	public static LineRenderManager lineManager;
	public static AudioManager sound;
	public static Minimap minimap;
	public static BoidController boidController;
	public static PlayerHUD hud;
	
	void Awake() {
		instance = this;
		cameraManager = FindObjectOfType<CameraManager>();
		lineManager = FindObjectOfType<LineRenderManager>();
		sound = FindObjectOfType<AudioManager>();
		input = FindObjectOfType<InputManager>();
		minimap = FindObjectOfType<Minimap>();
		boidController = FindObjectOfType<BoidController>();
		hud = FindObjectOfType<PlayerHUD>();
		gui = FindObjectOfType<GUIManager>();
	}
	
	void OnDestroy() {
		instance = null;
		cameraManager = null;
		lineManager = null;
		sound = null;
		input = null;
		minimap = null;
		boidController = null;
		hud = null;
		gui = null;
	}
}
