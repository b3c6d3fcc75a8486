/*
 * Fills and shows the info window for a selected world feature. Show registers the window and
 * rebuilds the miniature model. It then decides whether the interact button is visible and picks
 * the localized title and text by the feature's exact type. Finally it refills two scrolling grids
 * with guardian icons and possible-reward icons cloned from the template fields. The shown feature
 * is kept in feature for FeatureInfoInteractButton. CloseWindow and each new Show destroy the
 * spawned model first, so at most one exists at a time.
 */
using UnityEngine;
using System.Linq;
using System.Collections.Generic;

public class FeatureInfoPanel : GenericGUIWindow
{
    public UILabel content;
    public UILabel title;   
    public FeatureInfoInteractButton interactButton;
    public UISprite closeSprite;
    public UISprite interactSprite;
    public UIGrid guardiansGrid;
    public UIGrid rewardsGrid;
    public Transform spawnTransform;
    public WorldFeature feature;
    public SpecialFeatureReward specialFeatureRewardTemplate;
    public UIScrollBar guardiansScroll;
    public UIScrollBar rewardsScroll;
    /// <summary>
    /// Templates cloned into the grids; each reward kind has its own template and is added at most
    /// once per Show.
    /// </summary>
    public IconWithFrameAndLabel guardian;
    public IconWithFrameAndLabel gold;
    public IconWithFrameAndLabel mana;

    public IconWithFrameAndLabel item;
    public IconWithFrameAndLabel spell;
    public IconWithFrameAndLabel circle;
    public IconWithFrameAndLabel xp;
    public IconWithFrameAndLabel heal;
    public IconWithFrameAndLabel research;
    public IconWithFrameAndLabel unit;
    /// <summary>
    /// Miniature model currently displayed under spawnTransform; replaced on each Show and
    /// destroyed on close.
    /// </summary>
    private GameObject spawnedFeature;

