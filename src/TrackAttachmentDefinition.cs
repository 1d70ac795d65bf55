using UnityEngine;

/// <summary>
/// Defines how to spawn a prefab into the track. The actual spawn point is controlled
/// by the TrackElement.
/// </summary>
public class TrackAttachmentDefinition : uLink.MonoBehaviour {

    public TrackAttachmentType type;
    public GameObject prefab;
    public bool forcePillar;
    public bool allowTrackTrigger;
    public TrackAttachmentPosition position;
    public TrackAttachmentVerticalPosition verticalPosition;
    /// <summary>
    /// Serialized field. The initializer only applies to newly added components, not to values
    /// already saved in scenes.
    /// </summary>
    public int count = 1;
}
