/*
 * Settings dialog that keeps selection indices for resolution and language, each clamped into its
 * list, and rewrites a row's LocalizedText after every change. Start finds the current screen size
 * and language in their lists and fills in every row. Quality, music, fullscreen and language
 * apply as soon as they change. Resolution applies only on the resolution button, or on OK when it
 * differs from the current size. Cancel and the back button just close the dialog and leave
 * changes already applied in place.
 */
using UnityEngine;

public class SettingsDialog : MonoBehaviour {
	public GUIItem resolutionItem;
	public GUIItem qualityItem;
	public GUIItem languageItem;
	public GUIItem musicItem;
	public GUIItem fullscreenItem;

	private int currentResolutionId;
	private int currentLanguageId;

	private void Start() {
		// If no listed resolution matches the screen size, the index stays 0; the language index
		// falls back to 0 the same way.
		for(int i=0;i<Screen.resolutions.Length;i++) {
			if(Screen.resolutions[i].width==Screen.width&&Screen.resolutions[i].height==Screen.height) {
				currentResolutionId=i;
				break;
			}
		}
		for(int i=0;i<Localization.languages.Length;i++) {
			if(Localization.currentLanguage==Localization.languages[i]) {
				currentLanguageId=i;
				break;
			}
		}
		UpdateResolution();
		UpdateLanguage();
		UpdateQualityItem();
		UpdateMusic();
		UpdateFullscreen();
	}

	private void Update() {
		if(InputManager.GetButtonDown(ButtonType.MenuBack)) {
			OnButtonPressed_Cancel();
		}
	}


	[Signal]
	private void OnButtonPressed_Resolution() {
		Screen.SetResolution(Screen.resolutions[currentResolutionId].width,Screen.resolutions[currentResolutionId].height,Screen.fullScreen);
	}
	[Signal]
	private void OnButtonPressed_ResolutionLeft() {
		currentResolutionId--;
		UpdateResolution();
	}
	[Signal]
	private void OnButtonPressed_ResolutionRight() {
		currentResolutionId++;
		UpdateResolution();
	}
	private void UpdateResolution() {
		// The clamp undoes steps past either end: with 5 resolutions, pressing right at index 4
		// gives 5, which clamps back to 4.
		currentResolutionId=Mathf.Clamp(currentResolutionId,0,Screen.resolutions.Length-1);
		resolutionItem.GetComponentInChildren<LocalizedText>().args=new string[] {
			Screen.resolutions[currentResolutionId].width.ToString(),
			Screen.resolutions[currentResolutionId].height.ToString()
		};
	}


	[Signal]
	private void OnButtonPressed_QualityLeft() {
		QualitySettings.DecreaseLevel();
		UpdateQualityItem();
	}
	[Signal]
	private void OnButtonPressed_QualityRight() {
		QualitySettings.IncreaseLevel();
		UpdateQualityItem();
	}
	private void UpdateQualityItem() {
		qualityItem.GetComponentInChildren<LocalizedText>().localizeArgs=true;
		// The lower-cased quality name becomes a string id, so "High" gives
		// "dialog/settings/qualitylevel/high", and localizeArgs makes it translated.
		qualityItem.GetComponentInChildren<LocalizedText>().arg0="dialog/settings/qualitylevel/"+QualitySettings.names[QualitySettings.GetQualityLevel()].ToLower();
	}


	[Signal]
	private void OnButtonPressed_LanguageLeft() {
		currentLanguageId--;
		UpdateLanguage();
	}
	[Signal]
	private void OnButtonPressed_LanguageRight() {
		currentLanguageId++;
		UpdateLanguage();
	}
	private void UpdateLanguage() {
		currentLanguageId=Mathf.Clamp(currentLanguageId,0,Localization.languages.Length-1);
		// Every left or right step switches the game language at once, not only on OK.
		Localization.currentLanguage=Localization.languages[currentLanguageId];
		languageItem.GetComponentInChildren<LocalizedText>().language=Localization.languages[currentLanguageId];
	}


	[Signal]
	private void OnButtonPressed_Music() {
		Music.mute=!Music.mute;
		UpdateMusic();
	}
	private void UpdateMusic() {
		musicItem.GetComponentInChildren<LocalizedText>().localizeArgs=true;
		musicItem.GetComponentInChildren<LocalizedText>().arg0=Music.mute?"dialog/settings/off":"dialog/settings/on";
	}


	[Signal]
	private void OnButtonPressed_Fullscreen() {
		Screen.fullScreen=!Screen.fullScreen;
		UpdateFullscreen();
	}
	private void UpdateFullscreen() {
		fullscreenItem.GetComponentInChildren<LocalizedText>().localizeArgs=true;
		fullscreenItem.GetComponentInChildren<LocalizedText>().arg0=Screen.fullScreen?"dialog/settings/on":"dialog/settings/off";
	}


	[Signal]
	private void OnButtonPressed_Ok() {
		GetComponent<Dialog>().Close();
		// The resolution is set only when the chosen size differs from the current one, which
		// avoids a needless mode change.
		if(Screen.width!=Screen.resolutions[currentResolutionId].width||Screen.height!=Screen.resolutions[currentResolutionId].height) {
			Screen.SetResolution(Screen.resolutions[currentResolutionId].width,Screen.resolutions[currentResolutionId].height,Screen.fullScreen);
		}
	}
	[Signal]
	private void OnButtonPressed_Cancel() {
		GetComponent<Dialog>().Close();
	}
}
