/*
 * Holds the game mode prefabs and the single active GameMode, and replaces that mode on request.
 * On a client, SetGameMode forwards the request to the server. The server accepts it only while
 * its state machine waits for a game mode and the sender is the admin. Internal_SetGameMode then
 * destroys the old mode and instantiates and initializes the prefab whose type matches.
 * Internal_InitGameMode and Internal_DestroyGameMode keep currentMode in step and raise the
 * matching events, and a mode must be reported destroyed before another can be registered.
 */
using UnityEngine;
using System.Linq;

/* Tasks of the GameModeManager:
 * - Keeps track of the available game modes
 * - Instantiates the current gamemode
 * - Takes care of the serverAdmin functionality of destroying and instantiating the gameMode
 */
[RequireComponent(typeof(uLink.NetworkView))]
public class GameModeManager : uLink.MonoBehaviour
{
	public GameObject[] prefabs;
	
	/// <summary>
	/// Stays None until SetInitialGamemode_RPC accepts a value, which it does only when the process
	/// was started by uZone.
	/// </summary>
	internal GameModeType initialGameMode = GameModeType.None;

	public GameMode currentMode { get; private set; }
	
	public event System.Action OnRequestGameModeChange;
	public event System.Action OnRequestSettings;
	public event System.Action OnSettingsReady;
	public event System.Action OnInitialGameModeSet;
	public event System.Action<GameMode> OnInitGameMode;
	public event System.Action<GameMode> OnDestroyGameMode;

	void Awake()
	{
	}

	void Start()
	{
	}

	void OnDestroy()
	{
		// Destroying the manager also destroys the active mode's GameObject.
		if (currentMode)
			Destroy(currentMode.gameObject);
	}

	public void Internal_InitGameMode(GameMode mode)
	{
		// The previous mode must already have been cleared through Internal_DestroyGameMode,
		// otherwise this throws.
		if (currentMode)
			throw new UnityException("Old mode not deleted cleanly...");

		currentMode = mode;

		// A null mode is accepted: currentMode becomes null and OnInitGameMode still fires with
		// null.
		if (currentMode)
			currentMode.transform.parent = transform;

		if (OnInitGameMode != null)
		{
			OnInitGameMode(currentMode);
		}
	}

	public void Internal_DestroyGameMode(GameMode mode)
	{
		// currentMode is cleared only when the reported mode is the active one, but
		// OnDestroyGameMode fires for any mode passed in.
		if (mode == currentMode)
			currentMode = null;

		if (OnDestroyGameMode != null)
		{
			OnDestroyGameMode(mode);
		}
	}

	[RPC]
	public void AdminSettingsReady_RPC(uLink.NetworkMessageInfo info)
	{
		// The wrong state throws, while a non-admin sender is only logged and ignored.
		if (!(Game.stateManager.fsm.currentState is GameStateServerWaitingForGameMode))
			throw new UnityException("Couldn't set settings ready, server is not waiting for it.");

		if (Game.network.adminOnServer != info.sender)
		{
			Debug.Log(Console.Format(ConsoleMessageType.Game, "Admin permissions needed to send settings ready... aborting."));
			return;
		}
		
		AdminSettingsReady();
	}

	public void AdminSettingsReady()
	{
		if (OnSettingsReady != null)
			OnSettingsReady();
	}

	[RPC]
	public void ServerRequestSettings_RPC()
	{
		if (OnRequestSettings != null)
			OnRequestSettings();
	}

	[RPC]
	public void ServerRequestGameModeChange_RPC()
	{
		if (OnRequestGameModeChange != null)
			OnRequestGameModeChange();
	}

	[RPC]
	void SetInitialGamemode_RPC(GameModeType modeType, uLink.NetworkMessageInfo info)
	{
		// Only the first accepted value sticks. A later call is ignored unless the value set so
		// far is still None.
		if (uZone.Instance.wasStartedByuZone && initialGameMode == GameModeType.None)
		{
			initialGameMode = modeType;
			Debug.Log(Console.Format(ConsoleMessageType.Game, "Set initial game mode: {0}", modeType));

			if (OnInitialGameModeSet != null)
				OnInitialGameModeSet();
		}
	}

