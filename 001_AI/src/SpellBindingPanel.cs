/*
 * Lets the current faction take over an opponent's global enchantment. The static entry starts
 * ShowGlobalEnchantments on the WorldCombatManager singleton. That coroutine lists every other
 * sorcerer's global enchantments as rows, polls the static clicked flag that
 * SpellBindingActionButton sets, and reads the row stored by SelectSpell. Unlike dispelling there
 * is no roll: a chosen row with the dispel action always changes owner.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class SpellBindingPanel : MonoBehaviour
{
    /// <summary>
    /// Row prefab, cloned once for each listed enchantment.
    /// </summary>
    public SpellBindingTemplate dispelTemplate;
    public UIGrid grid;
    public GameObject dispelButton;

    /// <summary>
    /// Static selection and click state, shared with the rows and the action button and cleared in
    /// OnEnable.
    /// </summary>
    public static SpellBindingTemplate lastSpell;
    public static SpellBindingWindowEnum lastAction = SpellBindingWindowEnum.dispel;
    public static bool clicked = false;

    void OnEnable()
    {
        lastSpell = null;
        clicked = false;
    }

    public static IEnumerator ShowGEDispelWindow()
    {
        yield return Singleton<WorldCombatManager>.Me.StartCoroutine(WorldGUI.spellbindingPanel.ShowGlobalEnchantments());
    }

    public IEnumerator ShowGlobalEnchantments()
    {
        gameObject.SetActive(true);
        Utils.DestroyChildrenImmidiate(grid.transform);
        var list = new List<GlobalEnchantmentContainer>();
        foreach (var s in WorldTurnManager.Sorcerers)
        {
            // The current faction's own enchantments are left out, so only other sorcerers'
            // enchantments can be taken.
            if(s == WorldTurnManager.currentFaction as WorldSorcererLord)
                continue;

            list.AddRange(s.globalCityEnchantments.Cast<GlobalEnchantmentContainer>());
            list.AddRange(s.globalNodeEnchantments.Cast<GlobalEnchantmentContainer>());
            list.AddRange(s.globalPlayerEnchantments.Cast<GlobalEnchantmentContainer>());
            list.AddRange(s.globalTileEnchantments.Cast<GlobalEnchantmentContainer>());
            list.AddRange(s.globalUnitEnchantments.Cast<GlobalEnchantmentContainer>());
        }
        list = list.Where(a => a.spell.isGlobal).ToList();
        foreach (var a in list)
        {
            var newTemplate = Instantiate(dispelTemplate);
            newTemplate.nameLabel.text = Localization.Localize(a.spell.spellName);

            // The row keeps the container itself, because ownership is changed on the container.
            newTemplate.gec = a;

            newTemplate.transform.parent = grid.transform;
            newTemplate.transform.localScale = Vector3.one;
            newTemplate.transform.localPosition = Vector3.zero;
            
            newTemplate.spellIcon.spriteName = a.spell.spellName;
            newTemplate.dragContents.draggablePanel = GetComponent<UIDraggablePanel>();
        }

        grid.repositionNow = true;
        yield return StartCoroutine(WaitForButtonClick());
        if (lastAction == SpellBindingWindowEnum.dispel && lastSpell != null)
        {
            // The selected container is handed over to the faction whose turn it is.
            lastSpell.gec.ChangeOwner(WorldTurnManager.currentFaction as WorldSorcererLord);
        }
        else
        {
            // Cancelling (or confirming with no row chosen) sets skipRemoval so SpellManager does
            // not carry out its removal step.
            SpellManager.skipRemoval = true;
            gameObject.SetActive(false);
        }
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Polls every tenth of a second until clicked is set.
    /// </summary>
    public IEnumerator WaitForButtonClick()
    {
        while (!clicked)
        {
            yield return new WaitForSeconds(0.1f);
        }
    }

    /// <summary>
    /// Only one row stays highlighted at a time.
    /// </summary>
    public void SelectSpell(SpellBindingTemplate template)
    {
        if (lastSpell != null)
        {
            lastSpell.selected.enabled = false;
        }
        lastSpell = template;
        lastSpell.selected.enabled = true;
    }
}
