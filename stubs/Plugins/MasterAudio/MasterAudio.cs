// Stands in for the MasterAudio plug-in: sound calls are accepted and remembered, volumes kept, nothing is heard.
using System.Collections.Generic;
using UnityEngine;

public class MasterAudio : MonoBehaviour {
	static readonly Dictionary<string, float> groupVolumes = new Dictionary<string, float>();
	static readonly Dictionary<string, GroupBus> buses = new Dictionary<string, GroupBus>();
	static readonly List<string> playingSounds = new List<string>();

	public static float MasterVolumeLevel = 1f;
	public static float PlaylistMasterVolume = 1f;

	/// <summary>The sound groups asked to play and not stopped since, in the order asked (one entry per play).</summary>
	public static List<string> PlayingSounds {
		get { return playingSounds; }
	}

	public static void PlaySoundAndForget(string sType, float volumePercentage = 1f, float? pitch = null, float delaySoundTime = 0f, string variationName = null) {
		playingSounds.Add(sType);
	}

	public static void PlaySound3DAndForget(string sType, Transform sourceTrans, bool attachToSource = false, float volumePercentage = 1f, float? pitch = null, float delaySoundTime = 0f, string variationName = null) {
		playingSounds.Add(sType);
	}

	public static void PlaySound3DAtTransformAndForget(string sType, Transform sourceTrans, float volumePercentage = 1f, float? pitch = null, float delaySoundTime = 0f, string variationName = null) {
		playingSounds.Add(sType);
	}

	public static void PlaySound3DFollowTransform(string sType, Transform sourceTrans, float volumePercentage = 1f, float? pitch = null, float delaySoundTime = 0f, string variationName = null) {
		playingSounds.Add(sType);
	}

	public static void StopAllOfSound(string sType) {
		playingSounds.RemoveAll(s => s == sType);
	}

	/// <summary>A group's volume; 1 until set.</summary>
	public static float GetGroupVolume(string sType) {
		float volume;
		return groupVolumes.TryGetValue(sType, out volume) ? volume : 1f;
	}

	public static void SetGroupVolume(string sType, float volumeLevel) {
		groupVolumes[sType] = volumeLevel;
	}

	/// <summary>The bus of that name, made at full volume when first asked for.</summary>
	public static GroupBus GrabBusByName(string busName) {
		GroupBus bus;
		if (!buses.TryGetValue(busName, out bus)) {
			bus = new GroupBus(busName);
			buses[busName] = bus;
		}
		return bus;
	}

	public static void SetBusVolumeByName(string busName, float newVolume) {
		GrabBusByName(busName).volume = newVolume;
	}
}
