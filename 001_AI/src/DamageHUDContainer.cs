/*
 * Animates one floating damage readout: it raises the first child and, after a delay, fades every
 * element and destroys itself.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DamageHUDContainer : MonoBehaviour {

	public float timeToFadeout;
	public float alphaChange;
	public List<DamageHUDElement> elements;
	public float maxYOffset;
	public float yStep;

	/// <summary>
	/// Raise and the timed fade run concurrently on this container; fading starts timeToFadeout
	/// seconds after raising starts.
	/// </summary>
	public IEnumerator AnimationMain(GameObject parent){
		StartCoroutine(AnimationRaise(parent));
		yield return new WaitForSeconds(timeToFadeout);
		StartCoroutine(AnimationFadeout());
	}

	/// <summary>
	/// Lowers alpha by alphaChange each frame until the counter drops below zero, so a positive
	/// step is needed. Example: with a step of 0.25 the loop runs five frames and then destroys the
	/// container.
	/// </summary>
	public IEnumerator AnimationFadeout(){
		var alphaToGo = 1f;
		while(alphaToGo>=0){
			alphaToGo -= alphaChange;
			foreach(var dhe in elements){
				dhe.sprite.alpha -= alphaChange;
				dhe.label.alpha -= alphaChange;
			}
			yield return null;
		}
		Destroy(this.gameObject);
	}

	/// <summary>
	/// Moves the child up yStep per frame while toMove is at least 0.1. Example: maxYOffset 30 and
	/// yStep 5 gives six steps, 30 in total. It stops early if the container has no children.
	/// </summary>
	public IEnumerator AnimationRaise(GameObject obj){
		if (transform.childCount == 0){
			yield break;
		}
		var toMove = maxYOffset;
		var childTransform = obj.transform.GetChild(0);
		while(toMove>=0.1f){
			if (transform.childCount<=0){
				yield break;
			}
			childTransform.localPosition = new Vector3( childTransform.localPosition.x, childTransform.localPosition.y + yStep, childTransform.localPosition.z); 
			toMove -= yStep;
			yield return null;
		}
		yield break;
	}
}
