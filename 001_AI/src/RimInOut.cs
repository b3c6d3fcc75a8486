/*
 * Pulses the material's _AllPower value between bottomStrength and topStrength in timeStep ticks
 * until maxTime has built up. It then hands over to a per-frame fade that ends below zero.
 */
using UnityEngine;
using System.Collections;

public class RimInOut : MonoBehaviour {

	public float topStrength = 2.0f;
	public float bottomStrength = 1f;
	public float maxTime = 0f;
	
	public float speed = 1f;
	public float timeGoes = 0f;
	public float totalTime = 0f;

	public float currentStrength = 0f;
	
	public bool timeGoesUp = true;
	public bool canUpdateInOut = true;
	public bool canUpdateFadeOut = true;

	public float timeStep = .1f;

	// Use this for initialization
	void Start () {
		timeGoes = bottomStrength;
		StartCoroutine(InOut());
	}
	
	public IEnumerator InOut(){
		while (canUpdateInOut) {
			yield return new WaitForSeconds(timeStep);
			// The bounds are checked before the step, so the value overshoots by one step: with 1,
			// 2 and .1 it climbs to about 2.1 before it turns back.
			if(timeGoes > topStrength){
				timeGoesUp = false;
			}
			
			if(timeGoes < bottomStrength){
				timeGoesUp = true;
			}
			
			totalTime += timeStep;
			
			if(timeGoesUp){
				timeGoes += timeStep;
			}
			
			if(!timeGoesUp){
				timeGoes -= timeStep;
			}
			
			currentStrength = timeGoes;
			
			GetComponent<Renderer>().material.SetFloat ("_AllPower", currentStrength);

			// With maxTime left at 0, the first tick already hands over to FadeOut.
			if(totalTime >= maxTime){
				canUpdateInOut = false;
				StartCoroutine(FadeOut());
			}
			
		}
	}
	
	public IEnumerator FadeOut(){
		
		// Takes .1 off per frame, so the last value written is just under zero.
		while (currentStrength >= 0) {
			currentStrength-=.1f;
			GetComponent<Renderer>().material.SetFloat ("_AllPower", currentStrength);
			yield return null;
		}
	}
}
