using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// LAN screen: host a game on this machine, join one by its address, or pick one of the servers
/// found on the network, listed below Join while the screen is shown; back returns to the play
/// menu.
/// </summary>
public class GUIState_MenuPlayLan : GUIState
{
	public GameObject serverButtonPrefab;
	public GUIItem joinItem;

	List<GUIItem> serverButtons = new List<GUIItem>();

	// The list follows ServerListManager's, which empties itself once discovery is off.
	void Awake()
	{
		Game.serverList.OnServerAdded += OnServerAdded;
		Game.serverList.OnServerUpdated += OnServerUpdated;
		Game.serverList.OnServerRemoved += OnServerRemoved;
	}

	void OnDestroy()
	{
		Game.serverList.OnServerAdded -= OnServerAdded;
		Game.serverList.OnServerUpdated -= OnServerUpdated;
		Game.serverList.OnServerRemoved -= OnServerRemoved;
	}

	public override void OnEnterState(ObjectFSMState previousState)
	{
		SetBackAction<GUIState_MenuPlay>();
		Game.serverList.lanDiscoveryEnabled = true;
		base.OnEnterState(previousState);
	}

	public override void OnExitState(ObjectFSMState nextState)
	{
		Game.serverList.lanDiscoveryEnabled = false;
		base.OnExitState(nextState);
	}

	void OnServerAdded(string address, uLink.HostData data)
	{
		GUIItem button = (Instantiate(serverButtonPrefab) as GameObject).GetComponent<GUIItem>();
		button.name = address;
		button.transform.parent = transform;
		button.pressedSignal.target = gameObject;
		button.pressedSignal.method = "OnButtonPressed_Server";
		serverButtons.Add(button);
		LinkServerButtons();
		OnServerUpdated(address, data);
	}

	void OnServerUpdated(string address, uLink.HostData data)
	{
		GUIItem button = serverButtons.Find(b => b.name == address);
		button.contentText.text = string.Format("{0}  {1}  {2}/{3}", address, data.gameMode, data.connectedPlayers, data.playerLimit);
	}

	void OnServerRemoved(string address)
	{
		GUIItem button = serverButtons.Find(b => b.name == address);
		button.SelectNextBeforeDestroy();
		serverButtons.Remove(button);
		Destroy(button.gameObject);
		LinkServerButtons();
	}

	// Linked below Join, top to bottom in the order they were found.
	void LinkServerButtons()
	{
		GUIItem above = joinItem;
		for(int i = 0; i < serverButtons.Count; ++i)
		{
			serverButtons[i].transform.localPosition = new Vector3(0, -GUICamera.PixelsToGUI((i + 2) * 32), 0);
			serverButtons[i].nextItemUp = above;
			above.nextItemDown = serverButtons[i];
			above = serverButtons[i];
		}
		above.nextItemDown = null;
	}
	
	[Signal]
	void OnButtonPressed_Host()
	{
		var state = Display.gui.fsm.SetState<GUIState_MenuEnterRace>();
		state.StartCoroutine(state.StartLan_Coroutine());
	}
	
	[Signal]
	void OnButtonPressed_Join()
	{
		Display.gui.ShowDialogFromPrefab(Display.gui.joinIpDialogPrefab);
	}

	// Connects as the join dialog does.
	[Signal]
	void OnButtonPressed_Server(GUIItem item)
	{
		var state = Display.gui.fsm.SetState<GUIState_MenuEnterRace>();
		state.StartCoroutine(state.Connect_Coroutine(item.name));
	}
}
