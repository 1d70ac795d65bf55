using UnityEngine;

public class TrackEditorLoadDialog : MonoBehaviour {
    /// <summary>
    /// Prefabs for the load buttons.
    /// </summary>
    public GameObject[] levelButtons;

    [Signal]
    private void Load() {
        // This always loads the track named "fly", whatever button was pressed.
        TrackLoadManager.LoadFromFile("fly", null);
    }

    [Signal]
    private void Cancel(){
        GetComponent<Dialog>().Close();
    }
}
