using UnityEngine;
using System;
using System.IO;

public class TrackEditorLoadDialog : MonoBehaviour {
    /// <summary>
    /// Prefabs for the load buttons.
    /// </summary>
    public GameObject[] levelButtons;

    /// <summary>
    /// One button per track saved under Application.persistentDataPath, named and labelled after
    /// it; the buttons left over are hidden.
    /// </summary>
    void Awake() {
        string[] tracks = Directory.GetFiles(Application.persistentDataPath, "*.track");
        Array.Sort(tracks);
        for (int i = 0; i < levelButtons.Length; i++) {
            levelButtons[i].SetActive(i < tracks.Length);
            if (i < tracks.Length)
                levelButtons[i].GetComponent<GUIItem>().contentText.text = levelButtons[i].name = Path.GetFileNameWithoutExtension(tracks[i]);
        }
    }

    [Signal]
    private void Load(GUIItem item) {
        // The pressed button's track becomes the editor's track.
        SceneEditor.trackName = item.name;
        TrackLoadManager.LoadFromFile(item.name, null);
        GetComponent<Dialog>().Close();
    }

    [Signal]
    private void Cancel(){
        GetComponent<Dialog>().Close();
    }
}
