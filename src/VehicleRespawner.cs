using UnityEngine;
using System.Collections;

/// <summary>
/// Puts the vehicle back on the track: at a track element's spawn point or at a given pose, and,
/// on its player's Respawn button, at the element of the last spawned target with a short freeze.
/// </summary>
public class VehicleRespawner : uLink.MonoBehaviour {

	public float respawnFreezeTime = 1;

	Vehicle vehicle;

	void Awake () {
		vehicle = GetComponent<Vehicle>();
	}

	void Update () {
		InputDevice input = vehicle.player ? vehicle.player.inputDevice : null;
		if (!input || !vehicle.controlsEnabled || vehicle.currentState == VehicleState.Freeze || !input.GetButtonDown(ButtonType.Respawn))
			return;

		// A time trial starts its round again instead.
		GameMode mode = Game.gameModeManager ? Game.gameModeManager.currentMode : null;
		if (mode && mode.server is PracticeGameModeServer) {
			(mode.server as PracticeGameModeServer).RestartRoundQuick(vehicle.player);
			return;
		}

		TrackElement element = GameMode.lastSpawnedTarget ? GameMode.lastSpawnedTarget.root.GetComponent<TrackElement>() : null;
		if (!element)
			element = GetComponent<VehicleWheelController>().currentLevelElement;
		if (!element)
			element = Track.manager.firstElement;
		if (!element)
			return;
		Respawn(element);
		StartCoroutine("RespawnFreeze");
	}

	IEnumerator RespawnFreeze () {
		vehicle.SetStatus(VehicleState.Freeze);
		yield return new WaitForSeconds(respawnFreezeTime);
		vehicle.SetStatus(VehicleState.Car);
	}

	/// <summary>
	/// Keeps the vehicle frozen where a respawn by the button left it, for whoever froze it next.
	/// </summary>
	public void CancelRespawnFreeze () {
		StopCoroutine("RespawnFreeze");
	}

	/// <summary>
	/// At the spawn point of the player's place among all players.
	/// </summary>
	public void Respawn (TrackElement element) {
		if (!element)
			return;
		Transform[] points = element.spawn.spawnPoints;
		int place = vehicle.player && Game.playerManager ? Mathf.Max(0, Game.playerManager.players.IndexOf(vehicle.player)) : 0;
		Respawn(points[place % points.Length].position, points[place % points.Length].rotation);
	}

	/// <summary>
	/// Online the vehicle's owner moves it, asked by the server; other peers follow its state.
	/// </summary>
	public void Respawn (Vector3 position, Quaternion rotation) {
		if (uLink.Network.peerType == uLink.NetworkPeerType.Disconnected || networkView.isMine)
			Respawn_RPC(position, rotation);
		else if (uLink.Network.isServer)
			networkView.RPC("Respawn_RPC", networkView.owner, position, rotation);
	}

	[RPC]
	void Respawn_RPC (Vector3 position, Quaternion rotation) {
		transform.position = position;
		transform.rotation = rotation;
		rigidbody.velocity = Vector3.zero;
		rigidbody.angularVelocity = Vector3.zero;
	}
}
