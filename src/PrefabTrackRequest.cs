/// <summary>
/// A piece made from a prefab definition.
/// </summary>
public class PrefabTrackRequest : DynamicTrackRequest
{
	public TrackPrefabType type;
}
