/*
 * Plays the countdown clip when the state manager raises a StartCountdown event, and lets the M
 * key toggle the global listener volume between 0 and 1. Outside the editor, mute always starts
 * off.
 */
using UnityEngine;

public class AudioManager : uLink.MonoBehaviour {

	public AudioClip startCountdown;
	public AudioClip endGame;
	public AudioClip score;
	public AudioClip changeLeadDir;

	public bool mute;

	void Start() {
		if(Game.stateManager) {
			Game.stateManager.OnServerEvent += OnServerEvent;
		}

		if(!Application.isEditor) {
			mute = false;
		}
	}
	
	void OnDestroy() {
		if(Game.stateManager) {
			Game.stateManager.OnServerEvent -= OnServerEvent;
		}
	}

	void Update() {
		if(Input.GetKeyDown(KeyCode.M)) {
			mute = !mute;
		}

		AudioListener.volume = mute ? 0 : 1;
	}

	void OnServerEvent(StateEvent evt) {
		if(evt.type == StateEventType.StartCountdown) {
			// A countdown value of 0 passes 2 instead of 1 as PlayClip's third argument.
			if(evt.contentAsInt == 0) {
				gameObject.PlayClip(startCountdown, 1, 2, false, true);
			} else {
				gameObject.PlayClip(startCountdown, 1, 1, false, true);
			}
		}
	}
}
