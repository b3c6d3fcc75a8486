/*
 * Helpers for a particle-system object: it seeds the system on Awake and can restart child systems
 * and randomize yaw and local XY position on Start. On Update it can destroy the object once its
 * particles die and restart a stopped system at random intervals. It also toggles companion
 * objects with delays as the system stops and restarts.
 */
using UnityEngine;
using System.Collections;

public class ShurikenUtils : MonoBehaviour
{
	
	public bool autoDestroy;
	public bool autoResume;
	public float autoResumeTime;
	private float startTime;
	public bool randomYrot;
	public bool randomXYpos;
	public Vector2 randomXYmult;
	public bool turnOffWhenNotPlay;
	public GameObject[] turnedOffObjects;
	public float turnOffDelay;
	public float turnOnDelay;
	public int seed;
	public bool playAllChildren;

	private ParticleSystem myParticleSystem;

	/// <summary>
	/// Caches the attached ParticleSystem on first read.
	/// </summary>
	public ParticleSystem MyParticleSystem
	{
		get
		{
			if (myParticleSystem == null)
			{
				myParticleSystem = GetComponent<ParticleSystem>();
			}
			return myParticleSystem;
		}
	}
	
	void Awake()
	{
		if ((bool)MyParticleSystem)
        MyParticleSystem.randomSeed = (uint)seed;
	}

	void Start()
	{
		if (playAllChildren)
		{
			foreach (Transform child in transform)
			{
				ParticleSystem myPS = child.GetComponent<ParticleSystem>();
				if (myPS != null)
				{
					myPS.Clear();
					// Clearing and pre-simulating 0.1 s before Play starts each child slightly
					// advanced instead of empty.
					myPS.Simulate(0.1f);
					myPS.Play();
				}
			}
		}

		startTime = Time.time;
		if (randomYrot)
		{
			transform.localRotation = Quaternion.Euler(transform.localRotation.eulerAngles.x, Random.Range (0, 360),transform.localRotation.eulerAngles.z);
		}
		if (randomXYpos)
		{
			Vector2 randCircle = Random.insideUnitCircle;
			// Local z is reset to 0, and x and y fall within an ellipse scaled by randomXYmult.
			transform.localPosition = new Vector3(randCircle.x * randomXYmult.x, randCircle.y * randomXYmult.y, 0);
		}
	}

	void Update()
	{
		if (autoDestroy && !transform.GetComponent<ParticleSystem>().IsAlive())
		{
			Destroy(gameObject,0.1f);
		}

		// Every autoResumeTime seconds, a stopped system has a 40% chance to restart; the timer
		// resets whether or not it does.
		if (autoResume && Time.time - startTime > autoResumeTime)
		{
			if (!MyParticleSystem.isPlaying && Random.value < 0.4f)
			{
				MyParticleSystem.Play();
				if (turnOffWhenNotPlay)
				{
					foreach(GameObject turnedOff in turnedOffObjects)
					{
						StartCoroutine(SetObjectActive(turnedOff, true));
					}
				}
			}
			startTime = Time.time;
		}

		if (turnOffWhenNotPlay && MyParticleSystem.isStopped)
		{
			foreach(GameObject turnedOffObject in turnedOffObjects)
			{
			    // Only objects that are still active get a deactivation coroutine queued.
			    if (turnedOffObject.activeSelf)
				{
					StartCoroutine(SetObjectActive(turnedOffObject, false));
				}
			}
		}
	}

	private IEnumerator SetObjectActive(GameObject go, bool a)
	{
		yield return new WaitForSeconds(a ?  turnOnDelay : turnOffDelay);
		go.SetActive(a);
	}
}
