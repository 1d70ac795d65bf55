/*
 * Asks the lobby for a game of a given mode and returns an async request that the lobby's reply
 * resolves with a server address or an error. The request's uid travels with the RPC, and the
 * lobby's answer carries it back.
 */
using UnityEngine;
using System;
 
public class MatchmakingClient : MonoBehaviour
{
    void Start()
    {
        uLobby.Lobby.AddListener(this);
    }
 
    public AsyncRequest<string> RequestGame(GameModeType gameModeType)
    {
        Debug.Log(Console.Format(ConsoleMessageType.InstSrvr, "Request game"));
 
        AsyncRequest<string> request = AsyncRequestManager.CreateRequest<string>();
        request.requiresLobbyConnection = true;
 
        uLobby.Lobby.RPC("RequestGame_RPC", uLobby.LobbyPeer.lobby, request.uid, gameModeType);
 
        return request;
    }
 
    [RPC]
    void GameRequestSuccessful_RPC(int requestId, string address)
    {
        // The requestId is the uid that RequestGame sent, so this settles that same pending
        // request.
        AsyncRequestManager.RespondSuccess(requestId, address);
 
        Debug.Log(Console.Format(ConsoleMessageType.InstSrvr, "Game found: address={0}", address));
    }

    [RPC]
    void GameRequestFailed_RPC(int requestId)
    {
        AsyncRequestManager.RespondError(requestId, "error");
 
        Debug.Log(Console.Format(ConsoleMessageType.InstSrvr, "Game request failed"));
    }
}
