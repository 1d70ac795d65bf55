/*
 * After a practice run that earned a new medal, sets the dialog's title, button text and medal
 * sprite for gold, silver or bronze. OK closes it.
 */
using UnityEngine;

public class PracticeMedalDialog : MonoBehaviour {
    public tk2dBaseSprite medalSprite;
	public LocalizedText titleText, buttonText;

	[Signal] void OnItemPressed_Ok() {
        GetComponent<Dialog>().Close();
	}
	
	void Start() {
		PracticeGameModeServer gameMode = Game.gameModeManager.currentMode.GetComponent<PracticeGameModeServer>();

        // Without a new medal the dialog keeps its default text and sprite.
        if(gameMode && gameMode.isNewMedal) {
			MedalType medalType = BestTimes.GetMedal();

			// The sprite suffix follows the medal order: 2 for gold, 1 for silver and 0 for
			// bronze. Any other medal type leaves the dialog unchanged.
			switch(medalType) {
			case MedalType.Gold:
						titleText.stringId = "dialog/practicemedal/title_gold";
						buttonText.stringId = "dialog/practicemedal/button_gold";
						medalSprite.SetSprite("icon_medal_2");
                        break;
			case MedalType.Silver:
						titleText.stringId = "dialog/practicemedal/title_silver";
						buttonText.stringId = "dialog/practicemedal/button_silver";
						medalSprite.SetSprite("icon_medal_1");
                        break;
			case MedalType.Bronze:
						titleText.stringId = "dialog/practicemedal/title_bronze";
						buttonText.stringId = "dialog/practicemedal/button_bronze";
						medalSprite.SetSprite("icon_medal_0");
						break;
			}
		}
	}
}
