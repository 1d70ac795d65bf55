  using UnityEngine;

/// <summary>
/// This script handles all camera functions, like noiseshake, camera animations, camera changes.
/// </summary>
public class GameCamera : uLink.MonoBehaviour {
  
  AmplifyMotionEffect motionBlur;
  SSAOEffect ssao;
  int minSSAOQualityLevel;
  int minMotionblurQualityLevel;
  
  
  #region Public properties
  
  /// <summary>
  /// Falls back to the CameraSettings on this GameObject when left unassigned.
  /// </summary>
  [SerializeField] CameraSettings _defaultSettings = null;
  CameraSettings _settings;

  public CameraSettings defaultSettings { 
    
    get {
        
      // GameCamera and CameraManager play nicely together
      if (!_defaultSettings) {
        _defaultSettings = GetComponent<CameraSettings>();
      }

      return _defaultSettings;
    }

  }
  
  public CameraSettings settings {
    get {
      // Clearing the settings, or losing the assigned object, reverts to the defaults.
      if ( !_settings ) return defaultSettings;
      return _settings;
    }
    set {
      if (value == _settings) return;
      _settings = value;
    }
  }

  /// The GUITexture containing the color for the flash
  public GameObject flashPrefab;

  public GameObject compassPrefab;

  /// The audio listener that will hear sounds for this player
  public AudioListener audioListener { get; private set; }

  public LayerMask safeModeLayers;

  public GUITexture flashTex;
  
  public Camera _camera { get; set; }
  
  /// The camera that is concerned: it will get the perspective
  /// from it and it will render onto the texture it will create.
  public Camera camera {
    get {

      if (!_camera) {
        // Cached on first access; Awake already depends on this child camera existing.
        _camera = GetComponentInChildren<Camera>();
      }

      return _camera;
    }
    
  }

  /// Transform the skybox lookat with this object
  public Transform skyboxCenter;
  
  /// Camera velocity
  Vector3 cameraSpringForce;

  /// Spring simulation velocity
  Vector3 localCameraVelocity;

  /// Current shake force
  Vector3 shakeForce;

  /// Reachtime for delayed camera following
  float smoothReachTime = 1.04f;
  
  /// Camera velocity for SmoothDamp
  Vector3 cameraVelocity = Vector3.zero;

  float defaultFov;

  /// Compass HUD element for this camera
  public Compass compass;

  /// The player that this camera is for
  public Player player;
  #endregion

  /// Multipliers
  #region Settings

  /// sheer multipier
  public float shear = 0.3f;

  /// The amount of force being put to the spring fo the camera
  float springForceMultiplier = 800;

  /// The amount of force put when shaking
  float shakeForceMultiplier = 800;

  /// How quickly the spring stops simulating
  float springDamping = 12;
  float mainSpeed = 100.0f; //regular speed
  float shiftAdd = 250.0f; //multiplied by how long shift is held.  Basically running
  float maxShift = 1000.0f; //Maximum speed when holdin gshift
  float camSens = 0.25f; //How sensitive it with mouse
  #endregion

  #region Editor (debug) mode

  Vector3 lastMouse = new Vector3(255, 255, 255); //kind of in the middle of the screen, rather than at the top (play)
  float totalRun= 1.0f;

  #endregion

  #region Unity callbacks

  void OnEnable(){

  }

  void Awake() {
    
    audioListener = GetComponentInChildren<AudioListener>();
    ssao          = GetComponentInChildren<SSAOEffect>(); 
    motionBlur    = GetComponentInChildren<AmplifyMotionEffect>();
    defaultFov    = camera.fieldOfView;

    float[] layers = new float[32];
    // Decoration objects are culled beyond 2000 units; the other layers keep 0, which means the
    // far plane.
    layers[LayerMask.NameToLayer("Decoration")] = 2000;
    camera.layerCullDistances = layers;
    
    // SSAO is used only in the top two quality levels, and motion blur in the top three.
    minSSAOQualityLevel       = QualitySettings.names.Length-2;
    minMotionblurQualityLevel = QualitySettings.names.Length-3;
    
  }

