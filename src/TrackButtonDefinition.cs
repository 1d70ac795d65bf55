/*
 * Per-type button settings: the icon shown, the prefab and attachments a button can spawn, and its
 * weight in GetRandomButtonType's draw.
 */
using UnityEngine;

public class TrackButtonDefinition : uLink.MonoBehaviour
{
    public TrackButtonType type;

    public GameObject iconPrefab;
    public TrackPrefabType spawnPrefab;
    
    public float probability;
    public TrackAttachmentType spawnAttachment = TrackAttachmentType.None;
    public TrackAttachmentType spawnAttachmentLeft = TrackAttachmentType.None;
    public TrackAttachmentType spawnAttachmentRight = TrackAttachmentType.None;
}
