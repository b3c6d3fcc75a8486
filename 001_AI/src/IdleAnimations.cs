/*
 * On start, plays the idle01 clip of the attached Animation and draws a random idle time between
 * idleMinTime and idleMaxTime.
 */
using System;
using UnityEngine;

public class IdleAnimations : MonoBehaviour
{
  public float idleMinTime;
  public float idleMaxTime;
  private float idleTimer;
  private float elapsedTime;

  public IdleAnimations()
  {
  }

  private void Start()
  {
    this.GetComponent<Animation>().Play("idle01");
    this.idleTimer = UnityEngine.Random.Range(this.idleMinTime, this.idleMaxTime);
  }

  private void Update()
  {
  }
}
