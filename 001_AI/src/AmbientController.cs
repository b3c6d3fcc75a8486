/*
 * Drives the world map's ambient sound by moving two MasterAudio groups, a soft channel and a
 * solid channel, toward target volumes chosen for the plane under control. StartAmbients plays
 * every ambient group once, attached to this transform, so switching ambience afterwards is done
 * only through group volumes. Refresh picks the group names and targets for
 * WorldMapControl.controledPlane, and Update steps the live volumes toward those targets each
 * frame. Every static method works through the instance set in Awake.
 */
using UnityEngine;
using System.Collections.Generic;

public class AmbientController : MonoBehaviour
{
    /// <summary>
    /// Set in Awake. Refresh and Silence do nothing while it is null, but StartAmbients uses it
    /// directly.
    /// </summary>
    public static AmbientController instance = null;

    /// <summary>
    /// Stays null until the first Refresh assigns an empty list. Update draws nothing while it is
    /// null.
    /// </summary>
    public static List<AmbientSource> sources;

    /// <summary>
    /// Used only as the divisor of the target volume in Refresh: the default 15 gives a target of
    /// sqrt(30)/15, about 0.365.
    /// </summary>
    public float maxCameraDistance = 15;
    /// <summary>
    /// Applied per frame, not per second. With the default 1 and a target below 1, a group reaches
    /// its target in a single frame, because the overshoot is clamped.
    /// </summary>
    public float fadeStep = 1;

    private float targetVolumeSolid;
    private float targetVolumeSoft;

    private string currentSolidAmbient = "amb_wind_trees";
    private string currentSoftAmbient = "amb_sea";
    private PlaneType currentPlane;


    void Awake()
    {
        instance = this;
    }


	// Use this for initialization
	void Start () 
    {
	}
	
	// Update is called once per frame
	void Update () 
    {

        if (sources != null)
        {
            foreach (var source in sources)
            {
                // Scene-view debug lines run from each source to the controller: blue for
                // SoftGround sources, red for any other type.
                Debug.DrawLine(source.gameObject.transform.position, instance.transform.position, source.type == AmbientType.SoftGround ? Color.blue : Color.red);
            }
        }


        // Sound Transitions
        float vol;
        if (instance.currentSoftAmbient != string.Empty)
        {
            // Each channel moves by fadeStep and is clamped when a step passes the target. For
            // example, from 0.2 toward 0.365 with a step of 0.1 it goes to 0.3, then to 0.4, which
            // is clamped to 0.365.
            vol = MasterAudio.GetGroupVolume(currentSoftAmbient);

            if (vol > targetVolumeSoft)
            {
                MasterAudio.SetGroupVolume(currentSoftAmbient, vol - fadeStep);
                if (MasterAudio.GetGroupVolume(currentSoftAmbient) < targetVolumeSoft)
                {
                    MasterAudio.SetGroupVolume(currentSoftAmbient, targetVolumeSoft);
                }
            }
            else if (vol < targetVolumeSoft)
            {
                MasterAudio.SetGroupVolume(currentSoftAmbient, vol + fadeStep);
                if (MasterAudio.GetGroupVolume(currentSoftAmbient) > targetVolumeSoft)
                {
                    MasterAudio.SetGroupVolume(currentSoftAmbient, targetVolumeSoft);
                }
            }
        }

        // On EARTH both names refer to the same group, so that group is stepped twice per frame
        // and can move by up to twice fadeStep.
        if (instance.currentSolidAmbient != string.Empty)
        {
            vol = MasterAudio.GetGroupVolume(currentSolidAmbient);

            if (vol > targetVolumeSolid)
            {
                MasterAudio.SetGroupVolume(currentSolidAmbient, vol - fadeStep);
                if (MasterAudio.GetGroupVolume(currentSolidAmbient) < targetVolumeSolid)
                {
                    MasterAudio.SetGroupVolume(currentSolidAmbient, targetVolumeSolid);
                }
            }
            else if (vol < targetVolumeSolid)
            {
                MasterAudio.SetGroupVolume(currentSolidAmbient, vol + fadeStep);
                if (MasterAudio.GetGroupVolume(currentSolidAmbient) > targetVolumeSolid)
                {
                    MasterAudio.SetGroupVolume(currentSolidAmbient, targetVolumeSolid);
                }
            }
        }
    }

