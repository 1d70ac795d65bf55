/*
 * Fades the text mesh's alpha between half and all of its starting alpha on a sine wave; with
 * pulseSpeed 2, one cycle lasts 0.5 seconds.
 */
using UnityEngine;

public class Pulsate : MonoBehaviour {
	private Color startColor;

	private tk2dTextMesh textMesh;

	private float pulseSpeed=2f;

	private void Awake() {
		textMesh=GetComponent<tk2dTextMesh>();
		startColor=textMesh.color;
	}

	private void Update() {
		Color newColor=textMesh.color;
		newColor.a=Mathf.Lerp(startColor.a*0.5f,startColor.a,Mathf.InverseLerp(-1,1,Mathf.Sin(Time.time*Mathf.PI*2*pulseSpeed)));
		textMesh.color=newColor;
	}
}
