/*
 * Drives the HUD of one player. Each late update it fits every child GUIAnchor to that player's
 * camera rectangle and shows one of two score views: a single score in split screen, or a sorted
 * ranking of all players. It picks the info message from the server status or the player's message
 * queue, and shows a global or per-player timer only while no info message is visible. Ranking
 * rows are created and destroyed to follow the player manager's add and remove events. These
 * events are subscribed in Start and unsubscribed in OnDestroy.
 */
using UnityEngine;
using System.Collections.Generic;

public class PlayerHUD : MonoBehaviour {
	public Player player;
	public LocalizedText infoMessageNormal;
	public LocalizedText infoMessageSmall;
	public LocalizedText timerDisplayLarge;
	public LocalizedText timerDisplaySmall;
	public GameObject playerRankingItemPrefab;
	public GameObject playerRankingContainer;

	private GUIAnchor[] anchors;
	private List<PlayerHUDRankingItem> playerRankingItems=new List<PlayerHUDRankingItem>();
	public LocalizedText splitscreenRankingItem;

	public MinimapCamera minimapCamera;

	private void Start() {
		// Rows for players already present are made before subscribing, so later arrivals come
		// only through OnPlayerAdded and no player gets two rows.
		for(int i=0;i<Game.playerManager.players.Count;i++) {
			OnPlayerAdded(Game.playerManager.players[i]);
		}
		anchors=GetComponentsInChildren<GUIAnchor>();

		// player must be assigned before Start, because the minimap camera and every LateUpdate
		// read it.
		minimapCamera.player=player;

		Game.playerManager.OnPlayerAdd+=OnPlayerAdded;
		Game.playerManager.OnPlayerRemove+=OnPlayerRemoved;
	}

	private void OnDrawGizmos() {
		Gizmos.DrawWireCube(transform.position,new Vector3(GUICamera.screenRatio,1,0)*2);
	}

	private void OnDestroy() {
		Game.playerManager.OnPlayerAdd-=OnPlayerAdded;
		Game.playerManager.OnPlayerRemove-=OnPlayerRemoved;
	}

