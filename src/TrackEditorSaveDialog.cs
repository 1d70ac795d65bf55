using UnityEngine;

public class TrackEditorSaveDialog : MonoBehaviour {
    [SerializeField]
    private GameObject confirmDialog;

    [SerializeField]
    private GUIInput guiInput;

    [Signal]
    void Save() {
        // The editor's current track name changes only when the track is written under the new
        // name, so an empty input or a cancelled overwrite keeps it.
        string trackName = guiInput.inputText;
        if (string.IsNullOrEmpty(trackName)) {
            return;
        }
        // An existing track is not overwritten here; the confirm dialog performs the write under
        // the name handed to it.
        if(TrackLoadManager.TrackExists(trackName)) {
            Debug.Log ("File Exists!");
            Display.gui.ShowDialogFromPrefab(confirmDialog).GetComponent<TrackEditorConfirmDialog>().trackName = trackName;
            GetComponent<Dialog>().Close();
        }
        else{
            Debug.Log ("Creating map file!");
            SceneEditor.trackName = trackName;
            TrackLoadManager.WriteToFile(SceneEditor.trackName, TrackLoadManager.GetCurrentSceneData(), null);
            GetComponent<Dialog>().Close();
        }
    }
	
	[Signal]
	private void Cancel() {
		GetComponent<Dialog>().Close();
	}
}
