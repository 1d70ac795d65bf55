using UnityEngine;

/// <summary>
/// Nickname, colour and score of a player. The server, or the offline game, sets them and sends
/// each change to everyone; a player who joins later is sent the current values.
/// </summary>
public class PlayerInfo : uLink.MonoBehaviour
{
	public string nickname { get; private set; }
	public int score { get; private set; }
	int colorIndex;

	public Color color
	{
		get { return Game.playerManager.colors[colorIndex]; }
	}

	public void SetNickname(string nickname)
	{
		SyncProperty(PlayerInfoProperty.Nickname, nickname);
	}

	/// <summary>
	/// An index into PlayerManager.colors.
	/// </summary>
	public void SetColor(int colorIndex)
	{
		SyncProperty(PlayerInfoProperty.Color, colorIndex.ToString());
	}

	public void SetScore(int score)
	{
		SyncProperty(PlayerInfoProperty.Score, score.ToString());
	}

	void uLink_OnPlayerConnected(uLink.NetworkPlayer player)
	{
		networkView.RPC("SetProperty_RPC", player, PlayerInfoProperty.Nickname, nickname);
		networkView.RPC("SetProperty_RPC", player, PlayerInfoProperty.Color, colorIndex.ToString());
		networkView.RPC("SetProperty_RPC", player, PlayerInfoProperty.Score, score.ToString());
	}

	void SyncProperty(PlayerInfoProperty property, string value)
	{
		if(uLink.Network.isServer)
			networkView.RPC("SetProperty_RPC", uLink.RPCMode.All, property, value);
		else
			SetProperty_RPC(property, value);
	}

	[UnityEngine.RPC]
	void SetProperty_RPC(PlayerInfoProperty property, string value)
	{
		switch(property)
		{
			case PlayerInfoProperty.Nickname:
				nickname = value;
				break;
			case PlayerInfoProperty.Color:
				colorIndex = int.Parse(value);
				break;
			case PlayerInfoProperty.Score:
				score = int.Parse(value);
				break;
		}
	}
}
