/*
 * Runs the client side of the collector mode, where players race to grab a goal and then drive
 * through the track gate to score. CollectorGameModeServer changes scores and calls Score, either
 * directly or through Score_RPC, to show per-player messages and play the score sound. Update
 * points each local player's compass at the latest goal and shows the timer in the last minute.
 * OnServerEvent waits for the switch to GameStateServerEndGame and then announces a tie, a win or
 * the winner's name.
 */
using UnityEngine;
using uLink;
using Network = uLink.Network;
using NetworkPeerType = uLink.NetworkPeerType;
using NetworkView = uLink.NetworkView;
using NetworkViewID = uLink.NetworkViewID;

// Collector game mode
// Reach a certain number of collectables in the shortest amount of time
// Can be played until a maximum number of game seconds or until a wanted number of points

public class CollectorGameMode : GameMode
{
    public GameObject goalPrefab;

    public AudioClip scoreSound;

	/// <summary>
	/// Points that end the match: CollectorGameModeServer.Score switches to the end state once a
	/// player's score reaches this value.
	/// </summary>
	internal int maxPoints = 3;

	void Awake()
	{
		serverClass = typeof(CollectorGameModeServer);
	}
	
	void Start()
	{
		timer.startTime = 300;

		Game.stateManager.OnServerEvent += OnServerEvent;
	}
	
	void OnDestroy()
	{
		if(Game.stateManager)
			Game.stateManager.OnServerEvent -= OnServerEvent;
	}

	void Update()
	{
		// A player is steered toward the goal only while they have a vehicle, a goal exists and
		// their collector is not active; holders of the goal get no target, because their next
		// stop is the gate.
		foreach(Player player in Game.playerManager.localPlayers)
		{
			if(player.vehicle && GameMode.lastSpawnedTarget && !player.vehicle.GetComponent<VehicleCollector>().collectorActivated )
			{
				player.gameModeCompassTarget = GameMode.lastSpawnedTarget;
			}
			else
			{
				player.gameModeCompassTarget = null;
			}
		}

        // The timer shows globally only in the last minute, for example at 59 seconds left but not
        // at 60.
        if(timer.currentTime<60)
        {
            timerSource = TimerSource.Global;
        }
        else
        {
            timerSource = TimerSource.None;
        }

	}

    void OnServerEvent(StateEvent evt)
    {
        // Reacts only to a state change whose content is the end-game state's type name.
        if(evt.type==StateEventType.StateChange && evt.content.Equals(typeof(GameStateServerEndGame).ToString()))
        {
           var ranking = Game.playerManager.GetRanking();
           

            foreach (Player player in Game.playerManager.localPlayers)
            {
                // Equal top scores count as a tie for every local player, whoever holds rank zero.
                if (ranking.Count >= 2 && ranking[0].info.score == ranking[1].info.score)
                {
                    player.msg.ShowMessage(Localization.Get("gamemode/default/tie"), 5, MessageList.Size.Normal);
                }
                else if (player == ranking[0])
                {
                    player.msg.ShowMessage(Localization.Get("gamemode/default/you_win"), 5, MessageList.Size.Normal);
                }
                else if(Network.peerType!= NetworkPeerType.Disconnected)
                {
                    player.msg.ShowMessage(string.Format(Localization.Get("gamemode/default/player_wins?name"), ranking[0].info.nickname), 5, MessageList.Size.Normal);
                }
            }

        }
        
    }
	
	
	public override float GetProgress() {
		// The timer counts down, so progress rises from 0 to 1: with startTime 300 and currentTime
		// 75, InverseLerp gives (75-300)/(0-300) = 0.75.
		return Mathf.InverseLerp(timer.startTime, 0, timer.currentTime);
	}
	
	public override float GetMaxScore()
	{
		return maxPoints;
	}

    [RPC]
    void Score_RPC(NetworkViewID viewId)
    {
		// Resolves the sent view ID back to the player object it belongs to.
		Score(NetworkView.Find(viewId).GetComponent<Player>());
    }
	
    public void Score(Player scoringPlayer)
    {
        Debug.Log(Console.Format(ConsoleMessageType.Game,
			"Player "+scoringPlayer.info.nickname+"  scores: "+scoringPlayer.info.score));
		
		// The server adds the point before calling this, so the winning point shows no score
		// message: with maxPoints 3, a score of 3 fails 3 < 3 and the end-game messages take over.
		if(scoringPlayer.info.score<maxPoints)
		{	
			foreach(Player player in Game.playerManager.localPlayers)
			{
				if(player==scoringPlayer)
				{
					player.msg.ShowMessage(Localization.Get("gamemode/default/you_score"), 3, MessageList.Size.Normal);
				}
                else if (Network.peerType != NetworkPeerType.Server )
				{

					player.msg.ShowMessage(string.Format(Localization.Get("gamemode/default/player_scores?name"), scoringPlayer.info.nickname), 3, MessageList.Size.Normal);
				}
				
				// The clip is played once for each local player in the loop.
				gameObject.PlayClip(scoreSound, 1, 1, false, true, 1, 1, 128);
				
			}
		}
    }	
}
