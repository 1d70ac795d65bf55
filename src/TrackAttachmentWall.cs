/*
 * Plays the wall's clip, then fits a wall attachment across the track using the start shape of its
 * track element: side walls are shifted outward and narrowed, a center wall is only rescaled.
 */
using UnityEngine;

/// <summary>
/// Controller for placing a wall mesh in the track.
/// Walls occupy the left, center or right part of the track.
/// </summary>
public class TrackAttachmentWall : MonoBehaviour {

    public AudioClip clip;

    void Start()
    {
        this.gameObject.PlayClip(clip, 1f, 1f, false, true, 0.9f, 1f);

        TrackAttachment attachment = GetComponent<TrackAttachment>();
        TrackAttachmentType type = attachment.type;
        TrackShapeDefinition st = Track.definitions.GetShape(attachment.trackElement.trackData.startShape);
        float defaultTrackWidth = 15f;

        if (type == TrackAttachmentType.ObstacleRight)
        {
            // Example with normalCurveDist 5 and sharpCurveDist 15: the wall moves 5 + 2.5 = 7.5
            // units along its own x axis, and its x scale is divided by the 15-unit default width
            // and multiplied by 15 - 5 = 10, giving two thirds of the prefab scale.
            transform.Translate(1f * ((st.normalCurveDist) + st.normalCurveDist / 2f), 0, 0);
            transform.localScale = new Vector3(transform.localScale.x / defaultTrackWidth * (st.sharpCurveDist - st.normalCurveDist), transform.localScale.y, transform.localScale.z);
        }
        else if (type == TrackAttachmentType.ObstacleCenter)
        {
            transform.localScale = new Vector3(transform.localScale.x / defaultTrackWidth * st.sharpCurveDist, transform.localScale.y, transform.localScale.z);
        }
        else if (type == TrackAttachmentType.ObstacleLeft)
        {
            transform.Translate(-1f * ((st.normalCurveDist) + st.normalCurveDist / 2f), 0, 0);
            transform.localScale = new Vector3(transform.localScale.x / defaultTrackWidth * (st.sharpCurveDist - st.normalCurveDist), transform.localScale.y, transform.localScale.z);
        }
    }
}
