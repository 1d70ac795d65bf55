using UnityEngine;

/// <summary>
/// Holds the attachment's type and the track element it was placed on.
/// </summary>
public class TrackAttachment : uLink.MonoBehaviour {

    public TrackAttachmentType type { get; set; }
    /// <summary>
    /// Element the attachment sits on. The wall script reads its track data.
    /// </summary>
    public TrackElement trackElement { get; set; }
    
}
