using UnityEngine;

public class TrackEditorSaveDialog : MonoBehaviour {
    [SerializeField]
    private GameObject confirmDialog;

    [SerializeField]
    private GUIInput guiInput;

    [Signal]
    void Save() {
        // The name is stored before validation, so an empty input also clears the editor's current
        // track name.
        SceneEditor.trackName = guiInput.inputText;
        if (string.IsNullOrEmpty(SceneEditor.trackName)) {
            return;
        }
        // An existing track is not overwritten here; the confirm dialog performs the write under
        // the already stored name.
        if(TrackLoadManager.TrackExists(SceneEditor.trackName)) {
            Debug.Log ("File Exists!");
            Display.gui.ShowDialogFromPrefab(confirmDialog);
            GetComponent<Dialog>().Close();
        }
        else{
            Debug.Log ("Creating map file!");
            TrackLoadManager.WriteToFile(SceneEditor.trackName, TrackLoadManager.GetCurrentSceneData(), null);
            GetComponent<Dialog>().Close();
        }
    }
	
	[Signal]
	private void Cancel() {
		GetComponent<Dialog>().Close();
	}
}
