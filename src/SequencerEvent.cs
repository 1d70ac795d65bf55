/// <summary>
/// Sequencer timing events, Beat at 0 and Bar at 1.
/// </summary>
public enum SequencerEvent {
	Beat,
	Bar
}
