/*
 * Builds the global enchantments tab of the magic panel. On enable it fills the lord filter with
 * met rivals and builds the player grid from the current player's enchantments. It then builds the
 * rival grid from every other sorcerer, or only the one picked in the filter, and adds one button
 * per plane. Both grids merge a lord's five container lists, drop hidden and non-infinite spells,
 * and pass each remaining container to PrepareEnchantmentItem, which links the row's spell, owner
 * and target parts back to it. The row, owner portrait and spell icon let the faction whose turn
 * it is dispel its own enchantments, through a confirm window or the dispel panel.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using System.Collections;

/// <summary>
/// One row per enchantment container; its spell and owner children point back to it through their
/// parent fields, which are set in PrepareEnchantmentItem.
/// </summary>
public class GlobalEnchantmentItem : MonoBehaviour
{		
	public GlobalEnchantmentSpell spell;

	public GlobalEnchantmentOwner owner;

	public GlobalEnchantmentContainer gec;

	public UILabel lordName;

	public UILabel spellName;

	public EnchantmentTarget target;
}

/// <summary>
/// Row variant that also shows the mana upkeep and offers a dispel with confirmation on click.
/// </summary>
public class GlobalEnchantmentItemPlayers : GlobalEnchantmentItem
{
	public UILabel upkeepCost;

	void OnClick()
	{
		// Only the faction whose turn it is can dispel its own enchantment here; the coroutine
		// runs on WorldCombatManager rather than on this row.
		if (owner.owner == WorldTurnManager.currentFaction)
		{
			Singleton<WorldCombatManager>.Me.StartCoroutine(WaitForButtonClick());
		}
	}

	IEnumerator WaitForButtonClick()
	{
		// Waits for the yes/no window to close; a NO answer stops here and leaves the enchantment
		// in place.
		yield return StartCoroutine(SimpleWindowsSpawner.SpawnSimpleWindow(0, Vector2.one / 2f, "dispelConfirm", null, "sw_YES", "sw_NO", null, new string[0]));
		if (SimpleWindowsSpawner.lastAction == SimpleWindowAction.NO)
		{
			yield break;
		}
		// Removes the container and refreshes the lord's enchantments, then rebuilds the player
		// grid only if the magic panel is among the active GUI windows.
		gec.Remove();
		(WorldTurnManager.currentFaction as WorldSorcererLord).RefreshGEs();
		if (WorldGlobal.gui.activeGUIWindow.Contains(WorldGUI.magicPanelManager.gameObject.GetComponent<GenericGUIWindow>()))
		{
			WorldGUI.magicPanelManager.enchantmentManager.CreatePlayerGEGrid();
			WorldGUI.magicPanelManager.Refresh();
		}
	}
}

/// <summary>
/// Owner portrait of a row; parent is the row it belongs to.
/// </summary>
public class GlobalEnchantmentOwner : MonoBehaviour
{
	public WorldFaction owner;
	
	public UISprite portrait;

	public GlobalEnchantmentItem parent;

	void OnTooltip(bool show)
	{
		if (show)
		{
			// Player-controlled owners are always named; other owners are named only once the
			// current player has met them, and show "?" before that.
			if (owner.isControledByPlayer)
			{
				UITooltip.ShowText(owner.ToString());
			}
			else
			{
				if (WorldGlobal.currentPlayerFaction.AIStats.diplomacyStats[owner].everMet)
				{
					UITooltip.ShowText(owner.ToString());
				}
				else
				{
					UITooltip.ShowText("?");
				}
			}
		}
		else
		{
			UITooltip.ShowText(null);
		}
	}

	void OnClick()
	{
		// Clicking the current faction's own portrait opens the simple dispel panel and hands it
		// the row's container; portraits of other owners ignore the click.
		if (owner == WorldTurnManager.currentFaction)
		{
			WorldGlobal.gui.simpleDispelPanel.SetActive(true);
			WorldGlobal.gui.simpleDispelPanel.GetComponent<DispelOwnGEWindow>().gec = parent.gec;
		}
	}
}

/// <summary>
/// Spell icon of a row; spell and parent are NonSerialized, so they are set only at runtime by
/// PrepareEnchantmentItem.
/// </summary>
public class GlobalEnchantmentSpell : MonoBehaviour
{
	public UISprite icon;

	[System.NonSerialized]
	public StrategicSpell spell;
	
	[System.NonSerialized]
	public GlobalEnchantmentItem parent;

	void OnTooltip(bool show)
	{
		if (show)
		{
			UITooltip.ShowText(spell.DefaultSpellInfo());
		}
		else
		{
			UITooltip.ShowText(null);
		}
	}

	void OnClick()
	{
		// Opens the same dispel panel as the owner portrait, reaching the owner through
		// parent.owner.
		if (parent.owner.owner == WorldTurnManager.currentFaction)
		{
			WorldGlobal.gui.simpleDispelPanel.SetActive(true);
			WorldGlobal.gui.simpleDispelPanel.GetComponent<DispelOwnGEWindow>().gec = parent.gec;
		}
	}
}

public class MagicGUIEnchantmentPanel : MonoBehaviour
{
    public UIGrid playerGrid;

    public UIGrid aiGrid;

    public UIGrid planesGrid;

    public UIDraggablePanel playerDragPanel;

    public UIDraggablePanel aiDragPanel;

    public UISlider playerScrollBar;

    public UISlider aiScrollBar;

    public GlobalEnchantmentItemPlayers playerEnchantmentItemTemplate;

    public GlobalEnchantmentItemPlayers aiEnchantmentItemTemplate;

    /// <summary>
    /// Lord whose enchantments fill playerGrid; it is set to the current player on enable and
    /// compared with each owner to choose the row style.
    /// </summary>
    public WorldSorcererLord lord;

    public EnchantmentsSortByPlaneButton planeTemplate;

    public UIPopupList sortByLord;

	/// <summary>
	/// Sprite scales for the plane buttons; planes without their own field use 150x150.
	/// </summary>
	public Vector3 primeScale = new Vector3 (120, 120, 1);
	public Vector3 airScale = new Vector3 (150, 150, 1);
	public Vector3 shadowScale = new Vector3 (150, 150, 1);
	public Vector3 fireScale = new Vector3 (165, 165, 1);
	public Vector3 earthScale = new Vector3 (150, 150, 1);

    void OnEnable()
    {
        // lord is set before the loop, whose loop variable has the same name and hides it, which
        // is why this.lord is used inside.
        lord = WorldGlobal.currentPlayerFaction;
        sortByLord.items.Clear();
        sortByLord.textLabel.text = string.Empty;
        // The filter always starts with "-", which OnAISort treats as no filter, followed by each
        // met rival other than the player.
        sortByLord.items.Add("-");
        foreach(var lord in WorldTurnManager.Sorcerers)
		{
            if (lord != this.lord && WorldGlobal.currentPlayerFaction.AIStats.diplomacyStats[lord].everMet)
            {
                sortByLord.items.Add(lord.ToString());
            }
        }
        // With no met rival only "-" is listed, so it is selected explicitly; when rivals exist,
        // the label was cleared above and nothing is preselected.
        if (sortByLord.items.Count == 1)
        {
            sortByLord.selection = "-";
        }
        CreatePlayerGEGrid();
        CreateEnemiesGEGrid();
        // Plane buttons are rebuilt from scratch on each enable, one per entry of
        // WorldUniverse.planes, in that order.
        foreach (Transform child in planesGrid.transform)
        {
            Destroy(child.gameObject);
        }
        for (int i = 0; i < WorldUniverse.planes.Count; i++)
        {
            var pl = Instantiate(planeTemplate);
            pl.Plane = WorldUniverse.planes[i].type;
            pl.transform.parent = planesGrid.transform;
            pl.transform.localScale = Vector3.one;
            pl.transform.localPosition = Vector3.zero;
			// Only the button's sprite is scaled, so a FIRE plane gets 165x165 and PRIME gets
			// 120x120.
			switch(WorldUniverse.planes[i].type){
			case PlaneType.PRIME:
				pl.sprite.transform.localScale = primeScale;
				break;
			case PlaneType.EARTH:
				pl.sprite.transform.localScale = earthScale;
				break;
			case PlaneType.AIR:
				pl.sprite.transform.localScale = airScale;
				break;
			case PlaneType.FIRE:
				pl.sprite.transform.localScale = fireScale;
				break;
			case PlaneType.SHADOW:
				pl.sprite.transform.localScale = shadowScale;
				break;
			default:
				pl.sprite.transform.localScale = new Vector3 (150, 150, 1);
				break;
			}
        }

        planesGrid.repositionNow = true;
		
        // Asks TutorialManager for the enchantments-tab tutorial, anchored top right.
        Singleton<TutorialManager>.Me.FireTutorial(GUIType.WorldGUI, TutorialType.Enchantments_Tab, UIAnchor.Side.TopRight);
    }

    public void CreatePlayerGEGrid()
    {
        // Old rows are cleared first so that repeated calls, such as the rebuild after a dispel,
        // don't stack duplicate rows.
        Utils.DestroyChildrenImmidiate(playerGrid.transform);
        var list = new List<GlobalEnchantmentContainer>();
        // The lord's five container kinds are merged in city, unit, tile, node, player order,
        // which also becomes the row order.
        list.AddRange(lord.globalCityEnchantments.Cast<GlobalEnchantmentContainer>().ToList());
        list.AddRange(lord.globalUnitEnchantments.Cast<GlobalEnchantmentContainer>().ToList());
        list.AddRange(lord.globalTileEnchantments.Cast<GlobalEnchantmentContainer>().ToList());
        list.AddRange(lord.globalNodeEnchantments.Cast<GlobalEnchantmentContainer>().ToList());
        list.AddRange(lord.globalPlayerEnchantments.Cast<GlobalEnchantmentContainer>().ToList());

        // Hidden spells are dropped before indexing, so i below counts only visible containers.
        list = list.Where(a => a.spell.hidden == false).ToList(); //remove hidden

        for (int i = 0; i < list.Count; i++)
        {
            // Only infinite enchantments get a row; skipped ones still use up an index, so row
            // names can have gaps such as 00 followed by 02.
            if (!list[i].spell.infinite) continue;

            var itemObj = GameObject.Instantiate(playerEnchantmentItemTemplate.gameObject) as GameObject;
            var wpd = itemObj.GetComponent<GlobalEnchantmentItemPlayers>();
            wpd.upkeepCost.text = list[i].spell.manaUpkeepCost.ToString();
            PrepareEnchantmentItem(wpd, list[i], i);            
        }
        // The player list scrolls back to the top after each rebuild; the rival list keeps its
        // scroll position.
        playerDragPanel.GetComponent<UIDraggablePanel>().verticalScrollBar.scrollValue = 0;
        playerGrid.repositionNow = true;
    }

    /// <summary>
    /// A selectedID of -1 lists every other sorcerer; any other value keeps only the sorcerer with
    /// that factionID.
    /// </summary>
    public void CreateEnemiesGEGrid(int selectedID = -1)
    {
        // Destroy is deferred by Unity until the end of the frame.
        foreach (Transform child in aiGrid.transform)
        {
            Destroy(child.gameObject);
        }
        var list = new List<GlobalEnchantmentContainer>();
        foreach (var lord in WorldTurnManager.Sorcerers)
        {
            if (lord == this.lord) continue;
            // With selectedID 3 only the lord whose factionID is 3 contributes, and the panel's
            // own lord is skipped on the line above even if it would match.
            if (selectedID > -1 && lord.factionID != selectedID) continue;
            list.AddRange(lord.globalCityEnchantments.Cast<GlobalEnchantmentContainer>().ToList());
            list.AddRange(lord.globalUnitEnchantments.Cast<GlobalEnchantmentContainer>().ToList());
            list.AddRange(lord.globalTileEnchantments.Cast<GlobalEnchantmentContainer>().ToList());
            list.AddRange(lord.globalNodeEnchantments.Cast<GlobalEnchantmentContainer>().ToList());
            list.AddRange(lord.globalPlayerEnchantments.Cast<GlobalEnchantmentContainer>().ToList());
            
        }
        
        list = list.Where(a => a.spell.hidden == false).ToList(); //remove hidden

        for (int i = 0; i < list.Count; i++)
        {
            if (!list[i].spell.infinite) continue;

            var itemObj = GameObject.Instantiate(aiEnchantmentItemTemplate.gameObject) as GameObject;
            var wpd = itemObj.GetComponent<GlobalEnchantmentItemPlayers>();
            wpd.upkeepCost.text = list[i].spell.manaUpkeepCost.ToString();
            // Passing false puts the row into aiGrid with aiDragPanel and gives it the rival
            // styling.
            PrepareEnchantmentItem(wpd, list[i], i, false);
        }
        aiGrid.repositionNow = true;
    }

    private void GEScrollBarOnChange(UIScrollBar sb)
    {

    }

    /// <summary>
    /// Links a freshly cloned row to its container and places it in the player or rival grid. The
    /// owner and spell children get parent links back to the row, the spell child gets the
    /// container's spell and icon, and the row is reset to unit scale and zero position under the
    /// grid.
    /// </summary>
    public void PrepareEnchantmentItem(GlobalEnchantmentItem gei, GlobalEnchantmentContainer gec, int i, bool isPlayer = true)
    {
        gei.gameObject.GetComponent<UIDragPanelContents>().draggablePanel = isPlayer ? playerDragPanel : aiDragPanel;
        gei.owner.owner = gec.owner;
        gei.gec = gec;
        gei.spell.parent = gei;
        gei.owner.parent = gei;
        gei.spell.spell = gec.spell;
        IconsManager.SetIcon(gei.spell.spell,gei.spell.icon);
        gei.spellName.text = Localization.Localize(gei.spell.spell.spellName);
        gei.gameObject.transform.parent = isPlayer ? playerGrid.transform : aiGrid.transform;
        gei.gameObject.transform.transform.localScale = Vector3.one;
        gei.gameObject.transform.localPosition = Vector3.zero;
        // The name is the index padded to two digits, so 7 becomes "07" and name order matches
        // index order up to 99.
        gei.gameObject.name = i.ToString("D2");
        // Rows owned by the panel's lord show the lord's name, portrait and a target icon; rival
        // rows hide the target.
        if (gei.owner.owner == lord)
        {
            gei.owner.portrait.spriteName = (gei.owner.owner as WorldSorcererLord).template.iconId.ToString();
			gei.lordName.text = gei.owner.owner.ToString();
            gei.target.tooltipText = Localization.Localize("targetRestriction_" + gei.spell.spell.target);
            // The target icon follows the target kind. For single-target kinds, the keys of the
            // container's managedSpells give the tile or unit to centre on, and if there are
            // several keys the last one enumerated is kept. The all-cities, all-units, caster,
            // plane and lord kinds, and any kind without a case, set no target here, so clicking
            // their target icon does nothing.
            switch (gei.spell.spell.target)
            {
                case worldTargetEnum.AllCities:
                case worldTargetEnum.AllCitiesOnPlane:
                case worldTargetEnum.AllMyCities:
                case worldTargetEnum.AllOtherCities:
                    gei.target.icon.spriteName = "target_allcities";
                    break;
                case worldTargetEnum.AllMyUnits:
                case worldTargetEnum.AllOtherUnits:
                case worldTargetEnum.AllUnits:
                case worldTargetEnum.AllUnitsOnPlane:
                    gei.target.icon.spriteName = "target_allunits";
                    break;
                case worldTargetEnum.Caster:
                    gei.target.icon.spriteName = "target_self";
                    break;
                case worldTargetEnum.Node:
                    gei.target.icon.spriteName = "target_node";
                    // Node containers are cast to GlobalNodeEnchantmentContainer, and the tile of
                    // the node key is used.
                    foreach (var node in (gec as GlobalNodeEnchantmentContainer).managedSpells.Keys)
                    {
                        gei.target.targetTile = node.tile;
                    }
                    break;
                case worldTargetEnum.OnePlane:
                    gei.target.icon.spriteName = "target_plane";
                    break;
                case worldTargetEnum.City:
                case worldTargetEnum.EnemyCity:
                case worldTargetEnum.FriendlyCity:
                case worldTargetEnum.EnemyCityNotCapital:
                    gei.target.icon.spriteName = "target_city";
                    foreach (var city in (gec as GlobalCityEnchantmentContainer).managedSpells.Keys)
                    {
                        gei.target.targetTile = city.tile;
                    }
                    break;
                case worldTargetEnum.Gateway:
                    gei.target.icon.spriteName = "target_portal";
                    foreach (var tile in (gec as GlobalTileEnchantmentContainer).managedSpells.Keys)
                    {
                        gei.target.targetTile = tile;
                    }
                    break;
                case worldTargetEnum.OneLord:
                    gei.target.icon.spriteName = "target_lord";
                    break;
                case worldTargetEnum.AllOtherLords:
                    gei.target.icon.spriteName = "target_alllords";
                    break;
                case worldTargetEnum.Unit:
                case worldTargetEnum.FriendlyUnit:
                case worldTargetEnum.EnemyUnit:
                case worldTargetEnum.EnemyUnitNotHero:
                case worldTargetEnum.FriendlyShip:
                case worldTargetEnum.EnemyShip:
                case worldTargetEnum.FriendlyHero:
                    gei.target.icon.spriteName = "target_unit";
                    foreach (var unit in (gec as GlobalUnitEnchantmentContainer).managedSpells.Keys)
                    {
						gei.target.targetUnit = unit;
                    }
                    break;
            }
        }
        else
        {
            // Unmet rivals stay anonymous, with the "unknownLord" portrait and "?" as the name,
            // matching the owner tooltip.
            if (WorldGlobal.currentPlayerFaction.AIStats.diplomacyStats[gei.owner.owner].everMet)
            {
                gei.owner.portrait.spriteName = (gei.owner.owner as WorldSorcererLord).template.iconId.ToString();
                gei.lordName.text = gei.owner.owner.ToString();
            }
            else
            {
                gei.owner.portrait.spriteName = "unknownLord";
                gei.lordName.text = "?";
            }
            gei.target.gameObject.SetActive(false);
        }
        
        if(gei.gameObject.GetComponent<UIPanel>() != null)
        {    
            UnityEngine.Object.Destroy(gei.gameObject.GetComponent<UIPanel>());
        }
    }

    public void OnPlayerSliderChange(float val)
    {

    }

    /// <summary>
    /// Handler for the lord filter: "-" lists all rivals, and any other entry is matched against a
    /// sorcerer's Name to get the factionID to filter by.
    /// </summary>
    public void OnAISort(string name)
    {
        if (name.Equals("-"))
        {
            CreateEnemiesGEGrid();
        }
        else
        {
            CreateEnemiesGEGrid(WorldTurnManager.Sorcerers.Find(a => a.Name.Equals(name)).factionID);
        }
    }
}

/// <summary>
/// Plane button; setting Plane also picks the sprite shown on it.
/// </summary>
public class EnchantmentsSortByPlaneButton : MonoBehaviour
{
    private PlaneType plane;

    public UISprite sprite;

    public PlaneType Plane
    {
        get
        {
            return plane;
        }
        set
        {
            plane = value;
			// The sprite name is the lower-cased enum name, so FIRE gives "fire", except PRIME,
			// which uses "prime_material".
			if (plane == PlaneType.PRIME)
			{
				sprite.spriteName = "prime_material";
			} else{
            	sprite.spriteName = plane.ToString().ToLower();
			}
        }
    }

	void OnClick()
	{
		
	}

}
