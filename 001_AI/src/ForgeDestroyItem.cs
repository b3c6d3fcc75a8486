/*
 * Drop target for the forge. A dragged forge item prompts a yes/no window, and on yes becomes mana
 * crystals worth a quarter of its value. Dragged slots, and items the player keeps, go back to the
 * cacher.
 */
using UnityEngine;
using System.Collections;

public class ForgeDestroyItem : MonoBehaviour {

	public ForgeItemsCacher cacher;
	
	void OnDrop(GameObject obj) {
		ItemsDragableItemForge idi = obj.GetComponent<ItemsDragableItemForge>();
		if (idi != null) {
			StartCoroutine(Confirmer(idi));
			return;
		}	

		if (obj.GetComponent<ItemsDragableSlotForge>() != null) {
			cacher.OnDrop(obj);
		}
	}

	IEnumerator Confirmer(ItemsDragableItemForge idi) {
		if (idi == null || (idi != null && idi.item == null)) {
			yield break;
		}

		if (idi.item.IsEquiped) {
			yield break;
		}

		// Waits until the window closes. The quarter value is truncated, so an itemValue of 10
		// gives 2 crystals.
		yield return StartCoroutine(SimpleWindowsSpawner.SpawnSimpleWindow(0, SimpleWindowType.YES_NO, Vector2.one / 2, string.Format(Localization.Localize("forge_destroyItem"), (int)(idi.item.itemValue * 0.25f))));

		if (SimpleWindowsSpawner.lastAction == SimpleWindowResult.YES) {
			((WorldSorcererLord)WorldTurnManager.currentFaction).manaCrystals += (int)(idi.item.itemValue * 0.25f);
			((WorldSorcererLord)WorldTurnManager.currentFaction).items.Remove(idi.item);
			cacher.OnDrop(idi.gameObject);
			WorldGUI.equipmentPanel.FillItems(0);
		} else {
			cacher.OnDrop(idi.gameObject);
		}
	}
}