    public void Show(WorldFeature feature)
    {

        // Nothing is shown while the diplomacy window is open.
        if (WorldGUI.me.activeGUIWindow.Contains(WorldGUI.diplomacy.GetComponent<GenericGUIWindow>()))
            return;
        // Opening fresh closes other windows, while re-showing an already open panel keeps them
        // and adds no duplicate entry.
        if (!WorldGlobal.gui.activeGUIWindow.Contains(this as GenericGUIWindow))
            CloseAllWindows();
        if (!WorldGlobal.gui.activeGUIWindow.Contains(this as GenericGUIWindow))
            WorldGlobal.gui.activeGUIWindow.Add(this as GenericGUIWindow);
        rewardsScroll.scrollValue =0;
        guardiansScroll.scrollValue = 0;
        gameObject.SetActive(true);
        // The previous model is destroyed immediately so it is gone before the new one is placed.
        if (spawnedFeature != null)
            DestroyImmediate(spawnedFeature);
        if (feature.miniModel != null)
        {
            // The model is parented to spawnTransform with an identity local transform, so it sits
            // at the spawn point at unit scale.
            spawnedFeature = Instantiate(feature.miniModel) as GameObject;
            spawnedFeature.transform.parent = spawnTransform;
            spawnedFeature.transform.localPosition = Vector3.zero;
            spawnedFeature.transform.localScale = Vector3.one;
            spawnedFeature.transform.localRotation = Quaternion.identity;
            spawnedFeature.SetActive(true);
        }
       
        // Kept for FeatureInfoInteractButton, which acts on this field.
        this.feature = feature;

        // ArmyInteraction needs an army on the tile owned by the current player.
        // SamePlayerInteraction needs the tile's army to belong to the faction that captured the
        // feature. AnyPlayerInteraction always shows the button, and other types hide it.
        if (feature.interactionType == FeatureInteractionType.ArmyInteraction
            && feature.tile.army != null
            && feature.tile.army.IsCurrentPlayer)
            interactButton.gameObject.SetActive(true);
        else if (feature.interactionType == FeatureInteractionType.SamePlayerInteraction
            && feature.tile.army != null
            && feature.tile.army.faction == feature.CapturedBy)
            interactButton.gameObject.SetActive(true);
        else if (feature.interactionType == FeatureInteractionType.AnyPlayerInteraction)
            interactButton.gameObject.SetActive(true);
        else
           interactButton.gameObject.SetActive(false);
        
       
        string message = string.Empty;
        


        // Types are compared exactly, so a subclass of WFShrine, WFNode or WFGateway falls through
        // to the generic branch.
        if (feature.GetType() == typeof(WFShrine))
        {
            if ((feature as WFShrine).IsCorrupted)
            {
                title.text = Localization.Localize("WFShrineCorrupted").ToUpper();
                message = Localization.Localize("WFShrineCorrupteddesc");
            }
            else
            {
                title.text = Localization.Localize("WFShrinePure").ToUpper();
                message = Localization.Localize("WFShrinePuredesc");
            }
        }
        else if (feature.GetType() == typeof(WFNode))
        {
            // The node type name is lower-cased, then its first letter raised, so a name ABC
            // becomes Abc and the keys are NodeAbc and NodeAbcdesc.
            string n = (feature as WFNode).nodeType.ToString().ToLower();
            n = char.ToUpper(n[0]) + n.Substring(1);
            title.text = Localization.Localize("Node" + n).ToUpper();
            message = Localization.Localize("Node" + n + "desc");
        }
        else if (feature.GetType() == typeof(WFGateway))
        {
            string n = (feature as WFGateway).name;
            // The last seven characters of the gateway's name are dropped to form the key; the
            // name must be at least seven characters long.
            title.text = Localization.Localize(n.Substring(0, n.Length - 7)).ToUpper();
            message = Localization.Localize(n.Substring(0, n.Length - 7) + "desc");
        }
        else
        {
            // Generic keys use the type's full name, with desc appended for the text.
            title.text = Localization.Localize(feature.GetType().ToString()).ToUpper();
            message = Localization.Localize(feature.GetType().ToString() + "desc");
        }


        // Old guardian icons are removed before the rebuild, even when the new feature has no
        // guardians.
        Utils.DestroyChildrenImmidiate(guardiansGrid.transform);
        if (feature.rolledGuardiansTemplate != null && feature.rolledGuardiansTemplate.Length > 0 && feature.guardians != null)
        {
            // Distinct gives one icon per unit template, so rolled ids 4, 4, 7 show two icons.
            foreach (int unitIdTemplate in feature.rolledGuardiansTemplate.Distinct().ToList())
            {
                WorldUnitTemplate unitTemplate = Singleton<WorldArmyManager>.Me.unitsTemplate[unitIdTemplate];
                IconWithFrameAndLabel newguardian = Instantiate(guardian);
                newguardian.transform.parent = guardiansGrid.transform;
                newguardian.transform.localScale = Vector3.one;
                newguardian.transform.localPosition = Vector3.zero;                

                IconsManager.SetIcon(unitTemplate, newguardian.icon);
                newguardian.label.text = Localization.Localize("unit_" + unitTemplate.id);
                // Guardian icons drag the guardians grid's own panel, while reward icons below use
                // the panel on the rewards grid's parent.
                newguardian.gameObject.transform.GetComponent<UIDragPanelContents>().draggablePanel = guardiansGrid.transform.GetComponent<UIDraggablePanel>();


            }
			guardiansGrid.repositionNow = true;
		}
       
        List<string> rewards = new List<string>();
        Utils.DestroyChildrenImmidiate(rewardsGrid.transform);

        switch (feature.providedRewardType)
        {
            case FeatureRewardType.General:
                // Gold needs gold rolls and a goldPercentage above 0, and mana needs mana rolls
                // and a goldPercentage below 1. A split of 0.5 shows both icons, 1 shows gold only
                // and 0 shows mana only.
                if (feature._possibleRewardInfo._GoldRolls > 0&&feature.goldPercentage>0)
                {
                    GameObject newGold = Instantiate(gold.gameObject) as GameObject;
                    newGold.transform.parent = rewardsGrid.transform;
                    newGold.transform.localScale = Vector3.one;
                    newGold.transform.localPosition = Vector3.zero;
                    newGold.GetComponent<UIDragPanelContents>().draggablePanel = rewardsGrid.transform.parent.GetComponent<UIDraggablePanel>();                    
                }
                if (feature._possibleRewardInfo._ManaRolls > 0 && feature.goldPercentage<1)
                {
                    GameObject newGold = Instantiate(mana.gameObject) as GameObject;
                    newGold.transform.parent = rewardsGrid.transform;
                    newGold.transform.localScale = Vector3.one;
                    newGold.transform.localPosition = Vector3.zero;
                    newGold.GetComponent<UIDragPanelContents>().draggablePanel = rewardsGrid.transform.parent.GetComponent<UIDraggablePanel>();
                }

                // Artifacts and prisoners need both a roll count and a chance above 0; spells and
                // circles need only rolls.
                if (feature._possibleRewardInfo._ArtifactsRolls>0&&feature._possibleRewardInfo._ArtifactChance>0)
                {
                    GameObject newArt = Instantiate(item.gameObject) as GameObject;
                    newArt.transform.parent = rewardsGrid.transform;
                    newArt.transform.localScale = Vector3.one;
                    newArt.transform.localPosition = Vector3.zero;
                    newArt.GetComponent<UIDragPanelContents>().draggablePanel = rewardsGrid.transform.parent.GetComponent<UIDraggablePanel>();
                }
                if (feature._possibleRewardInfo._PrisonersRolls > 0 && feature._possibleRewardInfo._PrisonerChance > 0)
                {
                    GameObject newGuard = Instantiate(unit.gameObject) as GameObject;
                    newGuard.transform.parent = rewardsGrid.transform;
                    newGuard.transform.localScale = Vector3.one;
                    newGuard.transform.localPosition = Vector3.zero;
                    newGuard.GetComponent<UIDragPanelContents>().draggablePanel = rewardsGrid.transform.parent.GetComponent<UIDraggablePanel>();
                }
                if (feature._possibleRewardInfo._SpellsRolls>0)
                {
                    GameObject newSpell = Instantiate(spell.gameObject) as GameObject;
                    newSpell.transform.parent = rewardsGrid.transform;
                    newSpell.transform.localScale = Vector3.one;
                    newSpell.transform.localPosition = Vector3.zero;
                    newSpell.GetComponent<UIDragPanelContents>().draggablePanel = rewardsGrid.transform.parent.GetComponent<UIDraggablePanel>();
                }
                if (feature._possibleRewardInfo._CirclesRolls>0)
                {
                    GameObject newCir = Instantiate(circle.gameObject) as GameObject;
                    newCir.transform.parent = rewardsGrid.transform;
                    newCir.transform.localScale = Vector3.one;
                    newCir.transform.localPosition = Vector3.zero;
                    newCir.GetComponent<UIDragPanelContents>().draggablePanel = rewardsGrid.transform.parent.GetComponent<UIDraggablePanel>();
                }
                break;
            // Each non-general reward type shows at most a single icon for its kind.
            case FeatureRewardType.ResearchProgress:
                if (feature._possibleRewardInfo._ResearchProgressPercent > 0)
                {
                    GameObject newResearch = Instantiate(research.gameObject) as GameObject;
                    newResearch.transform.parent = rewardsGrid.transform;
                    newResearch.transform.localScale = Vector3.one;
                    newResearch.transform.localPosition = Vector3.zero;
                    newResearch.GetComponent<UIDragPanelContents>().draggablePanel = rewardsGrid.transform.parent.GetComponent<UIDraggablePanel>();
                }
                break;
            case FeatureRewardType.UnitsEXP:
                // Any nonzero component of the experience range makes the squared length positive
                // and shows the icon.
                if (feature._possibleRewardInfo._UnitsExpRange.sqrMagnitude > 0)
                {
                    GameObject newXp = Instantiate(xp.gameObject) as GameObject;
                    newXp.transform.parent = rewardsGrid.transform;
                    newXp.transform.localScale = Vector3.one;
                    newXp.transform.localPosition = Vector3.zero;
                    newXp.GetComponent<UIDragPanelContents>().draggablePanel = rewardsGrid.transform.parent.GetComponent<UIDraggablePanel>();
                }
                break;
            case FeatureRewardType.UnitsHeal:
                // Healing is shown without any condition.
                GameObject newHeal = Instantiate(heal.gameObject) as GameObject;
                newHeal.transform.parent = rewardsGrid.transform;
                newHeal.transform.localScale = Vector3.one;
                newHeal.transform.localPosition = Vector3.zero;
                newHeal.GetComponent<UIDragPanelContents>().draggablePanel = rewardsGrid.transform.parent.GetComponent<UIDraggablePanel>();
                break;
            default:
                break;
        }

		// Reposition lays the grid out now, and repositionNow requests another layout on the
		// grid's next update.
		rewardsGrid.Reposition();
		rewardsGrid.repositionNow = true;

        // Looted features lose every reward icon built above, leaving the grid empty.
        if (feature.Looted)
            Utils.DestroyChildrenImmidiate(rewardsGrid.transform);

       
        // Runs after the looted clear, so anything it adds stays; SpawnSpecialReward places such
        // entries in the rewards grid.
        this.feature.SpawnCustomReward();


      

		// Difficulty text is added only when guardians have units and Level is not 0. Levels 1-2
		// read medium, 3-4 hard and 5-6 very hard, and other levels add nothing.
		if (feature.guardians!=null && feature.guardians.units.Count>0 && feature.Level!=0){
			switch (feature.Level) {
				case 0:
					message+=" "+Localization.Localize("featuredesc_easy");
					break;
				case 1:
				case 2:
					message+=" "+Localization.Localize("featuredesc_medium");
					break;
				case 3:
				case 4:
                    message+=" "+Localization.Localize("featuredesc_hard");
					break;                
				case 5:
				case 6:
                    message+=" "+Localization.Localize("featuredesc_veryhard");
					break;
			}
		}

        // Both buttons are reset to the blue sprite on each Show.
        interactSprite.spriteName = "blue_button";
        closeSprite.spriteName = "blue_button";
        // The body is set last so it includes the difficulty suffix.
        content.text = message;

    }

    /// <summary>
    /// Destroys the model before the base close, then hides the panel.
    /// </summary>
    public override void CloseWindow()
    {
        if (spawnedFeature!=null)
            DestroyImmediate(spawnedFeature);
        base.CloseWindow();
        this.gameObject.SetActive(false);
    }
    /// <summary>
    /// Clones the special reward template into the rewards grid at unit scale and returns it for
    /// the caller to fill; unlike Show's icons, it gets no drag panel and the grid is not
    /// repositioned here.
    /// </summary>
    public SpecialFeatureReward SpawnSpecialReward()
    {
        SpecialFeatureReward reward = Instantiate(specialFeatureRewardTemplate) as SpecialFeatureReward;
        reward.gameObject.transform.parent = rewardsGrid.transform;
        reward.gameObject.transform.localScale = Vector3.one;
        reward.gameObject.transform.localPosition = Vector3.zero;
        return reward;
    }

}
