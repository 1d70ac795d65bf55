/*
 * Sets up tutorial mode. It pairs with TutorialGameModeServer and adds the tutorial type to its
 * title and subtitle ids. It also points each local player's compass at the goal and measures
 * progress against 300 seconds since Start.
 */
using UnityEngine;

public class TutorialGameMode : GameMode {
	public TutorialType tutorialType;
	public GameObject 	goalPrefab;
	internal GameObject		goal;
	
	private float		startTime;
	
	void Awake () {
		serverClass = typeof(TutorialGameModeServer);
	}
	
	void Start () {
		startTime = Time.time;
	}
	
	public override string GetTitleStringId ()
	{
		// The result is the base id, a hyphen, then the tutorial type's enum name in lowercase.
		return base.GetTitleStringId() + "-" + tutorialType.ToString().ToLower();
	}
	
	public override string GetSubtitleStringId ()
	{
		return base.GetSubtitleStringId() + "-" + tutorialType.ToString().ToLower();
	}
	
	void Update () {
		foreach (var player in Game.playerManager.localPlayers) {
			if (goal) {
				// When no goal exists, the compass target is cleared instead of left at an old
				// value.
				player.gameModeCompassTarget = goal.transform;
			} else {
				player.gameModeCompassTarget = null;
			}
		}
	}
	
	public override float GetProgress () {
		return (Time.time - startTime) / 300f;
	}
}