  void Start () {
    
    // Set name
    if (player)
      name = "Player "+ player.localId +" Camera";
    
    // Assign gameobject layer
    if (player) {
      // Each local player gets its own layer so that the objects belonging to one player are
      // rendered only by that player's camera.
      gameObject.layer = LayerMask.NameToLayer("LocalPlayer"+player.localId);
    } else {
      gameObject.layer = LayerMask.NameToLayer("OnlyMainCamera");
    }
    
    // Create GUI elements from prefabs
    GameObject compassPrefabGameObject = Instantiate(compassPrefab) as GameObject;
    compassPrefabGameObject.transform.parent = transform.parent;
    compass = compassPrefabGameObject.GetComponent<Compass>();
    compass.hudPosition = new Vector3(4.5f, -1.2f, 5);
    compass.targetCam = this;
    
    GameObject flashPrefabGameObject = Instantiate(flashPrefab) as GameObject;
    flashTex = flashPrefabGameObject.GetComponent<GUITexture>();
    flashTex.transform.parent = transform.parent;
    flashTex.name = name +" Flash";
    
    // Set layer for all gameobjects created
    camera.gameObject.layer = gameObject.layer;
    // The & 31 keeps the shift within the 32 layer bits.
    camera.cullingMask |= 1 << (gameObject.layer & 31);
    flashTex.gameObject.layer = gameObject.layer;
    foreach (Renderer child in GetComponentsInChildren<Renderer>())
      child.gameObject.layer = gameObject.layer;
    
    // The camera snaps to its target at start instead of gliding in from the prefab position.
    HardReset();

  }

  void OnDestroy () {

    if (flashTex) Destroy(flashTex.gameObject);
    if (compass) Destroy(compass.gameObject);
    
  }

  /// <summary>
  /// Set camera position/shake.
  /// Called after all Update calls have finished, will override camera movement.
  /// </summary>
  void LateUpdate () {
    
    // In environment edit mode the camera flies freely, and the follow, effect and shake logic is
    // skipped.
    if (GUIState_TrackEditor.editMode == TrackEditMode.Environment) {
      
      TrackEditorUpdate();

    } else {

      //  Check for missing settings, should not happen
      if (player && player.vehicle && player.vehicle.vehicleCamera &&
        (settings != player.vehicle.vehicleCamera.activeSettings)) {
      
        Debug.Log( Console.Format(ConsoleMessageType.Camera, "New camera settings: {0}", player) );

        // Runs when the vehicle's active settings change, such as on a zone switch. The camera
        // snaps instead of sliding across the track.
        player.vehicle.vehicleCamera.HardReset();
        settings = player.vehicle.vehicleCamera.activeSettings;
        HardReset();
      }

      // assign to zero will lerp, damnnn
      if (smoothReachTime < settings.reachTime)
        smoothReachTime = settings.reachTime;
      
      // lerp towards settings reach time
      smoothReachTime = Mathf.Lerp(smoothReachTime, settings.reachTime, Time.deltaTime*3);
 
      // Enable/disable effects
      ssao.enabled = QualitySettings.GetQualityLevel() >= minSSAOQualityLevel;
      
      motionBlur.enabled = QualitySettings.GetQualityLevel() >= minMotionblurQualityLevel;
      
      // Fade out flash
      Color flashColor = flashTex.color;
      flashColor.a = Mathf.Lerp(flashColor.a, 0f, Time.deltaTime*5f);
      flashTex.color = flashColor;
      
      // Follow distance
      if (settings.lookAtMode) {
        transform.position = Vector3.SmoothDamp(transform.position, CalculateCameraPos(), ref cameraVelocity, smoothReachTime);
      } else {
        transform.position = Vector3.Lerp(transform.position, settings.cameraPosition.position, Time.deltaTime*0.75f);
      }
      
      // Follow height
      if (settings.lookAtMode) {
        // A reach time of 0 would make the Slerp divide by zero, so the rotation snaps instead.
        if (smoothReachTime == 0f){
          transform.rotation = CalculateCameraRot();
        } else {
          transform.rotation = Quaternion.Slerp(transform.rotation, CalculateCameraRot(), Time.deltaTime / smoothReachTime);
        }
      } else {
        transform.rotation = Quaternion.Slerp(transform.rotation, settings.cameraPosition.rotation, Time.deltaTime*0.75f);
      }

      // FOV lerping
      
      float targetFov = (settings.fieldOfView == 0f) ? defaultFov : settings.fieldOfView;
      
      camera.fieldOfView = Mathf.Lerp(
        camera.fieldOfView, 
        targetFov, 
        Time.deltaTime * 5f
      );
      // The projection is rebuilt every frame so the shear applies to the new FOV and does not
      // stack up.
      camera.ResetProjectionMatrix();

      // Sheer lerping
      
      shear = Mathf.Lerp(shear, settings.shear, Time.deltaTime*5.0f);
      
      Matrix4x4 sheer = camera.projectionMatrix;
      sheer[1, 2] = shear;
      
      camera.projectionMatrix = sheer;
      
      // Set skybox center
      skyboxCenter.transform.rotation = Quaternion.identity;
      // The skybox center follows the camera only horizontally, so the sky stays level.
      skyboxCenter.transform.position = new Vector3(transform.position.x, 0, transform.position.z);
      
      // Shake force
      if (settings.useSpring) {
        
        float fixedDeltaTime = (1.0f/60.0f);
        // The step is capped at 1/60 s so the spring stays stable during long frames.
        float num = Mathf.Min(Time.deltaTime, fixedDeltaTime); // Unity re-using values from previous frame sometimes

        // Determine shakeforce
        Vector3 force = cameraSpringForce * springForceMultiplier + shakeForce * shakeForceMultiplier;
        // A shake is a one-frame impulse; the stored force is cleared once it is used.
        shakeForce = Vector3.zero;

        Vector3 forward = camera.transform.forward;

        if (cameraVelocity.magnitude > 0.001f) {
          forward = cameraVelocity.normalized;
        }

        Vector3 up = camera.transform.up;

        Matrix4x4 shakeMatrix = Matrix4x4.TRS(transform.position, Quaternion.LookRotation(forward, up), Vector3.one);

        Vector3 transformed = shakeMatrix.inverse.MultiplyVector(force);

        // Force along the travel direction is scaled to 20%, so the shake is mostly sideways and
        // vertical.
        transformed.z *= 0.2f; // Force z component out of force

        force = shakeMatrix.MultiplyVector(transformed);

        // and simulate spring (game capsule relative force)
        Vector3 temp = transform.InverseTransformDirection(force);
        temp.z = 0;
        
        localCameraVelocity += temp * num;
        // Exponential damping; at 60 fps, exp(-12/60) ≈ 0.82 of the velocity remains each frame.
        localCameraVelocity *= Mathf.Exp(-num * springDamping);
        camera.transform.localPosition += localCameraVelocity * Time.deltaTime;
        
      } else {

        Vector3 previous = camera.transform.localPosition;

        // Without the spring, the child offset decays back to the center, at about 5% per frame at
        // 60 fps.
        camera.transform.localPosition *= Mathf.Exp(-Time.deltaTime * 3);

        // A frame of no time (time scale 0) keeps the last velocity instead of dividing by zero.
        if (Time.deltaTime > 0f)
          localCameraVelocity = (camera.transform.localPosition - previous) / Time.deltaTime;

      }

      // keep track of how much the player has moved (for damping the velocity again)
      cameraSpringForce = transform.position - camera.transform.position;

    }
    
  }
  
