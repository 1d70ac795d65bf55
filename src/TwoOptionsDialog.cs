/*
 * Two-button dialog. Each handler first closes the Dialog, then raises its event if anything is
 * subscribed. The back button acts as button 2.
 */
using UnityEngine;

[RequireComponent(typeof(Dialog))]
public class TwoOptionsDialog : MonoBehaviour {
	public event System.Action OnButton1Pressed; 
	public event System.Action OnButton2Pressed; 
	
	public LocalizedText infoText;
	public LocalizedText button1Text;
	public LocalizedText button2Text;
	
	private void Update() {
		if(InputManager.GetButtonDown(ButtonType.MenuBack)) {
			OnButton2PressedHandler();
		}
	}
	
	[Signal]
	void OnButton1PressedHandler() {
		this.GetComponent<Dialog>().Close();
		if(OnButton1Pressed!=null) {
			OnButton1Pressed();
		}
	}
	[Signal]
	void OnButton2PressedHandler() {
		this.GetComponent<Dialog>().Close();
		if(OnButton2Pressed!=null) {
			OnButton2Pressed();
		}
	}
}