	[RPC]
	void ClientRequestsGameMode_RPC(GameModeType modeType, uLink.NetworkMessageInfo info)
	{
		if (!(Game.stateManager.fsm.currentState is GameStateServerWaitingForGameMode))
			throw new UnityException("Couldn't set game mode, server is not waiting for it.");

		if (Game.network.adminOnServer == info.sender)
		{
			Internal_SetGameMode(modeType);
		}
		else
		{
			Debug.Log(Console.Format(ConsoleMessageType.Game, "Admin permissions needed to change game mode... ignoring."));
		}
	}

	public void SetGameMode(GameModeType modeType)
	{
		// Clients cannot change the mode locally. The server applies the request in
		// ClientRequestsGameMode_RPC after its state and admin checks.
		if (uLink.Network.isClient)
		{
			networkView.RPC("ClientRequestsGameMode_RPC", uLink.RPCMode.Server, modeType);
		}
		else
		{
			Internal_SetGameMode(modeType);
		}
	}

	void Internal_SetGameMode(GameModeType modeType)
	{
		if (uLink.Network.isClient)
			throw new UnityException("Can't set game mode on client");

		if (currentMode)
		{
			GameMode oldMode = currentMode;
			Debug.Log(Console.Format(ConsoleMessageType.Game, "Cleaning up game mode: {0}", currentMode.type));

			// Note that multiple checks are done, because the relevant functions might be called from different places (Editor Mode)
			if (uLink.Network.peerType == uLink.NetworkPeerType.Server)
			{
				// All peers run cleanup on the old mode before its networked destruction.
				currentMode.networkView.RPC("OnCleanupBeforeDestroy_RPC", uLink.RPCMode.All);
				uLink.Network.Destroy(oldMode.gameObject);
			}
			else
			{
				oldMode.OnCleanupBeforeDestroy_RPC();
				Destroy(oldMode.gameObject);
			}

			// In case the admin is a client, remove all his RPC calls
			// Note that the newly instantiated gameMode should be able to add its RPC calls
			if (uLink.Network.peerType == uLink.NetworkPeerType.Server)
			{
				// Drops the buffered RPCs and instantiation records held for this manager's view,
				// so stored requests are not replayed to peers that join later.
				uLink.Network.RemoveRPCs(networkView.viewID);
				uLink.Network.RemoveInstantiate(networkView.viewID);
			}
		}

		// With None, the old mode is only torn down and nothing replaces it.
		if (modeType != GameModeType.None)
		{
			Debug.Log(Console.Format(ConsoleMessageType.Game, "Setting game mode: {0}", modeType));

			// Fails before any instantiation if no prefab matches the requested type.
			if (!Game.gameModeManager.GetPrefab(modeType))
				throw new UnityException("Game mode not found: " + modeType);

			// Multiple checks, because this function could be called from Editor mode...
			GameObject go;
			if (uLink.Network.peerType == uLink.NetworkPeerType.Server)
				go = uLink.Network.Instantiate(Game.gameModeManager.GetPrefab(modeType), Vector3.zero, Quaternion.identity, 0) as GameObject;
			else
				go = Instantiate(Game.gameModeManager.GetPrefab(modeType), Vector3.zero, Quaternion.identity) as GameObject;

			GameMode gameMode = go.GetComponent<GameMode>();

			// AllBuffered makes clients that connect later also run InitGameMode_RPC on this mode.
			if (uLink.Network.peerType == uLink.NetworkPeerType.Server)
				gameMode.GetComponent<uLink.NetworkView>().RPC("InitGameMode_RPC", uLink.RPCMode.AllBuffered);
			else
				gameMode.InitGameMode_RPC();
		}
	}
	
	public GameObject GetPrefab(GameModeType modeType)
	{
		foreach (var prefab in prefabs)
		{
			// This is a linear scan where the first match wins and null is returned when none
			// match. Every prefab needs a GameMode component.
			if (prefab.GetComponent<GameMode>().type == modeType)
				return prefab;
		}

		return null;
	}
}
