/// <summary>
/// Holds a game server's name, version, mode, player counts and race start time; ToString prints
/// all but the start time.
/// </summary>
public class ServerInfoData
{
    public string gameName = string.Empty;
    public string gameVersion = string.Empty;
    public GameModeType gameMode;
    public int numPlayers;
    public int maxPlayers;
    public double raceStartTimeUnixTimestamp;

    public override string ToString()
    {
        return string.Format("gameName={0} gameVersion={1} gameMode={2} numPlayers={3} maxPlayers={4}", gameName, gameVersion, gameMode, numPlayers, maxPlayers);
    }
}
