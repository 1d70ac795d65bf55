using UnityEngine;
public class TrackEditorConfirmDialog : MonoBehaviour {

    // The name the save dialog asked to overwrite; it becomes the editor's name once written.
    public string trackName;

    [Signal]
    private void Confirm(){
        // This overwrites the existing track under the asked name and passes no callback.
        SceneEditor.trackName = trackName;
        TrackLoadManager.WriteToFile(SceneEditor.trackName, TrackLoadManager.GetCurrentSceneData(),null);
        GetComponent<Dialog>().Close();
    }

    [Signal]
    private void Cancel(){
        GetComponent<Dialog>().Close();
    }
}