    public static void Refresh()
    {
        if (instance != null)
        {
            List<AmbientSource> newSources = new List<AmbientSource>();

            WorldPlaneData planeData = WorldMapControl.controledPlane;

            // Zeroing the outgoing groups cuts the old plane's ambience at once. The new groups
            // rise from their current volume in Update.
            if (instance.currentPlane != planeData.type)
            {
                if (instance.currentSoftAmbient != string.Empty)
                {
                    MasterAudio.SetGroupVolume(instance.currentSoftAmbient, 0);
                }
                if (instance.currentSolidAmbient != string.Empty)
                {
                    MasterAudio.SetGroupVolume(instance.currentSolidAmbient, 0);
                }
                instance.currentPlane = planeData.type;
            }

            // SHADOW and FIRE leave the solid channel empty. Unlisted planes fall back to the same
            // pair as PRIME, which is also the initial pair.
            switch (planeData.type)
            {
                case PlaneType.PRIME:
                    instance.currentSoftAmbient = "amb_sea";
                    instance.currentSolidAmbient = "amb_wind_trees";
                    break;
                case PlaneType.PARADISE:
                    instance.currentSoftAmbient = "amb_sea_Paradise";
                    instance.currentSolidAmbient = "amb_trees_Paradise";
                    break;
                case PlaneType.EARTH:
                    instance.currentSoftAmbient = "amb_land_Earth";
                    instance.currentSolidAmbient = "amb_land_Earth";
                    break;
                case PlaneType.AIR:
                    instance.currentSoftAmbient = "amb_Air";
                    instance.currentSolidAmbient = "amb_wind_trees_2";
                    break;
                case PlaneType.SHADOW:
                    instance.currentSoftAmbient = "amb_sea_Shadow";
                    instance.currentSolidAmbient = string.Empty;
                    break;
                case PlaneType.FIRE:
                    instance.currentSoftAmbient = "amb_lava_Fire";
                    instance.currentSolidAmbient = string.Empty;
                    break;
                default:
                    instance.currentSoftAmbient = "amb_sea";
                    instance.currentSolidAmbient = "amb_wind_trees";
                    break;
            }

            if (sources == null)
            {
                sources = newSources;
            }


            if (instance.currentSoftAmbient != string.Empty)
            {
                // The two factors of 100 cancel, so both targets equal sqrt(30) /
                // maxCameraDistance. An empty channel keeps its old target, which Update ignores.
                instance.targetVolumeSoft = Mathf.Sqrt(30) * 100f / instance.maxCameraDistance / 100f;
            }
            if (instance.currentSolidAmbient != string.Empty)
            {
                instance.targetVolumeSolid = Mathf.Sqrt(30) * 100f / instance.maxCameraDistance / 100f;

            }
        }
    }


    /// <summary>
    /// Only the volumes are zeroed and the targets stay as they are, so the following Update frames
    /// step the groups back toward those targets.
    /// </summary>
    public static void Silence()
    {
        if (instance != null)
        {
            if (instance.currentSoftAmbient != string.Empty)
            {
                MasterAudio.SetGroupVolume(instance.currentSoftAmbient, 0);
            }
            if (instance.currentSolidAmbient != string.Empty)
            {
                MasterAudio.SetGroupVolume(instance.currentSolidAmbient, 0);
            }
        }
    }

    public static void StartAmbients()
    {
        // Refresh runs first so that names and targets are set before any sound starts. All nine
        // groups are played, including those not current for this plane.
        Refresh();
        MasterAudio.PlaySound3DFollowTransform("amb_Air", instance.transform);
        MasterAudio.PlaySound3DFollowTransform("amb_land_Earth", instance.transform);
        MasterAudio.PlaySound3DFollowTransform("amb_lava_Fire", instance.transform);
        MasterAudio.PlaySound3DFollowTransform("amb_sea", instance.transform);
        MasterAudio.PlaySound3DFollowTransform("amb_sea_Paradise", instance.transform);
        MasterAudio.PlaySound3DFollowTransform("amb_sea_Shadow", instance.transform);
        MasterAudio.PlaySound3DFollowTransform("amb_trees_Paradise", instance.transform);
        MasterAudio.PlaySound3DFollowTransform("amb_wind_trees", instance.transform);
        MasterAudio.PlaySound3DFollowTransform("amb_wind_trees_2", instance.transform);
    }
}
