using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Keeps the chat participants of the scene (each adds itself when its HUD text is ready), so
/// that text can be shown over a character's head.
/// </summary>
public class ChatManager : MonoBehaviour
{
	public static ChatManager instance;

	private List<ChatParticipant> participants = new List<ChatParticipant>();

	public void AddParticipant(ChatParticipant participant)
	{
		if (participant != null && !participants.Contains(participant))
		{
			participants.Add(participant);
		}
	}
}
