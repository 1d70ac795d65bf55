/*
 * The base dialog component. Close only raises OnClose and leaves hiding or destroying the dialog
 * to its subscribers. Optionally, Back closes it.
 */
using UnityEngine;
using System;

public class Dialog : MonoBehaviour {
	// ---------- EVENT HANDLING
	public event Action OnClose;
	
	// ---------- FIELDS
    public GUIItem defaultSelectedItem;
    public bool backClosesDialog;
    
	// ---------- BASE METHODS
	void Reset() {
		// Runs when the component is reset in the editor, and defaults the selection to the first
		// GUIItem child.
		defaultSelectedItem = GetComponentInChildren<GUIItem>();
	}
	
	void OnDrawGizmos() {
		// Draws a 3.2 by 2 outline of the dialog area in the scene view.
		Gizmos.DrawWireCube(transform.position, new Vector3(1.6f, 1, 0) * 2);
	}
	
	void Start() {
	}
	
	void Update() {
		if (backClosesDialog && InputManager.GetButtonDown(ButtonType.MenuBack))
			GetComponent<Dialog>().Close();
	}

	// ---------- SIGNAL HANDLING
	[Signal]
	public void Close() {
		// With no subscribers, closing does nothing visible.
		if (OnClose != null)
			OnClose();
	}
}
