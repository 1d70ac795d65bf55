  using UnityEngine;

/// <summary>
/// Rotates the object depending on the distance from main camera
/// </summary>
public class CameraRotation : uLink.MonoBehaviour {

  /// <summary>
  /// Degrees per second before distance damping is applied.
  /// </summary>
  public float rotationSpeed = 30f;

  void Start () {
    
  }

  void Update () {
    if (Display.cameraManager && Display.cameraManager.mainCamera) {
          
      float distanceToCamera = Vector3.Distance(this.transform.position, Display.cameraManager.mainCamera.transform.position);
        // Spin slows with the square root of distance. For example, at 16 units it is
        // 30/(1+4)*0.05 = 0.3 units per frame. It is not scaled by deltaTime, so it depends on
        // frame rate.
        transform.Rotate(Vector3.up * rotationSpeed / (1f + Mathf.Sqrt(distanceToCamera) ) * 0.05f);    
    }    
  }
}
