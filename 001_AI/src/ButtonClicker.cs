using UnityEngine;

/// <summary>
/// Click sound of a GUI button: while enabled, a click plays the sound through MasterAudio.
/// </summary>
public class ButtonClicker : MonoBehaviour
{
	public string sound = string.Empty;

	void OnClick()
	{
		if (enabled && !string.IsNullOrEmpty(sound))
		{
			MasterAudio.PlaySoundAndForget(sound);
		}
	}
}
