/// <summary>
/// An entry of the track queue. A plain TrackRequest marks a pause: the queue builds nothing past
/// it until the track is cleared or turned.
/// </summary>
public class TrackRequest
{
}