	private void LateUpdate() {
		for(int i=0;i<anchors.Length;i++) {
			// Camera rects count y from the bottom, while anchors count it from the top, so y
			// becomes 1-yMax. For example, a bottom-half camera (0,0,1,0.5) gives the viewport
			// (0,0.5,1,0.5).
			anchors[i].viewport=new Rect(player.playerCamera.camera.rect.xMin,1-player.playerCamera.camera.rect.yMax,player.playerCamera.camera.rect.width,player.playerCamera.camera.rect.height);
			// A camera shorter than the full screen means split screen, so anchors shrink to 0.75;
			// a full-height camera gets 1.1.
			if(player.playerCamera.camera.rect.height<1) {
				anchors[i].transform.localScale=Vector3.one*0.75f;
			}
			else {
				anchors[i].transform.localScale=Vector3.one*1.1f;
			}
		}

		if(splitscreenRankingItem.gameObject.activeSelf) {
			splitscreenRankingItem.staticText=player.info.score.ToString();
		}
		else {
			// This sorts in ascending order, and the Reverse below flips it. The result puts the
			// highest score first. On equal scores, local players come before remote ones, then
			// nicknames run in descending order, then later entries in the player list come first.
			playerRankingItems.Sort((x,y) => {
				if(x.player.info.score==y.player.info.score) {
					if(x.player.isLocal!=y.player.isLocal) {
						return (x.player.isLocal)?1:-1;
					}
					else if(x.player.info.nickname==y.player.info.nickname) {
						return Game.playerManager.players.IndexOf(x.player).CompareTo(Game.playerManager.players.IndexOf(y.player));
					}
					else {
						return x.player.info.nickname.CompareTo(y.player.info.nickname);
					}
				}
				else {
					return x.player.info.score.CompareTo(y.player.info.score);
				}
			});
			playerRankingItems.Reverse();
			for(int i=0;i<playerRankingItems.Count;i++) {
				// Rows are stacked 42 pixels apart from a 6-pixel offset, so the third row (i=2)
				// sits at 6+84=90 pixels before PixelVectorToGUI converts it.
				playerRankingItems[i].transform.localPosition=GUICamera.PixelVectorToGUI(new Vector3(0,6+(42*i),0));
			}
		}

		// While the server waits for players or is starting, its status takes the small message
		// slot and overrides any player message.
		if(Game.network.serverStatus==NetworkManager.ServerStatus.WaitingForPlayers || Game.network.serverStatus==NetworkManager.ServerStatus.Starting) {
			infoMessageNormal.gameObject.SetActiveWithCheck(false);
			infoMessageSmall.gameObject.SetActiveWithCheck(true);

			if(Game.network.serverStatus==NetworkManager.ServerStatus.WaitingForPlayers) {
				infoMessageSmall.stringId="race/serverstatus/waitingforplayers";
			}
			if(Game.network.serverStatus==NetworkManager.ServerStatus.Starting) {
				infoMessageSmall.stringId="race/serverstatus/starting";
			}
		}
		else if(player.msg.currentMessage) {
			// A player message goes to the slot that matches its size, and the other slot is
			// hidden.
			if(player.msg.currentMessage.size==MessageList.Size.Normal) {
				infoMessageNormal.staticText=player.msg.currentMessage.text;
				infoMessageNormal.gameObject.SetActiveWithCheck(true);
				infoMessageSmall.gameObject.SetActiveWithCheck(false);
			}
			else {
				infoMessageSmall.staticText=player.msg.currentMessage.text;
				infoMessageNormal.gameObject.SetActiveWithCheck(false);
				infoMessageSmall.gameObject.SetActiveWithCheck(true);
			}
		}
		else {
			infoMessageNormal.gameObject.SetActiveWithCheck(false);
			infoMessageSmall.gameObject.SetActiveWithCheck(false);
		}
		// The activeSelf checks read the states set just above, so a timer never shows at the same
		// time as an info message.
		if(Game.gameModeManager && Game.gameModeManager.currentMode && !infoMessageNormal.gameObject.activeSelf && !infoMessageSmall.gameObject.activeSelf) {
			string textToDisplay=null;
			// Global uses the mode's timer in the short format and needs no current message.
			// Player uses the player's own timer in the full format. Any other source leaves the
			// text null, which hides both displays.
			switch(Game.gameModeManager.currentMode.timerSource) {
				case TimerSource.Global:
					if(Game.gameModeManager.currentMode.timer && player.msg.currentMessage==null) {
						textToDisplay=StringUtils.GetTimeStringShort(Game.gameModeManager.currentMode.timer.currentTime);
					}
					break;
				case TimerSource.Player:
					textToDisplay=StringUtils.GetTimeString(player.timer.currentTime);
					break;
			}

			if(textToDisplay!=null) {
				if(Game.gameModeManager.currentMode.largeTimer) {
					timerDisplayLarge.staticText=textToDisplay;
				}
				else {
					timerDisplaySmall.staticText=textToDisplay;
				}
				// When there is text, exactly one of the two timer displays is active, chosen by
				// largeTimer.
				timerDisplayLarge.gameObject.SetActiveWithCheck(Game.gameModeManager.currentMode.largeTimer);
				timerDisplaySmall.gameObject.SetActiveWithCheck(!Game.gameModeManager.currentMode.largeTimer);
			}
			else {
				timerDisplayLarge.gameObject.SetActiveWithCheck(false);
				timerDisplaySmall.gameObject.SetActiveWithCheck(false);
			}
		}
		else {
			timerDisplayLarge.gameObject.SetActiveWithCheck(false);
			timerDisplaySmall.gameObject.SetActiveWithCheck(false);
		}

		// This runs every frame as well, so the score view follows changes in the camera count,
		// the game mode and the server status.
		UpdateScoreDisplay();
	}

	private void OnPlayerAdded(Player player) {
		// Setting transform.parent keeps the world scale, so localScale is reset to one to match
		// the container.
		GameObject newRankingItem=Instantiate(playerRankingItemPrefab) as GameObject;
		newRankingItem.transform.parent=playerRankingContainer.transform;
		newRankingItem.transform.localScale=Vector3.one;
		PlayerHUDRankingItem item=newRankingItem.GetComponent<PlayerHUDRankingItem>();
		item.player=player;
		playerRankingItems.Add(item);

		UpdateScoreDisplay();
	}
	private void OnPlayerRemoved(Player player) {
		// Only the first row for the removed player is destroyed and dropped from the list.
		for(int i=0;i<playerRankingItems.Count;i++) {
			if(playerRankingItems[i].player==player) {
				Destroy(playerRankingItems[i].gameObject);
				playerRankingItems.RemoveAt(i);
				break;
			}
		}

		UpdateScoreDisplay();
	}

	private void UpdateScoreDisplay() {
		// More than one player camera shows the split-screen score. Exactly one camera shows the
		// ranking, but only if the mode has showRanking and the server is past WaitingForPlayers.
		// With no camera manager, both views are hidden.
		splitscreenRankingItem.gameObject.SetActiveWithCheck(Display.cameraManager && Display.cameraManager.playerCameras.Count>1);
		playerRankingContainer.gameObject.SetActiveWithCheck(Display.cameraManager && Display.cameraManager.playerCameras.Count==1 && Game.gameModeManager && Game.gameModeManager.currentMode && Game.gameModeManager.currentMode.showRanking && Game.network && Game.network.serverStatus!=NetworkManager.ServerStatus.WaitingForPlayers);
	}
}
