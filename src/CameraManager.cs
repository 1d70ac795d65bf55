  using UnityEngine;
using System.Collections.Generic;
using uLink;

/// <summary>
/// Master class for all cameras, spawn all GameCamera prefabs for each player.
/// </summary>
public class CameraManager : uLink.MonoBehaviour {

  /// <summary>
  /// One entry per local player camera; index 0 owns the audio listener and the order sets the
  /// split-screen layout.
  /// </summary>
  public List<GameCamera> playerCameras = new List<GameCamera>();
  
  /// The GameCamera prefab, like cam_hud_male.prefab
  public GameObject cameraPrefab;

  /// <summary>
  /// Main camera settings for ingame, like vehicle zone cam and track overview cam
  /// </summary>
  public CameraSettings cameraSettingsIngame;

  /// <summary>
  /// Main camera settings for lobby scenes or hire
  /// </summary>
  public CameraSettings cameraSettingsMenu;

  /// <summary>
  /// Main camera settings for track overview camera (GUIState_Overview)
  /// </summary>
  public CameraSettings cameraSettingsOverview;

  /// <summary>
  /// Texture for lines between visible camera screens.
  /// </summary>
  public Texture2D lineTex;

  /// <summary>
  /// Main camera, also covers zone cameras and editor camera.
  /// </summary>
  public GameCamera mainCamera;

  /// <summary>
  /// While true, every player camera is deactivated and the main camera is shown instead.
  /// </summary>
  bool showMainCamera = true;
  
  /// <summary>
  /// Which separator lines OnGUI draws; set only by RefreshCameras from the camera count.
  /// </summary>
  bool horizontalLeftLine;
  bool horizontalRightLine;
  bool verticalTopLine;
  bool verticalBottomLine;
  
  void Start () {

    // Cameras for all local players
    foreach( Player player in Game.playerManager.localPlayers ){
      // Cameras are created for players that already exist before subscribing, so none are missed
      // or added twice.
      OnPlayerAdd( player );
    }
    
    // Subscribe to other player changes
    Game.playerManager.OnPlayerAdd += OnPlayerAdd;
    Game.playerManager.OnPlayerRemove += OnPlayerRemove;
    Game.playerManager.OnAvatarSpawn += OnAvatarSpawn;
    Game.playerManager.OnAvatarDestroy += OnAvatarDestroy;
    
    // One depth below its prefab value, so player viewports render over the main camera when both
    // are active.
    if (mainCamera) {
      mainCamera.camera.depth--;
      mainCamera.settings = cameraSettingsMenu;
    }
    
    // Also runs with zero players, which leaves the main camera active.
    RefreshCameras();
    
  }

  void OnDestroy () {

    // The player manager may already be destroyed during scene teardown; there is then nothing to
    // unsubscribe.
    if (!Game.playerManager) return;

    Game.playerManager.OnPlayerAdd -= OnPlayerAdd;
    Game.playerManager.OnPlayerRemove -= OnPlayerRemove;
    Game.playerManager.OnAvatarSpawn -= OnAvatarSpawn;
    Game.playerManager.OnAvatarDestroy -= OnAvatarDestroy;
    
  }

  /// <summary>
  /// Capture a screenshot when the screenshot button is pressed
  /// </summary>
  void LateUpdate () { //( Only do this one time, not per player )
    // Handled here rather than in GameCamera so one press captures one screenshot however many
    // players there are.
    if(InputManager.GetButtonDown(ButtonType.Screenshot)) {
      FindObjectOfType<Screenshot>().Capture();
    }
  }

  void OnGUI() {
    
    if(horizontalLeftLine) {
      // Each line is one pixel thick and covers half the screen. For example, on a 1920x1080
      // screen it runs from (0,540) to (960,540).
      GUI.DrawTexture(new Rect(0,Screen.height/2,Screen.width/2,1), lineTex);
    }
    
    if(horizontalRightLine) {
      GUI.DrawTexture(new Rect(Screen.width/2,Screen.height/2,Screen.width/2,1), lineTex);
    }
    
    if(verticalTopLine) {
      GUI.DrawTexture(new Rect(Screen.width/2,0,1,Screen.height/2), lineTex);
    }
    
    if(verticalBottomLine) {
      GUI.DrawTexture(new Rect(Screen.width/2,Screen.height/2,1,Screen.height/2), lineTex);
    }
  }

  void OnAvatarSpawn ( Player player ) {}

  void OnAvatarDestroy( Player player ) {}

