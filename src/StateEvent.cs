/// <summary>
/// An event type paired with a text payload: an empty string by default, or an int stored as text.
/// contentAsInt parses it back and throws if the text is not a number.
/// </summary>
public class StateEvent {
	public StateEvent(StateEventType type) {
        this.type = type;
        content = string.Empty;
    }
    
    public StateEvent(StateEventType type, int content) : this(type) {
        this.content = content.ToString();
    }
    
    public StateEvent(StateEventType type, string content) : this(type) {
        this.content = content;
    }
    
    public StateEventType type { get; private set; }
    public string content { get; private set; }
    
    public int contentAsInt {
        get { return int.Parse(content); }
    }
}
