/*
 * Lets the player choose the Snake, PingPong or Collector game mode. Back asks whether to leave
 * the race.
 */
using UnityEngine;

public class GameModeDialog : MonoBehaviour {
    [Signal]
    void OnButtonPressed_Snake() {
        // The dialog closes before the mode changes.
        GetComponent<Dialog>().Close();
        Game.gameModeManager.SetGameMode(GameModeType.Snake);
    }

    [Signal]
    void OnButtonPressed_Pingpong() {
        GetComponent<Dialog>().Close();
        Game.gameModeManager.SetGameMode(GameModeType.PingPong);
    }

    [Signal]
    void OnButtonPressed_Collector() {
        GetComponent<Dialog>().Close();
        Game.gameModeManager.SetGameMode(GameModeType.Collector);
    }


    void Update() {
        if (InputManager.GetButtonDown(ButtonType.MenuBack)) {
            // Back opens a confirmation, and text key "raceentered/leave_dialog/text" supplies its
            // question.
            TwoOptionsDialog dialog = Display.gui.ShowTwoOptionsDialog();
            dialog.infoText.stringId = "raceentered/leave_dialog/text";

            dialog.OnButton1Pressed += delegate {
                Display.gui.CloseAllDialogs();
                // Leaves the race first. The callback then returns to the play menu.
                Display.gui.fsm.SetState<GUIState_RaceLeave>(a => {
                    Display.gui.fsm.SetState<GUIState_MenuPlay>();
                });
            };

            // The second option adds no action of its own.
            dialog.OnButton2Pressed += delegate {

            };
        }
    }
}
