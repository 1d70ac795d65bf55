/*
 * Online menu: a join button picks a game mode from the pressed item's name, waits for the lobby
 * connection and then enters GUIState_MenuEnterRace to join online.
 */
using System.Collections;

public class GUIState_MenuPlayOnline : GUIState
{	
	public override void OnEnterState(ObjectFSMState previousState)
	{
		SetBackAction<GUIState_MenuPlay>();
		base.OnEnterState(previousState);
	}
	
	public override void OnExitState(ObjectFSMState nextState)
	{
		base.OnExitState(nextState);
	}
	
	[Signal]
	void OnButtonPressed_Join(GUIItem item)
	{
		GameModeType gameModeType = GameModeType.None;
		// Lowercase substring checks run in turn and a later match overrides an earlier one; for
		// example an item named "Join_PingPong" gives PingPong, and a name with none of the words
		// sends None.
		if(item.name.ToLower().Contains("snake"))
			gameModeType = GameModeType.Snake;
		if(item.name.ToLower().Contains("pingpong"))
			gameModeType = GameModeType.PingPong;
		if(item.name.ToLower().Contains("collector"))
			gameModeType = GameModeType.Collector;
		
		StartCoroutine(WaitForLobbyConnectionAndJoin(gameModeType));
	}
	
	IEnumerator WaitForLobbyConnectionAndJoin (GameModeType gameModeType)
	{
		// Polls once per frame and keeps the loading text shown until the lobby is reachable.
		while(!LobbyClient.isConnected)
		{
			Display.gui.SetLoading(true, "gui/connecting_to_master");
			yield return 0;
		}
		// The callback receives the new state so JoinOnline runs as its coroutine.
		fsm.SetState<GUIState_MenuEnterRace>(obj => (obj as GUIState_MenuEnterRace).StartCoroutine((obj as GUIState_MenuEnterRace).JoinOnline(gameModeType)));
	}
}
