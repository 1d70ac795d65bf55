  /*
   * Keeps a static list of live instances: each one adds itself on Awake and removes itself when
   * destroyed.
   */
  using UnityEngine;
using System.Collections.Generic;

public class LineRenderCamera : MonoBehaviour {

  public static List<LineRenderCamera> allCameras = new List<LineRenderCamera>();
  
	void Awake() {
    allCameras.Add(this);
  }
  
  void OnDestroy () {
    allCameras.Remove(this);
  }
}
