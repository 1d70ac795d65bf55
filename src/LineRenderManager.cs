  /*
   * Each frame, every registered active VectorLine is drawn once for each active LineRenderCamera.
   * Cameras are walked from last to first. For index 0, the line's own object is put on that
   * camera's layer. For every other camera, the line's freshly built mesh is copied into a
   * per-line placeholder mesh and submitted to that camera alone. Because index 0 comes last, the
   * line's own mesh ends up holding the geometry built for it. AddLine and RemoveLine keep the
   * line list and the placeholder dictionary in step.
   */
  using UnityEngine;
using System.Collections.Generic;
using Vectrosity;

public class LineRenderManager : MonoBehaviour {

  public static List<VectorLine> lines = new List<VectorLine>();

  public static Dictionary<VectorLine, List<Mesh>> additionalCameraMeshes = new Dictionary<VectorLine, List<Mesh>>();
  
  void LateUpdate () {
    
    //  Set perspective to all cameras & draw mesh
    List<LineRenderCamera> activeCameras = new List<LineRenderCamera>();
    // Inactive cameras are dropped first, so the index j counts only cameras that will render.
    for (int i = 0; i < LineRenderCamera.allCameras.Count; i++) {
      
//       Simple culling if we don't need it rendered
      if (!LineRenderCamera.allCameras[i].gameObject.activeInHierarchy)
        continue;
      
      activeCameras.Add(LineRenderCamera.allCameras[i]);
      
    }
    
    //  Set perspective and draw mesh
    for (int j = activeCameras.Count-1; j >= 0 ; j--) {

        Camera cameraAtIndex = activeCameras[j].camera;

        VectorLine.SetCamera3D(cameraAtIndex);
        
        // Draw each line at that camera
        for (int i = 0; i < LineRenderManager.lines.Count; i++) {

          VectorLine line = LineRenderManager.lines[i];

          // Skip inactive lines 
          if (line.active == false) continue;
          
          // Create mesh for applying image effects
          line.Draw3D();

          // Main camera -> set layer
          if (j == 0) { 
            line.vectorObject.layer = cameraAtIndex.gameObject.layer;
          } 
          
          // Additional camera
          else {

            // Create placeholder meshes for rendering
            while (LineRenderManager.additionalCameraMeshes[line].Count < j ) {
              Mesh additionalMesh = new Mesh();
              additionalMesh.name = line.mesh.name +" -- line camera id="+ j;
              LineRenderManager.additionalCameraMeshes[line].Add( additionalMesh );
            }

            Mesh mesh = LineRenderManager.additionalCameraMeshes[line][j-1];

            // Clearing first keeps the old triangle indices from referring to vertices that the
            // new array no longer has.
            mesh.Clear();
            mesh.vertices = line.mesh.vertices;
            mesh.colors32 = line.mesh.colors32;
            mesh.uv = line.mesh.uv;
            mesh.triangles = line.mesh.triangles;
            mesh.bounds = line.mesh.bounds;

            // The copy is drawn with the identity matrix on layer 0, for this frame and only for
            // cameraAtIndex.
            Graphics.DrawMesh( mesh, Matrix4x4.identity, line.material, 0, cameraAtIndex );
          }


        }

    }
    
  }
  
  public static void AddLine(VectorLine line) {
    
    if ( LineRenderManager.lines.Contains(line) ) {
      Debug.LogError("Can't add line, already added");
    }
    
    LineRenderManager.lines.Add( line );
    LineRenderManager.additionalCameraMeshes.Add( line, new List<Mesh>() );
    
  }
  
  public static void RemoveLine(VectorLine line) {
    
    if (!LineRenderManager.lines.Contains(line)) {
      Debug.LogError("Can't remove line, not added");
    }
    
    LineRenderManager.lines.Remove( line );

    // Placeholder meshes were created with new Mesh(), so they are destroyed here before their
    // dictionary entry is dropped.
    for (int i=0; i < LineRenderManager.additionalCameraMeshes[line].Count; i++)
      Destroy(LineRenderManager.additionalCameraMeshes[line][i]);
    
    LineRenderManager.additionalCameraMeshes.Remove( line );

  }
  
  /// <summary> Get two colors, build an array with shifted colors </summary>
  public Color[] GetGradient (int length, Color startColor, Color endColor) {
    
    Color[] colors = new Color[length];
    
    for (int i = 0; i < colors.Length; i++) {
      
      float lerpValue = 0;
      
      // Index 0 stays at 0, which also avoids dividing by zero when length is 1. For example,
      // length 5 gives lerp values 0, 0.25, 0.5, 0.75 and 1.
      if (i > 0) {
          lerpValue = i / (float)(colors.Length-1);
      }
        
      colors[i] = Color.Lerp(startColor, endColor, lerpValue);
      
    }
    
    return colors;
    
  }
  
}
