/*
 * Collects chat messages in a list that other code reads through messages. When connected, Send
 * broadcasts an RPC to all peers including this one, and each receiver stores the text with the
 * RPC sender; offline, the text is stored directly with the local player as sender.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class ChatManager : uLink.MonoBehaviour {

	public class ChatMessage {
		public string text = String.Empty;
		public uLink.NetworkPlayer sender;
		public DateTime timestamp;
		
		public ChatMessage(string text, uLink.NetworkPlayer sender) {
			this.text = text;
			this.sender = sender;
			// The timestamp is this peer's local time at receipt.
			this.timestamp = DateTime.Now;
		}
	}

	public List<ChatMessage> messages { get; private set; }

	void Start() {
		messages = new List<ChatMessage>();
	}

	void uLink_OnPlayerConnected(uLink.NetworkPlayer player) {

	}

	public void Send(string text) {
		if(uLink.Network.peerType == uLink.NetworkPeerType.Disconnected) {
			Send_Local(text);
		} else {
			networkView.RPC("Send_RPC", uLink.RPCMode.All, text);
		}
	}

	[RPC]
	void Send_RPC(string text, uLink.NetworkMessageInfo info) {
		ChatMessage msg = new ChatMessage(text, info.sender);
		messages.Add(msg);
	}

	void Send_Local(string text) {
		ChatMessage msg = new ChatMessage(text, uLink.Network.player);
		messages.Add(msg);
	}
}