  #endregion
  
  /// <summary>
  /// Overlay positioning on screen
  /// </summary>
  public void SetRect() {
    
    if (!player) return;
    
    // The layout comes from the player's index in localPlayers, not from its index in
    // playerCameras.
    int playerIndex = Game.playerManager.localPlayers.IndexOf(player);
    
    // 1 viewport: all
    if (Display.cameraManager.playerCameras.Count == 1
      && playerIndex == 0) {
      camera.rect = new Rect(0,0,1,1);
    }
    
    // 2 viewports: vertical stacking
    if (Display.cameraManager.playerCameras.Count == 2) {
      if (playerIndex == 0) {
        camera.rect = new Rect(0,0.5f,1,0.5f);
        
        ShowLayer(20);
      }
      if (playerIndex == 1) {
        camera.rect = new Rect(0,0,1,0.5f);
        
        ShowLayer(21);
      }

    }
    
    // 3 viewports
    if (Display.cameraManager.playerCameras.Count == 3) {
      if (playerIndex == 0) {
        camera.rect = new Rect(0,0.5f,0.5f,0.5f);
      }
      if (playerIndex == 1) {
        // In the three-player layout, player 1 takes the whole bottom half.
        camera.rect = new Rect(0,0,1,0.5f);
      }
      if (playerIndex == 2) {
        camera.rect = new Rect(0.5f,0.5f,0.5f,0.5f);
      }
    }
    
    // 4 viewports
    if (Display.cameraManager.playerCameras.Count == 4) {
      if (playerIndex == 0) {
        camera.rect = new Rect(0,0.5f,0.5f,0.5f);
      }
      if (playerIndex == 1) {
        camera.rect = new Rect(0,0,0.5f,0.5f);
      }
      if (playerIndex == 2) {
        camera.rect = new Rect(0.5f,0.5f,0.5f,0.5f);
      }
      if (playerIndex == 3) {
        camera.rect = new Rect(0.5f,0f,0.5f,0.5f);
      }
    }
    
    camera.ResetAspect();
    camera.ResetProjectionMatrix();

    // SetRect applies the current shear again after resetting the projection.
    Matrix4x4 proj = camera.projectionMatrix;
    proj[1, 2] = shear;
    camera.projectionMatrix = proj;

  }

