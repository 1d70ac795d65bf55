/*
 * Track editor menu. The back button toggles between the "Menu" and "Feedback" children, which are
 * found by name on first use and cached. Signals start practice, clear the track, save, open the
 * save or load dialogs, or exit to the main menu. All saving goes through Save(SaveType): SaveAs
 * only opens the save dialog, QuickSave writes under SceneEditor.trackName, and TempSave writes
 * under that name plus "_temp". Practice and QuickSave need a name and open Save As when it is
 * empty.
 */
using UnityEngine;

public class TrackEditorMenuDialog : MonoBehaviour {

    private enum SaveType {
        SaveAs, QuickSave, TempSave
    }

    /// <summary>
    /// Dialog to show on save attemps.
    /// </summary>
    [SerializeField] private GameObject _saveDialog;
    public GameObject saveDialog {
        get { return _saveDialog; }
    }

    /// <summary>
    /// Dialog to show on load attempts.
    /// </summary>
    [SerializeField] private GameObject _loadDialog;
    public GameObject loadDialog {
        get { return _loadDialog; }
    }

    private GameObject _feedbackObject;
    public GameObject feedbackObject {
        get {
            if (!_feedbackObject) {
                _feedbackObject = transform.FindChild("Feedback").gameObject;
            }
            return _feedbackObject;
        }
    }

    private GameObject _menuObject;
    public GameObject menuObject {
        get {
            if (!_menuObject) {
                _menuObject = transform.FindChild("Menu").gameObject;
            }
            return _menuObject;
        }
    }

    private string tempString = "_temp";

    void Awake(){
    }

    void Update() {
        if (InputManager.GetButtonDown(ButtonType.MenuBack)) {
            menuObject.SetActive(!menuObject.activeSelf);
            // Feedback is set to the opposite of the menu's new state, so exactly one of the two
            // is active after each toggle.
            feedbackObject.SetActive(!menuObject.activeSelf);
        }
    }

    [Signal]
    void Practice() {
        if (string.IsNullOrEmpty(SceneEditor.trackName)){
            SaveAs();
            return;
        }

        // Practice writes a "_temp" copy, so the track's own file is left unchanged. After
        // cleanup, the callback switches to Practice mode and loads that copy by the same name
        // plus suffix.
        Save(SaveType.TempSave);
        GetComponent<Dialog>().Close();
        Game.stateManager.CleanupAndStart(() => {
            Game.gameModeManager.SetGameMode(GameModeType.Practice);
            TrackLoadManager.LoadFromFile(SceneEditor.trackName + tempString, null);
            GUIState_MenuEnterRace enterState = Display.gui.fsm.SetState<GUIState_MenuEnterRace>();
            enterState.StartCoroutine(enterState.StartPractice_Coroutine());
        });
    }

    [Signal]
    void New() {
        Track.environment.ClearObjects();
        // The start is created only in the ClearTrack callback, after clearing finishes. The name
        // is then emptied, so the next quick save or practice asks for a name.
        Track.manager.ClearTrack(() => {
            Track.builder.CreateStart();
        });
        SceneEditor.trackName = string.Empty;
    }

    [Signal]
    void Save() {
        Save(SaveType.QuickSave);
    }

    [Signal]
    void SaveAs() {
        Save(SaveType.SaveAs);
    }

    void Save(SaveType saveType) {
        string filename = SceneEditor.trackName;
        switch (saveType) {
            case SaveType.SaveAs:
                Display.gui.ShowDialogFromPrefab(saveDialog);
                return;
            case SaveType.QuickSave:
                // With no name, the Save As dialog is shown instead, and nothing is written here.
                if (string.IsNullOrEmpty(filename)) {
                    Save(SaveType.SaveAs);
                    return;
                }
                break;
            case SaveType.TempSave:
                // For example, the name "Canyon" gives the file "Canyon_temp".
                filename += tempString;
                break;
        }
        TrackLoadManager.WriteToFile(filename, TrackLoadManager.GetCurrentSceneData(),null);
    }

    [Signal]
    void Load() {
        Display.gui.ShowDialogFromPrefab(loadDialog);
    }

    [Signal]
    void Exit() {
        GetComponent<Dialog>().Close();
        SceneEditor.editorActive = false;
        Display.gui.fsm.SetState<GUIState_MenuMain>();
    }
}
