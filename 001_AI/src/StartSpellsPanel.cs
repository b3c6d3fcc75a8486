using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// The lord editor's start-spell picker. For each spell tier (1 to 3) the lord picks, in every
/// circle it has, one spell of each tier that the circle's level reaches. The picks are kept per
/// tier as (spell id, circle) pairs and written to the edited lord's parameters.
/// </summary>
public class StartSpellsPanel : MainGUIGenericPanel
{
	public const int TierCount = 3;

	/// <summary>Picks per tier: selectedSpells[tier - 1].</summary>
	public List<List<Pair<int, SpellCircle>>> selectedSpells = NewSelection();
	/// <summary>Spell tier shown, 1 to 3.</summary>
	public int currentTier = 1;
	/// <summary>Circle whose spells are shown.</summary>
	public SpellCircle sortedBy = SpellCircle.LIFE;
	/// <summary>Highlights of the circle tabs, indexed by the circle's value.</summary>
	public GameObject[] hovers = new GameObject[0];
	public StartSpellsHoverInfo hoverInfo;
	public UIGrid spellsGrid;
	public StartSpellsSpellButton spellButtonTemplate;
	public Transform tierButtonsParent;

	static List<List<Pair<int, SpellCircle>>> NewSelection()
	{
		var list = new List<List<Pair<int, SpellCircle>>>();
		for (int i = 0; i < TierCount; i++)
			list.Add(new List<Pair<int, SpellCircle>>());
		return list;
	}

	/// <summary>
	/// Level of a circle in the lord being edited.
	/// </summary>
	int CircleLevel(SpellCircle circle)
	{
		int[] tiers = MainGUI.me.lordCreator.tiers;
		if (tiers == null || (int)circle >= tiers.Length)
			return 0;
		return tiers[(int)circle];
	}

	List<Pair<int, SpellCircle>> TierSelection(int tier)
	{
		while (selectedSpells.Count < TierCount)
			selectedSpells.Add(new List<Pair<int, SpellCircle>>());
		return selectedSpells[Mathf.Clamp(tier, 1, TierCount) - 1];
	}

	/// <summary>
	/// Picks of a tier in a circle: one when the circle's level reaches the tier, else none.
	/// </summary>
	public int GetSpellsPerTier(int tier, SpellCircle circle)
	{
		if (circle == SpellCircle.ALL || circle == SpellCircle.ARCANE)
			return 0;
		return CircleLevel(circle) >= tier ? 1 : 0;
	}

	/// <summary>
	/// Ids of the research spells (id below 1000) of a tier that belong to a circle, strategic
	/// ones first; a new list each call.
	/// </summary>
	public List<int> GetSpells(int tier, SpellCircle circle)
	{
		List<int> result = new List<int>();
		if (SpellManager.strategicSpellDictionary != null)
		{
			foreach (StrategicSpell spell in SpellManager.strategicSpellDictionary.Values)
			{
				if (spell.id < 1000 && spell.tier == tier && spell.spellCircles != null && spell.spellCircles.Contains(circle) && !result.Contains(spell.id))
					result.Add(spell.id);
			}
		}
		if (SpellManager.tacticalSpellDictionary != null)
		{
			foreach (TacticalSpell spell in SpellManager.tacticalSpellDictionary.Values)
			{
				if (spell.id < 1000 && spell.tier == tier && spell.spellCircles != null && spell.spellCircles.Contains(circle) && !result.Contains(spell.id))
					result.Add(spell.id);
			}
		}
		return result;
	}

	/// <summary>
	/// Picks still open in the shown tier and circle.
	/// </summary>
	public int GetLeftToAssign()
	{
		return GetLeftToAssign(currentTier, sortedBy);
	}

	/// <summary>
	/// Picks still open in a tier and circle, never more than the circle has spells of that tier.
	/// </summary>
	public int GetLeftToAssign(int tier, SpellCircle circle)
	{
		int allowed = Mathf.Min(GetSpellsPerTier(tier, circle), GetSpells(tier, circle).Count);
		int picked = TierSelection(tier).Count(p => p.Second == circle);
		return Mathf.Max(0, allowed - picked);
	}

	/// <summary>
	/// 1 when the spell is picked in the shown tier and circle, 2 when it is picked elsewhere, 0
	/// when it is not picked.
	/// </summary>
	public int IsSelected(int spell)
	{
		for (int tier = 1; tier <= TierCount; tier++)
		{
			foreach (Pair<int, SpellCircle> pick in TierSelection(tier))
			{
				if (pick.First != spell)
					continue;
				return (tier == currentTier && pick.Second == sortedBy) ? 1 : 2;
			}
		}
		return 0;
	}

	/// <summary>
	/// Shows the spells of a circle: the message of the circle's tab, which holds its highlight.
	/// </summary>
	public void SortBy(GameObject tab)
	{
		sortedBy = (SpellCircle)System.Array.FindIndex(hovers, h => h.transform.parent == tab.transform);
		Refresh();
	}

	public void SelectSpell(int spell)
	{
		if (IsSelected(spell) != 0)
			return;
		TierSelection(currentTier).Add(new Pair<int, SpellCircle>(spell, sortedBy));
		StoreSelection();
	}

	public void DeselectSpell(int spell)
	{
		TierSelection(currentTier).RemoveAll(p => p.First == spell && p.Second == sortedBy);
		StoreSelection();
	}

	/// <summary>
	/// Writes the picks to the edited lord: per tier for saving, and as the list of spells it
	/// starts the game with.
	/// </summary>
	void StoreSelection()
	{
		NewSorcererLordParams lordParams = MainGUI.me.lordCreator.lordParams;
		if (lordParams == null)
			return;
		lordParams.tmpSelectedSpells = selectedSpells.Select(t => new List<Pair<int, SpellCircle>>(t)).ToList();
		lordParams.startSpells = selectedSpells.SelectMany(t => t.Select(p => p.First)).Distinct().ToList();
	}

	/// <summary>
	/// On each show the tier buttons start: the one of the shown tier clicks itself, which
	/// refreshes the panel.
	/// </summary>
	protected override void ShowAlwaysAfterSetActive()
	{
		Transform parent = tierButtonsParent != null ? tierButtonsParent : transform;
		foreach (StartSpellsTierButton button in parent.GetComponentsInChildren<StartSpellsTierButton>(true))
			button.Init();
	}

	public void RefreshTiersButtons()
	{
		Transform parent = tierButtonsParent != null ? tierButtonsParent : transform;
		foreach (StartSpellsTierButton button in parent.GetComponentsInChildren<StartSpellsTierButton>(true))
			button.Refresh();
	}

	/// <summary>
	/// Stores the picks, rebuilds the spell buttons of the shown tier and circle, and refreshes
	/// the tier buttons and circle highlights.
	/// </summary>
	public void Refresh()
	{
		StoreSelection();

		if (spellsGrid != null && spellButtonTemplate != null)
		{
			foreach (Transform child in spellsGrid.transform)
				Destroy(child.gameObject);

			foreach (int id in GetSpells(currentTier, sortedBy))
			{
				StartSpellsSpellButton button = Instantiate(spellButtonTemplate);
				button.transform.parent = spellsGrid.transform;
				button.transform.localScale = Vector3.one;
				button.transform.localPosition = Vector3.zero;
				button.gameObject.SetActive(true);
				button.Init(id);
			}
			spellsGrid.repositionNow = true;
		}

		for (int i = 0; i < hovers.Length; i++)
		{
			if (hovers[i] != null)
				hovers[i].SetActive(false);
		}

		RefreshTiersButtons();
	}
}
