/*
 * Builds a diplomacy tab that lists, for a chosen sorcerer lord, each rival that lord has met,
 * with its relation state and faction icon. Show fills the popup with the viewed lord and its met
 * rivals. Any popup selection change reaches OnLordChange, which rebuilds the relation rows and
 * the separators. When no rival has been met, an info message replaces the content.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class DiplomacyRelationsPanel : DiplomacyTabPanel
{
	public UIGrid relationsGrid;

	public UIGrid separatorsGrid;

	public GameObject playerRelationTemplate;

	public GameObject content;

	public UIPopupList playerSelection;

	public UISprite icon;

	public UISprite frame;

	public UILabel infoLabel;

	private void Awake()
	{
		// Subscribing here means selections set in code by Show also rebuild the grid.
		playerSelection.onSelectionChange += OnLordChange;
	}

	public void OnLordChange(string item)
	{
		// Old rows go at once, so the childCount read after Reposition counts only the new rows.
		Utils.DestroyChildrenImmidiate(relationsGrid.transform);
		WorldSorcererLord selectedLord = WorldTurnManager.Sorcerers.Find((WorldSorcererLord s) => s.Name == item);
		IconsManager.SetIcon(selectedLord, icon);
		frame.color = selectedLord.factionColor;
		foreach (AIDiplomacyStats stats in from ss in selectedLord.AIStats.diplomacyStats
			where ss.Value.everMet
			select ss.Value)
		{
			GameObject row = UnityEngine.Object.Instantiate(playerRelationTemplate);
			row.transform.parent = relationsGrid.transform;
			row.transform.localPosition = Vector3.zero;
			row.transform.localScale = Vector3.one;
			row.transform.FindChild("Name").GetComponent<UILabel>().text = stats.rival.Name;
			row.transform.FindChild("Relation").GetComponent<UILabel>().text = Localization.Localize(stats.CurrentState.ToString());
			// Red when at war, white for PEACE or TRUCE, green for any other state.
			row.transform.FindChild("Relation").GetComponent<UILabel>().color = ((!stats.AtWar) ? ((stats.CurrentState == AIRelationsState.PEACE || stats.CurrentState == AIRelationsState.TRUCE) ? Color.white : Color.green) : Color.red);
			IconsManager.SetIcon(stats.rival, row.transform.FindChild("PlayerIcon").FindChild("Icon").GetComponent<UISprite>());
			row.transform.FindChild("PlayerIcon").FindChild("Frame").GetComponent<UISprite>()
				.color = stats.rival.factionColor;
			// The casting indicator needs both a positive flags[14] on the selected lord and a
			// spell the rival is currently casting.
			if (selectedLord.flags[14] > 0 && stats.rival.currentlyCastSpell != null)
			{
				row.transform.Find("Casting").gameObject.SetActive(true);
				row.transform.Find("Casting").gameObject.GetComponent<RelationCastingItem>().spell = stats.rival.currentlyCastSpell;
				IconsManager.SetIcon((GeneralSpell)stats.rival.currentlyCastSpell, row.transform.Find("Casting/Icon").GetComponent<UISprite>());
			}
		}
		relationsGrid.Reposition();
		// Worked example: 6 rows give (6-2)/2 = 2 separators. With 0 to 3 rows the result is 0 or
		// negative, so none show. The separators grid must hold at least this many children.
		int separatorCount = (relationsGrid.transform.childCount - 2) / 2;
		foreach (Transform separator in separatorsGrid.transform)
		{
			separator.gameObject.SetActive(false);
		}
		for (int i = 0; i < separatorCount; i++)
		{
			separatorsGrid.transform.GetChild(i).gameObject.SetActive(true);
		}
		separatorsGrid.Reposition();
	}

	public override void Show(WorldSorcererLord lord)
	{
		base.gameObject.SetActive(true);
		content.SetActive(true);
		infoLabel.text = string.Empty;
		playerSelection.items = new List<string>();
		playerSelection.items.Add(lord.Name);
		foreach (WorldSorcererLord rival in from ll in lord.AIStats.diplomacyStats
			where ll.Value.everMet
			select ll.Key)
		{
			playerSelection.items.Add(rival.Name);
		}
		// A count above one means at least one met rival besides the lord itself.
		if (playerSelection.items.Count > 1)
		{
			// Assigning a different selection fires the handler from Awake. When it already
			// matches, the rows are rebuilt by calling the handler directly.
			if (playerSelection.selection != lord.Name)
			{
				playerSelection.selection = lord.Name;
			}
			else
			{
				OnLordChange(lord.Name);
			}
		}
		else
		{
			infoLabel.text = Localization.Localize("dipNoLords");
			content.SetActive(false);
		}
	}

	public override void ResetTab()
	{
	}

	public override void Hide()
	{
		base.gameObject.SetActive(false);
	}
}
