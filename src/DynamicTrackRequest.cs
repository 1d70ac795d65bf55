using System.Collections.Generic;

/// <summary>
/// A piece to build: generated or prefab. isChecked tells that the checker has passed it,
/// isCorrected that the checker had to change it to get past an obstacle.
/// </summary>
public class DynamicTrackRequest : TrackRequest
{
	public List<TrackAttachmentType> attachments;
	public bool isChecked;
	public bool isCorrected;
}
