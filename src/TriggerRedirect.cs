/*
 * Forwards each trigger entry's collider to a method on the target, OnTriggerEnter by default.
 */
using UnityEngine;
using uLink;

public class TriggerRedirect : uLink.MonoBehaviour {
	public GameObject target;
	public string method = "";
	
	void Start () {
	
	}
	
	void OnTriggerEnter(Collider collider) {
		if(method=="") {
			method = "OnTriggerEnter";
		}
		target.SendMessage(method, collider);
	}
}