  /// <summary>
  /// Inflict camera damage. (WIP)
  /// </summary>
  public void Shake(Vector3 force) {
    
    // Adds up until the next LateUpdate uses the total and clears it.
    shakeForce += force;
    
  }
  
  public void NoiseHit (float intensity) {
    
  }
  
  /// <summary>
  /// Set white flash on camera texture
  /// </summary>
  public void Flash() {
    flashTex.color = Color.white;
  }
  
  /// <summary>
  /// Get position for follow cameras
  /// </summary>
  Vector3 CalculateCameraPos(){

    if (settings.cameraPosition) {
    
      if (settings.safeMode){
        
        // The ray is cast from the target toward the camera spot; any wall hit in between pulls
        // the camera in front of it.
        Vector3 unsafePosToLook = (settings.cameraPosition.position - settings.cameraLookAt.position);
        Ray safeModeRay = new Ray(settings.cameraLookAt.position, unsafePosToLook);
        RaycastHit hit;
        if (Physics.Raycast(safeModeRay, out hit, unsafePosToLook.magnitude, safeModeLayers)){
          // Don't raycast distance
          if (unsafePosToLook.magnitude > 5f && !hit.collider.isTrigger)
            return hit.point - (0.3f * unsafePosToLook);
        }
        
        return settings.cameraPosition.position;
        
      }
      
      return settings.cameraPosition.position;
      
    }
    
    return transform.position;

  }
  
  /// <summary>
  /// Get rotation for follow cameras
  /// </summary>
  Quaternion CalculateCameraRot () {

    if (settings.cameraLookAt){

      Vector3 toVehicle = settings.cameraLookAt.position - transform.position;
      
      // Below a 0.1 unit distance LookRotation has no usable direction, so the current rotation is
      // kept.
      if (toVehicle.sqrMagnitude > 0.01f) {
        return Quaternion.LookRotation(toVehicle, settings.cameraPosition.up);
      } else {
        return transform.rotation;
      }

    }
    
    return transform.rotation;
    
  }
  
  #region Action functions

  public void HardReset (){
    HardReset(Vector3.zero);
    }
  
  /// <summary>
  /// Set camera option
  /// </summary>
  public void HardReset (Vector3 offset){
    
    transform.position = CalculateCameraPos() + offset;
    transform.rotation = CalculateCameraRot();
    // Clears the spring offset of the child camera.
    camera.transform.localPosition = Vector3.zero;

    shakeForce = Vector3.zero;

    cameraVelocity = Vector3.zero;
    
    shear = settings.shear;

  }

  public void ShowLayer(int nr){
    
    camera.cullingMask |= 1 << (nr & 31);
    
  }
  
  public void HideLayer(int nr){
    
    camera.cullingMask &= ~(1 << (nr & 31));
    
  }

  #endregion
  
  #region Different look modes
  
  #region Track editor

  void TrackEditorUpdate(){
    //Mouse  movement
    lastMouse = Input.mousePosition - lastMouse ;
    // Mouse Y changes pitch and mouse X changes yaw; roll is always 0.
    lastMouse = new Vector3(-lastMouse.y * camSens, lastMouse.x * camSens, 0 );
    lastMouse = new Vector3(transform.eulerAngles.x + lastMouse.x , transform.eulerAngles.y + lastMouse.y, 0);
    transform.eulerAngles = lastMouse;
    lastMouse =  Input.mousePosition;
    //Keyboard commands
    Vector3 p = MovementInput();
        
    if (Input.GetKey (KeyCode.LeftShift)){
      totalRun += Time.deltaTime;
      p  = p * totalRun * shiftAdd;
      p.x = Mathf.Clamp(p.x, -maxShift, maxShift);
      p.y = Mathf.Clamp(p.y, -maxShift, maxShift);
      p.z = Mathf.Clamp(p.z, -maxShift, maxShift);
    }
    else{
      // Releasing shift halves the run timer each frame, down to a minimum of 1.
      totalRun = Mathf.Clamp(totalRun * 0.5f, 1f, 1000f);
      p = p * mainSpeed;
    }
    
    p = p * Time.deltaTime;
    transform.Translate(p);
    
  }

  // Returns directional input
  Vector3 MovementInput() {
    
    Vector3 p_Velocity = Vector3.zero;
    if (Input.GetKey (KeyCode.W)){
      p_Velocity += Vector3.forward;
    }
    if (Input.GetKey (KeyCode.S)){
      p_Velocity += Vector3.back;
    }
    if (Input.GetKey (KeyCode.A)){
      p_Velocity += Vector3.left;
    }
    if (Input.GetKey (KeyCode.D)){
      p_Velocity += Vector3.right;
    }
    return p_Velocity;
  }
  
  #endregion
  
  #endregion
  
}
