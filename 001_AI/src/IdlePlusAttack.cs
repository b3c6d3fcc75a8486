/*
 * Places the object on the active terrain at start, then plays idle01. Each time a random interval
 * between idleMinTime and idleMaxTime passes, it cross-fades to a randomly chosen idle or attack
 * clip.
 */
using System;
using UnityEngine;

public class IdlePlusAttack : MonoBehaviour
{
  public float idleMinTime;
  public float idleMaxTime;
  private float idleTimer;
  private float elapsedTime;
  private Animation myAnimation;

  public IdlePlusAttack()
  {
  }

  /// <summary>
  /// Looks up the Animation component once and caches it for later calls.
  /// </summary>
  public Animation MyAnimation
  {
    get
    {
      if (this.myAnimation == null)
        this.myAnimation = this.GetComponent<Animation>();
      return this.myAnimation;
    }
  }

  private void Start()
  {
    Vector3 position = this.transform.position;
    // SampleHeight is relative to the terrain, so the terrain's own world y is added back.
    position.y = Terrain.activeTerrain.SampleHeight(position) + Terrain.activeTerrain.transform.position.y;
    this.transform.position = position;
    this.MyAnimation.Play("idle01");
    this.idleTimer = UnityEngine.Random.Range(this.idleMinTime, this.idleMaxTime);
  }

  private void Update()
  {
    this.elapsedTime += Time.deltaTime;
    if (this.elapsedTime < this.idleTimer)
      return;
    this.idleTimer = UnityEngine.Random.Range(this.idleMinTime, this.idleMaxTime);
    this.elapsedTime = 0.0f;
    // The timer has already restarted, so if a non-idle clip such as attack01 is still playing,
    // this turn is skipped rather than cut short.
    if (this.MyAnimation.isPlaying && !this.MyAnimation.IsPlaying("idle01") && !this.MyAnimation.IsPlaying("idle02"))
      return;
    // Values below 0.5 give idle01. Values of 0.7 and up give an attack followed by idle01. Values
    // between give idle02, or the attack when the clip is missing.
    float num = UnityEngine.Random.value;
    if (num < 0.5f)
    {
      this.MyAnimation.CrossFade("idle01");
    }
    else
    {
      if (num >= 0.7f)
      {
        this.MyAnimation.CrossFade("attack01");
        this.MyAnimation.CrossFadeQueued("idle01");
        return;
      }
      if (this.MyAnimation["idle02"] != null)
      {
        this.MyAnimation.CrossFade("idle02");
      }
      else
      {
        this.MyAnimation.CrossFade("attack01");
        this.MyAnimation.CrossFadeQueued("idle01");
      }
    }
  }
}
