using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The battle GUI's bar of active combat enchantments: one icon per enchantment, added when it is
/// cast and removed when it ends. It moves with the combat log when the log is expanded.
/// </summary>
public class CombatEnchantmentManager : MonoBehaviour
{
	public CombatEnchantmentItem itemTemplate;
	public UIGrid grid;
	public Vector3 collapsedPosition;
	public Vector3 expandedPosition;

	private List<CombatEnchantmentItem> items = new List<CombatEnchantmentItem>();

	public void PrepareItem(CombatEnchantmentContainer container)
	{
		if (items.Exists(i => i != null && i.spell == container.originalCombatSpell))
		{
			return;
		}
		CombatEnchantmentItem item = Instantiate(itemTemplate) as CombatEnchantmentItem;
		item.gameObject.SetActive(true);
		item.transform.parent = grid != null ? grid.transform : transform;
		item.transform.localScale = Vector3.one;
		item.transform.localPosition = Vector3.zero;
		item.spell = container.originalCombatSpell;
		item.lord = container.owner;
		IconsManager.SetIcon(container.originalCombatSpell, item.icon);
		items.Add(item);
		Reposition();
	}

	public void RemoveItem(TacticalSpell spell)
	{
		CombatEnchantmentItem item = items.Find(i => i != null && i.spell == spell);
		if (item == null)
		{
			return;
		}
		items.Remove(item);
		Destroy(item.gameObject);
		Reposition();
	}

	/// <summary>
	/// True places the bar for the expanded log, false for the collapsed one.
	/// </summary>
	public void ChangePosition(bool expanded)
	{
		transform.localPosition = expanded ? expandedPosition : collapsedPosition;
	}

	private void Reposition()
	{
		items.RemoveAll(i => i == null);
		if (grid != null)
		{
			grid.repositionNow = true;
		}
	}
}
