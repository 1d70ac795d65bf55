/*
 * Every late update, including in the editor, scales this quad to twice GUICamera.screenRatio wide
 * and two units high.
 */
using UnityEngine;

[ExecuteInEditMode]
public class FullscreenQuad : MonoBehaviour {
	private void Start() {
	}
	
	private void LateUpdate() {
		transform.localScale=new Vector3(GUICamera.screenRatio,1,1)*2;
	}
}
