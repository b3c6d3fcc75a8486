/*
 * Window listing portraits of the sorcerer lords the current faction has met, so that one can be
 * picked as a target. OpenWindow clears the selection and rebuilds the portraits. Each portrait's
 * click calls Select, which keeps lastTemplate and lordPicked in step with the single highlighted
 * entry.
 */
using UnityEngine;
using System.Collections;

public class TargetLordPanel : GenericGUIWindow {

	public UIGrid portraitsGrid;
	public bool lordPicked;
	public TargetLordTemplate lastTemplate;
	public TargetLordTemplate spawnTemplate;

	public override void OpenWindow(){
		base.OpenWindow();
		gameObject.SetActive(true);
		lastTemplate = null;
		lordPicked = false;
		SpawnPortraits();
	}
	public override void CloseWindow(){
		base.CloseWindow ();
		gameObject.SetActive(false);
	}
	public void SpawnPortraits(){
		Utils.DestroyChildrenImmidiate(portraitsGrid.transform);
		ArrayList knownLords = new ArrayList();
		// Assumes the current faction is a WorldSorcererLord. Only met factions that are sorcerers
		// are kept.
		foreach(var pair in (WorldTurnManager.currentFaction as WorldSorcererLord).AIStats.diplomacyStats){
			if(pair.Value.everMet && pair.Key.IsSorcerer){
				knownLords.Add(pair.Key as WorldSorcererLord);
			}
		}
		foreach(WorldSorcererLord lord in knownLords){
			var template = (TargetLordTemplate)GameObject.Instantiate(spawnTemplate);
			IconsManager.SetIcon(lord, template.icon);
			template.lord = lord;
			template.transform.parent = portraitsGrid.transform;
			template.transform.localScale = Vector3.one;
			template.transform.localPosition = Vector3.zero;
			template.nameLabel.text = Localization.Localize("lord_" + lord.template.id + "_name");
		}
		portraitsGrid.repositionNow = true;
		// With no known lord there is nothing to target, so the current spell is cleared and the
		// window closes.
		if(knownLords.Count == 0){
			WorldGlobal.currentSpell = null;
			CloseWindow();
		}
	}
	public void Select(TargetLordTemplate template){
		// Clicking the highlighted portrait again unselects it, and clicking another portrait
		// moves the highlight to it.
		if(lastTemplate != null){
			if(lastTemplate == template){
				lastTemplate.selected.enabled = false;
				lordPicked = false;
				lastTemplate = null;
			}
			else{
				lordPicked = true;
				lastTemplate.selected.enabled = false;
				template.selected.enabled = true;
				lastTemplate = template;
			}
		}
		else{
			lordPicked = true;
			lastTemplate = template;
			template.selected.enabled = true;
		}
	}
}
