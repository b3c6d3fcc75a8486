/*
 * Activates the battle scene's objects, loads mana pools and refreshes the mana bar. It then waits
 * until BattleGlobal reports ready before enabling the continue button.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

public class PreLoader : MonoBehaviour {

	public Terrain terrain;
	public BattleGlobal bGlobal;
	public BattleGUI bGUI;
	public static UIButton continueButton;

	public GameObject enviro;

	public GameObject spawnPoint;
	DateTime time;

	public GameObject markSpotlight;
	public GameObject perspectiveCamera;
	public GameObject orthoCamera;
	public GameObject weather;
	public GameObject grid;
	
	void Start () {
		
	}

	void Awake(){
		StartCoroutine(Loader());
	}
	
	public IEnumerator Loader () {

		terrain.gameObject.SetActive(true);
		
		enviro.SetActive(true);
		
		perspectiveCamera.SetActive(true);
		
		orthoCamera.SetActive(true);
		
		markSpotlight.SetActive(true);

		spawnPoint.SetActive(true);
		
		bGUI.gameObject.SetActive(true);
		
		bGlobal.gameObject.SetActive(true);
		
		weather.SetActive(true);
		
		grid.SetActive(true);

		// Called only after every scene object above has been activated, all within Awake and
		// before the coroutine's first yield.
		BattleGlobal.me.LoadManaPools();
		BattleGUI.UpdateManabar();

		// Polls the static flag every 0.1 seconds.
		while (!BattleGlobal.everythingReady){
			yield return new WaitForSeconds(0.1f);
		}

		// The static button must be assigned before this point.
		continueButton.isEnabled = true;
		
		yield break;
	}
}
