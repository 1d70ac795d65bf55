using UnityEngine;
using System.Collections;

/// <summary>
/// Destroys its object time seconds after Start.
/// </summary>
public class DestroyTimed : MonoBehaviour {

	public float time;

	IEnumerator Start() {
		yield return new WaitForSeconds(time);
		Destroy(gameObject);
	}
}
