/*
 * Keeps this object on one of the nine TextAnchor points of a normalized viewport rectangle,
 * converted to GUI space by GUICamera.ViewportPointToGUI. It repositions on Reset, on enable and
 * every late update, in the editor too, so a viewport changed by another script takes effect the
 * same frame.
 */
using UnityEngine;

[ExecuteInEditMode]
public class GUIAnchor : MonoBehaviour {
	public TextAnchor anchor=TextAnchor.MiddleCenter;
	
	public Rect viewport=new Rect(0,0,1,1);
	
	private void Reset() {
		UpdatePosition();
	}
	
	private void OnEnable() {
		UpdatePosition();
	}
	
	private void LateUpdate() {
		UpdatePosition();
	}
	
	public void UpdatePosition() {
		transform.localPosition=GUICamera.ViewportPointToGUI(GetAnchorPos());
	}
	
	private Vector3 GetAnchorPos() {
		// The y factor grows downward: Lower anchors use 1 and Upper anchors use 0. Any value
		// outside the nine TextAnchor members throws.
		if(anchor==TextAnchor.LowerLeft) {
			return GetAnchorPos(0,1);
		}
		else if(anchor==TextAnchor.LowerCenter) {
			return GetAnchorPos(0.5f,1);
		}
		else if(anchor==TextAnchor.LowerRight) {
			return GetAnchorPos(1,1);
		}
		else if(anchor==TextAnchor.MiddleLeft) {
			return GetAnchorPos(0,0.5f);
		}
		else if(anchor==TextAnchor.MiddleCenter) {
			return GetAnchorPos(0.5f,0.5f);
		}
		else if(anchor==TextAnchor.MiddleRight) {
			return GetAnchorPos(1,0.5f);
		}
		else if(anchor==TextAnchor.UpperLeft) {
			return GetAnchorPos(0,0);
		}
		else if(anchor==TextAnchor.UpperCenter) {
			return GetAnchorPos(0.5f,0);
		}
		else if(anchor==TextAnchor.UpperRight) {
			return GetAnchorPos(1,0);
		}
		else {
			throw new UnityException();
		}
	}
	
	private Vector3 GetAnchorPos(float x, float y) {
		// For viewport (0.5,0,0.5,1) and MiddleCenter (0.5,0.5), this gives (0.5+0.25, 0+0.5) =
		// (0.75,0.5).
		return new Vector3(viewport.xMin+x*(viewport.width),viewport.yMin+y*(viewport.height));
	}
}
