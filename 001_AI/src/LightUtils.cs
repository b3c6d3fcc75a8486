/*
 * Drives the attached Light every frame. Intensity comes from a curve sampled at sin(Time.time)
 * and scaled by intensityMult. Colour comes from a gradient sampled at seconds since start.
 */
using UnityEngine;

public class LightUtils : MonoBehaviour
{
  public AnimationCurve intensityOverTime;
  public Gradient colorOverTime;
  public bool intensity = true;
  public bool color = true;
  public float intensityMult = 1f;
  private float intensityStartTime;
  private float colorStartTime;
  private Light myLight;

  public Light MyLight
  {
    get
    {
      if (this.myLight == null)
        this.myLight = this.GetComponent<Light>();
      return this.myLight;
    }
  }

  private void Start()
  {
    this.intensityStartTime = Time.time;
    this.colorStartTime = Time.time;
  }

  private void Update()
  {
    // Sin keeps the curve input between -1 and 1, so intensity repeats every 2π seconds.
    if (this.intensity)
      this.MyLight.intensity = this.intensityOverTime.Evaluate(Mathf.Sin(Time.time)) * this.intensityMult;
    else
      this.intensityStartTime = Time.time;
    // While colour is off, its start time keeps moving, so turning it back on restarts the
    // gradient from 0.
    if (this.color)
      this.MyLight.color = this.colorOverTime.Evaluate(Time.time - this.colorStartTime);
    else
      this.colorStartTime = Time.time;
  }
}
