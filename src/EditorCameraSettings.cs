  /*
   * Each frame, this object is moved and turned to the end point of the element selected in
   * SceneEditor, or else to the track's last element.
   */
  using UnityEngine;

public class EditorCameraSettings : MonoBehaviour {

  public CameraSettings cameraSettings { get; private set; }

  // Use this for initialization
  void Awake () {
    // This is read once in Awake, so a CameraSettings added to the object later is not picked up.
    cameraSettings = GetComponent<CameraSettings>();
  }
  
  // Update is called once per frame
  void Update () {
    
    if (SceneEditor.selectedElement) {
      transform.position = SceneEditor.selectedElement.endPoint.transform.position;
      transform.rotation = SceneEditor.selectedElement.endPoint.transform.rotation;
    } else if (Track.manager.lastElement) {
      transform.position = Track.manager.lastElement.endPoint.transform.position;
      transform.rotation = Track.manager.lastElement.endPoint.transform.rotation;
    }

    
    
  }

}
