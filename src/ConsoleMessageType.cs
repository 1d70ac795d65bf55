/// <summary>
/// Console message categories, numbered implicitly from Game at 0 to Test at 17.
/// </summary>
public enum ConsoleMessageType {
	Game,
	StateMgr,
	Network,
	AssetLdr,
	Lobby,
	Gui,
	Caching,
	Camera,
	Input,
	Server,
	Track,
	Environm,
	Database,
	InstSrvr,
	Patcher,
	Vehicle,
	Steam,
	Test
}
