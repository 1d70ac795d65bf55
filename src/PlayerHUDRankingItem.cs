/*
 * Refreshes one ranking row every late update from its assigned player, which must be set before
 * the first update: name, score and colour. The status icon is shown only while the player's
 * vehicle has an active collector, placed 24 pixels (converted to GUI units) left of the name
 * label's left edge.
 */
using UnityEngine;

public class PlayerHUDRankingItem : MonoBehaviour {
	public Player player;
	
	public LocalizedText nameLabel;
	public LocalizedText scoreLabel;
	public tk2dBaseSprite colorIcon;
	public tk2dBaseSprite statusIcon;
	
	private float distanceToCube=24f;

	private void LateUpdate() {
		nameLabel.staticText=player.info.nickname;
		scoreLabel.staticText=player.info.score.ToString();
		statusIcon.renderer.enabled=player.vehicle && player.vehicle.GetComponent<VehicleCollector>().collectorActivated;
		if(statusIcon.renderer.enabled) {
			Vector3 newPosition=statusIcon.transform.position;
			newPosition.x=nameLabel.renderer.bounds.min.x-GUICamera.PixelsToGUI(distanceToCube);
			statusIcon.transform.position=newPosition;
		}
		colorIcon.color=player.info.color;
	}
}
