/*
 * Drives one research slot in the spellbook, built on the SpellbookContent widget fields. A click
 * selects the slot and hands it to the magic panel manager as the research target, and a
 * double-click does the same and then closes the research panel. Select and Deselect swap the
 * description for a progress bar. Activate and Deactivate switch between a filled spell slot and
 * an empty one.
 */
using UnityEngine;

public class ResearchItem : SpellbookContent
{
    public bool isNew = true;

    void OnClick()
    {
        Select();

        WorldGUI.magicPanelManager.SetResearch(this);
    }

    void OnDoubleClick()
    {
        Select();
        
        WorldGUI.magicPanelManager.SetResearch(this);
        WorldGUI.magicPanelManager.CloseResearchPanel();        
    }

    public UILabel cost;
    public GameObject costAnchor;
    public bool selected;
    public GameObject worldIcon;
    public GameObject battleIcon;

    public void Select()
    {
        selected = true;

        // Shows progress as spent/total, for example 30/120; the fill below then gives 30 / 120 =
        // 0.25.
        cost.text = spell.currentResearchCost.ToString() + "/" + spell.ModifiedResearchCost.ToString();        
        description.enabled = false;

        // Both operands are cast to float so the ratio is not truncated to 0 by integer division.
        progressSprite.fillAmount = (float)spell.currentResearchCost / (float)spell.ModifiedResearchCost;
        description.enabled = false;

        progressBar.SetActive(true);        
    }

    public void Deselect()
    {
        selected = false;

        // With no progress only the total is shown, e.g. 120; otherwise the same spent/total form
        // that Select uses.
        if (spell.currentResearchCost > 0)
            cost.text = spell.currentResearchCost.ToString() + "/" + spell.ModifiedResearchCost.ToString();
        else
            cost.text = spell.ModifiedResearchCost.ToString();
        
        description.enabled = true;

        progressBar.SetActive(false);        
    }

    /// <summary>
    /// Re-enables the slot widgets, but leaves particles, the world and battle icons and the
    /// progress bar as they were.
    /// </summary>
    public void Activate()
    {
        frame.spriteName = "filled_spell";
        frame.transform.localScale = new Vector3(163, 163, 1);
        empty.gameObject.SetActive(false);
        description.gameObject.SetActive(true);
        costs.SetActive(true);
        icon.gameObject.SetActive(true);
        firstCircle.gameObject.SetActive(true);
        secondCircle.gameObject.SetActive(true);
        tier.gameObject.SetActive(true);
        infoButton.gameObject.SetActive(true);
        
        name.translate = true;                        
    }

    /// <summary>
    /// Also empties the name and clears isNew, so a slot emptied this way is no longer marked new.
    /// </summary>
    public void Deactivate()
    {
        frame.spriteName = "empty_spell";
        frame.transform.localScale = new Vector3(158, 156, 1);
        empty.gameObject.SetActive(true);
        description.gameObject.SetActive(false);
        costs.SetActive(false);
        icon.gameObject.SetActive(false);
        firstCircle.gameObject.SetActive(false);
        secondCircle.gameObject.SetActive(false);
        tier.gameObject.SetActive(false);
        
        name.translate = false;
        name.text = string.Empty;
        isNew = false;
        particles.SetActive(false);

        battleIcon.SetActive(false);
        worldIcon.SetActive(false);

        progressBar.SetActive(false);
        infoButton.SetActive(false);
    }
}
