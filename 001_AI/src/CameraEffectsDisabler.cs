/*
 * Sets the enabled state of up to five image-effect components on one object from static flags in
 * Settings, skipping any component the object lacks. Start does this once for its own object, and
 * RefreshPostprocessing repeats the same mapping for any given object after the flags change.
 */
using UnityEngine;
using UnityStandardAssets.ImageEffects;

public class CameraEffectsDisabler : MonoBehaviour
{
    /// <summary>
    /// Runs once when the component starts, so later changes to Settings are not picked up here.
    /// </summary>
    void Start()
    {
        if (this.gameObject.GetComponent<Glow11.Glow11>() != null)
        {
            gameObject.GetComponent<Glow11.Glow11>().enabled = Settings.glowEnabled;
        }

        if (this.gameObject.GetComponent<ScreenSpaceAmbientOcclusion>() != null)
        {
            gameObject.GetComponent<ScreenSpaceAmbientOcclusion>().enabled = Settings.sSAOccEnabled;
        }

        if (this.gameObject.GetComponent<ScreenSpaceAmbientObscurance>() != null)
        {
            gameObject.GetComponent<ScreenSpaceAmbientObscurance>().enabled = Settings.sSAObsEnabled;
        }

        if (this.gameObject.GetComponent<Bloom>() != null)
        {
            gameObject.GetComponent<Bloom>().enabled = Settings.bloomEnabled;
        }

        // Bloom and BloomAndFlares read the same flag, so they are switched together.
        if (this.gameObject.GetComponent<BloomAndFlares>() != null)
        {
            gameObject.GetComponent<BloomAndFlares>().enabled = Settings.bloomEnabled;
        }
    }

    /// <summary>
    /// Expects a non-null object, since GetComponent is called on it directly.
    /// </summary>
    public static void RefreshPostprocessing(GameObject cam)
    {
        if (cam.GetComponent<Glow11.Glow11>() != null)
        {
            cam.GetComponent<Glow11.Glow11>().enabled = Settings.glowEnabled;
        }

        if (cam.GetComponent<ScreenSpaceAmbientOcclusion>() != null)
        {
            cam.GetComponent<ScreenSpaceAmbientOcclusion>().enabled = Settings.sSAOccEnabled;
        }

        if (cam.GetComponent<ScreenSpaceAmbientObscurance>() != null)
        {
            cam.GetComponent<ScreenSpaceAmbientObscurance>().enabled = Settings.sSAObsEnabled;
        }

        if (cam.GetComponent<Bloom>() != null)
        {
            cam.GetComponent<Bloom>().enabled = Settings.bloomEnabled;
        }

        if (cam.GetComponent<BloomAndFlares>() != null)
        {
            cam.GetComponent<BloomAndFlares>().enabled = Settings.bloomEnabled;
        }
    }
}
