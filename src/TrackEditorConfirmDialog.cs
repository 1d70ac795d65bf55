using UnityEngine;
public class TrackEditorConfirmDialog : MonoBehaviour {

    [Signal]
    private void Confirm(){
        // This overwrites the existing track under the current name and passes no callback.
        TrackLoadManager.WriteToFile(SceneEditor.trackName, TrackLoadManager.GetCurrentSceneData(),null);
        GetComponent<Dialog>().Close();
    }

    [Signal]
    private void Cancel(){
        GetComponent<Dialog>().Close();
    }
}
