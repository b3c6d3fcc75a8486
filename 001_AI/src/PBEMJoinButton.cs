using UnityEngine;

/// <summary>
/// Join button whose look and collider follow Mode; JOIN and PLAY modes act on click.
/// </summary>
public class PBEMJoinButton : MonoBehaviour
{
	public UISprite bg;

	private PBEMJoinButton.PBEMJoinButtonMode mode;

	public PBEMJoinButton()
	{
	}

	public PBEMJoinButton.PBEMJoinButtonMode Mode
	{
		get
		{
			return this.mode;
		}
		set
		{
			this.mode = value;
			// DISABLED greys the button and turns off its collider so it gets no clicks; JOIN and
			// PLAY enable it.
			if (this.mode != PBEMJoinButton.PBEMJoinButtonMode.DISABLED)
			{
				this.bg.color = Color.white;
				base.GetComponent<Collider>().enabled = true;
			}
			else
			{
				this.bg.color = Color.gray;
				base.GetComponent<Collider>().enabled = false;
			}
		}
	}

	private void OnClick()
	{
		if (this.mode == PBEMJoinButton.PBEMJoinButtonMode.JOIN || this.mode == PBEMJoinButton.PBEMJoinButtonMode.PLAY)
		{
			// Queues a lock request for the session selected in the lobby (to join it, or to play
			// its turn); this needs a selected entry.
			Singleton<UnityPBEMClient>.Me.EnqueueAction(UnityPBEMClient.ActionType.CALL_LOCK_SESSION, new object[] { MainGUI.me.pbemLobbyPanel.selectedEntry.desc.sessionId });
		}
	}

	private void OnEnable()
	{
		// Starts disabled every time it is shown until something sets a mode.
		this.Mode = PBEMJoinButton.PBEMJoinButtonMode.DISABLED;
	}

	public enum PBEMJoinButtonMode
	{
		DISABLED,
		JOIN,
		PLAY
	}
}
