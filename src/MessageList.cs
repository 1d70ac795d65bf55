/*
 * Queues on-screen messages and shows them one at a time through the ShowNextMessage coroutine,
 * which sets currentMessage and clears it after displayTime. A new message interrupts the current
 * one.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Collections;

public class MessageList : uLink.MonoBehaviour
{
	private List<Message> messages = new List<Message>();
	
	public Message currentMessage { get; private set; }

	void Awake()
	{
	}

	IEnumerator ShowNextMessage()
	{
		currentMessage = messages[0];
		messages.RemoveAt(0);

		// With a displayTime of zero or less, the message stays current indefinitely and the queue
		// does not advance until SkipCurrentMessage, ShowMessage or ClearMessages runs.
		if (currentMessage.displayTime > 0)
		{
			yield return new WaitForSeconds(currentMessage.displayTime);
		}
		else
		{
			yield break;
		}

		currentMessage = null;

		if (messages.Count > 0)
			StartCoroutine("ShowNextMessage");
	}

	public void SkipCurrentMessage()
	{
		// The coroutine is stopped by the same string name it was started with.
		if (currentMessage)
			StopCoroutine("ShowNextMessage");

		currentMessage = null;
	}

	public void ShowMessage(string value, float time = 3, MessageList.Size size = MessageList.Size.Normal)
	{
		Message msg = new Message();
		msg.text = value;
		msg.displayTime = time;
		msg.size = size;
		
		messages.Add(msg);

		// The interrupted message is dropped, and the next one shown is messages[0], the oldest
		// still queued, which may not be the new one.
		SkipCurrentMessage();
		StartCoroutine("ShowNextMessage");
	}

	public void ClearMessages()
	{
		StopAllCoroutines();
		messages.Clear();
		currentMessage = null;
	}


	public class Message
	{
		public DateTime timeStamp;
		public MessageList.Size size;
		public string text = string.Empty;
		public float displayTime = 1.0f; // Display only for 1s
		public string image = string.Empty;

		/// <summary>
		/// Lets a Message be used directly as a condition, and it is true when the reference is
		/// non-null.
		/// </summary>
		public static implicit operator bool(Message obj)
		{
			return obj != null;
		}
	}


	public enum Size
	{
		Small,
		Normal
	}
	
}