  /// <summary>
  /// Spawn GameCamera
  /// Only for local players.
  /// </summary>
  void OnPlayerAdd ( Player player ) {

    //(  Spawn GameCamera for local created players and clients )
    if ((player.GetComponent<uLink.NetworkView>().isMine || uLink.Network.peerType == uLink.NetworkPeerType.Disconnected)) { 

      // Spawn GameCamera
      GameObject newCameraObject = Instantiate(cameraPrefab) as GameObject;
      // Parented so that GameCamera.Start can put its compass and flash under the same parent.
      newCameraObject.transform.parent = transform; //( Set CameraManager as parent )
      GameCamera playerCamera = newCameraObject.GetComponent<GameCamera>();

      // Found GameCamera
      playerCamera.player = player; //( Assign player to camera output )

      player.playerCamera = playerCamera; //( Wire GameCamera to player )

      playerCameras.Add(playerCamera); //( Add to list of cameras )
      
    }

    RefreshCameras();

  }

  /// <summary>
  /// Remove GameCamera of player that left
  /// </summary>
  void OnPlayerRemove ( Player player ){

    // Checking the list first stops a second remove or a remote player's camera from being
    // destroyed.
    if (player.playerCamera && playerCameras.Contains(player.playerCamera)) {

      playerCameras.Remove(player.playerCamera);

      // Destroy GameCamera
      Destroy(player.playerCamera.gameObject);
      
    }
    
    RefreshCameras();

  }

  /// <summary>
  /// Disable or enable main camera, and hide local player viewport cameras.
  /// Usually used after a camera reset, like Zone.Awake()
  /// </summary>
  public void ShowMainCamera(bool show) {
    
    showMainCamera = show;
    
    RefreshCameras();
    
  }

  /// <summary>
  /// Refresh the state of the cameras: show/hide/depth/rect/split lines
  /// </summary>
  void RefreshCameras() {

    if (!Game.playerManager) return;

    // No player cameras or main camera shown? -> Main camera enabled
    // Otherwise -> Main camera disabled
    if (mainCamera) {
      
      // The main camera is forced on when there are no player cameras, so something always renders
      // and hears audio.
      if (playerCameras.Count == 0 || showMainCamera) {
        mainCamera.gameObject.SetActive(true);
        mainCamera.audioListener.enabled = true;
      }
      else {
        mainCamera.gameObject.SetActive(false);
        mainCamera.audioListener.enabled = false;
      }
    }
    
    // First player is audio listener
    foreach (GameCamera playerCamera in playerCameras){
      // Destroyed cameras still in the list compare false, so they are skipped.
      if (!playerCamera) continue;
      // Only one listener is enabled among the players, because Unity warns when several
      // AudioListeners are active.
      if (playerCamera == playerCameras[0]){
        playerCamera.audioListener.enabled = true;
      } else {
        playerCamera.audioListener.enabled = false;
      }
    }

    // Set rects, activate player cameras when enabled
    foreach (GameCamera playerCamera in playerCameras){
      if (showMainCamera) {
        playerCamera.gameObject.SetActive(false);
      }
      else {
        playerCamera.gameObject.SetActive(true);
        // SetRect reads the current camera count, so it must run after the list changes.
        playerCamera.SetRect();
      }
    }

    //( Reset all minimaps on main camera )
    if (!showMainCamera) {
      // Minimaps are reset when switching to player views so they do not keep a stale state from
      // the main camera.
      foreach (MinimapCamera all in MinimapCamera.GetAll())
        all.HardReset();
    }

    // Split lines: Direction/screen size combos
    if ( playerCameras.Count > 1 && !showMainCamera) {

      // With two players the screens are stacked, so only the full-width horizontal line is drawn,
      // in two halves.
      if      ( playerCameras.Count == 2 ) {
        horizontalLeftLine = true;
        horizontalRightLine = true;
        verticalTopLine = false;
        verticalBottomLine = false;
      }
      else if ( playerCameras.Count == 3 ) {
        // With three players the top half is split and player 1 spans the bottom, so the bottom
        // vertical line is omitted.
        horizontalLeftLine = true;
        horizontalRightLine = true;
        verticalTopLine = true;
        verticalBottomLine = false;
      }
      else if ( playerCameras.Count == 4 ) {
        horizontalLeftLine = true;
        horizontalRightLine = true;
        verticalTopLine = true;
        verticalBottomLine = true;
      }
            
    } else {
      horizontalLeftLine = false;
      horizontalRightLine = false;
      verticalTopLine = false;
      verticalBottomLine = false;
    }
    
    
    
  }

  public void ResetMainCamera() {
    
    // mainCamera must be assigned here; this method has no null check.
    mainCamera.HardReset();
    mainCamera.Flash();
  }

}
