/*
 * Lets the player pick a dead hero of a sorcerer lord and revive it. PresentHeroes fills one
 * FOLHeroSlot per dead hero and shows the panel. Slot clicks go through Select, which keeps at
 * most one slot marked and shows the OK button only while a slot is chosen. On OK,
 * SelectionAccepted hands the hero id to the source fountain or, with no fountain set, creates the
 * hero at the current faction's summoning circle.
 */
using UnityEngine;

public class FountainOfLifePanel : MonoBehaviour {

    public FOLOKButton okButton;
    public FOLHeroSlot[] heroSlots;
    private FOLHeroSlot selectedHero;

    private WFFountainOfLife sourceFountain;
    private WorldSorcererLord sourceLord;
    private WorldArmyData sourceArmy;

    /// <summary>
    /// Wires the OK button and every slot back to this panel so their clicks reach it, and starts
    /// with nothing selected.
    /// </summary>
    void Awake()
    {
        okButton.setPanel(this);
        foreach (FOLHeroSlot fh in heroSlots)
        {
            fh.setPanel(this);
        }
        Deselect();
    }

    

    /// <summary>
    /// keepButton leaves the OK button visible while switching from one slot to another.
    /// </summary>
    void Deselect(bool keepButton=false)
    {
        if (selectedHero != null)
            selectedHero.ToggleSelect(false);
        selectedHero = null;
        if (!keepButton)
            okButton.gameObject.SetActive(false);
    }

    public void SelectionAccepted()
    {
        // Without a selection the click does nothing and the panel stays open.
        if (selectedHero != null)
        {
            if (sourceFountain != null)
            {
                sourceFountain.SelectedHeroForResurrection(sourceLord, sourceArmy, selectedHero.heroID);
            }else
            {
                //Defaulted to summoning circle if no fountain set
                WFCity summoningCircle = (WorldTurnManager.currentFaction as WorldSorcererLord).summmoningCircle;
                WorldUnitData resurrectedHero = Singleton<WorldArmyManager>.Me.CreateUnit(selectedHero.heroID,
                                                                                       summoningCircle.tile,
                                                                                       summoningCircle.CapturedBy,
                                                                                       false);
            }
            this.gameObject.SetActive(false);
        }
    }



    public void Select(FOLHeroSlot hero)
    {
        // Clicking the selected slot again clears it and hides OK, while clicking another slot
        // moves the marker.
        if (selectedHero != hero)
        {
            Deselect(true);
            selectedHero = hero;
            if (selectedHero != null)
            {
                selectedHero.ToggleSelect(true);
                okButton.gameObject.SetActive(true);
            }
        }
        else
        {
            Deselect();
        }
    }

    /// <summary>
    /// Keeps the fountain, lord and army for SelectionAccepted. Slot i shows dead hero i, so
    /// heroSlots needs at least as many entries as there are dead heroes; with none, the panel
    /// stays hidden.
    /// </summary>
    public void PresentHeroes(WFFountainOfLife source,WorldSorcererLord sLord,WorldArmyData sArmy)
    {
        sourceFountain = source;
        sourceLord = sLord;
        sourceArmy = sArmy;
        if (sLord.deadHeroesTemplatesIds.Count > 0)
        {
            for (int i = 0; i < sLord.deadHeroesTemplatesIds.Count; i++)
            {
                FOLHeroSlot hSlot = heroSlots[i];
                hSlot.gameObject.SetActive(true);
                IconsManager.SetIcon(Singleton<WorldArmyManager>.Me.unitsTemplate[sLord.deadHeroesTemplatesIds[i]], hSlot.heroIcon);
                hSlot.heroID = sLord.deadHeroesTemplatesIds[i];
                // The shown level is the template's default level plus the hero's progression
                // level; 2 and 3 give 5.
                hSlot.lvlLabel.text = (Singleton<WorldArmyManager>.Me.unitsTemplate[sLord.deadHeroesTemplatesIds[i]].battleStats.defaultLevel +
                                        WorldGlobal.heroesManager.heroProgession[sLord.deadHeroesTemplatesIds[i]].level).ToString();
                hSlot.nameLabel.text = Localization.Localize(Singleton<WorldArmyManager>.Me.unitsTemplate[sLord.deadHeroesTemplatesIds[i]].battleStats.name);
            }
            this.gameObject.SetActive(true);
        }        
    }

    public void PresentHeroes(WorldSorcererLord sLord)
    {
        // Clearing the fountain routes SelectionAccepted to the summoning circle; sourceLord and
        // sourceArmy keep their earlier values.
        sourceFountain = null;
        if (sLord.deadHeroesTemplatesIds.Count > 0)
        {
            for (int i = 0; i < sLord.deadHeroesTemplatesIds.Count; i++)
            {
                FOLHeroSlot hSlot = heroSlots[i];
                hSlot.gameObject.SetActive(true);
                IconsManager.SetIcon(Singleton<WorldArmyManager>.Me.unitsTemplate[sLord.deadHeroesTemplatesIds[i]], hSlot.heroIcon);
                hSlot.heroID = sLord.deadHeroesTemplatesIds[i];
                hSlot.lvlLabel.text = (Singleton<WorldArmyManager>.Me.unitsTemplate[sLord.deadHeroesTemplatesIds[i]].battleStats.defaultLevel +
                                        WorldGlobal.heroesManager.heroProgession[sLord.deadHeroesTemplatesIds[i]].level).ToString();
                hSlot.nameLabel.text = Localization.Localize(Singleton<WorldArmyManager>.Me.unitsTemplate[sLord.deadHeroesTemplatesIds[i]].battleStats.name);
            }
            this.gameObject.SetActive(true);
        }
    }

}
