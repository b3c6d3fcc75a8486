using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Xml;
using System.Xml.Serialization;
using UnityEngine;


/// <remarks/>
[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
[System.SerializableAttribute()]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
public class BaseRandomEvent
{
    [XmlIgnore]
    public RandomEventGUITypeEnum guiType;

    [XmlIgnore]
    public bool killMe;

    [XmlIgnore]
    public bool isNew = true;

    /// <remarks/>
    public string name;

    /// <remarks/>
    public int ID;

    /// <remarks/>
    public bool positive = false;

    /// <remarks/>
    public int rarityBonus;

    /// <remarks/>
    public EventTargetsEnum targets;

    /// <remarks/>
    [XmlElement("cityConditions")]
    public CityConditionEnum[] cityConditions;

    /// <remarks/>
    public bool onlyTargetCitiesWhereUnitIsBeingRecruited;

    /// <remarks/>
    public bool onlyTargetCitiesWhereBuildingIsBeingBuilt;

    /// <remarks/>
    public bool affectOnlyCitiesOfRace;

    /// <remarks/>
    [XmlElement("affectedRace")]
    public FactionRace[] affectedRace;

    /// <remarks/>
    public int maxRange = 3;

    /// <remarks/>
    public float minRange = 0f;

    public bool targetsAllPlayers = false;
    /// <remarks/>
    
    public string eventFamily;

    /// <remarks/>
    [XmlElement("conditions")]
    public EventCondition[] conditions;

    /// <remarks/>
    public DurationRandomness eventDuration;

    /// <remarks/>
    [XmlElement("eventAction")]
    public eventAction[] eventAction;

    // xml serialization ignored

    [XmlIgnore]
    public List<WFCity> affectedCities;

    [XmlIgnore]
    public int choice;

    [XmlIgnore]
    public BaseRandomEvent originalEvent;
    
    [XmlIgnore]
    public int finalDuration;

    [XmlIgnore]
    public int interruptChance;

    [XmlIgnore]
    public EventDurationRandomnessEnum durationType;

    public bool instant = false;
    public string icon;
    
    [XmlIgnore]
    public int cooldown;

    [XmlIgnore]
    public BaseRandomEvent clonedEvent;

    public void OnTurnStart()
    {
        if(isNew && instant == false)
        {
            isNew = false;
            return;
        }            

        if (durationType == EventDurationRandomnessEnum.Infinite)
        {
            int chance = Random.Range(0, 100);
            if (chance < interruptChance)
                Remove(!instant);
           
        }
        else
        {
            if (finalDuration-- <= 0)
            {
                Remove(!instant);
            }
        }
    }

    public void GetEventDuration()
    {    
        if(eventDuration != null)
        {
            switch (eventDuration.ItemElementName)
            {
                case ItemChoiceType.chanceToEnd:
                    durationType = EventDurationRandomnessEnum.Infinite;
                    interruptChance = ((int)eventDuration.Item);
                    break;
                case ItemChoiceType.randomNumberOfTurns:
                    durationType = EventDurationRandomnessEnum.Value;
                    finalDuration = Random.Range(((eventRandomValue)eventDuration.Item).min, ((eventRandomValue)eventDuration.Item).max);
                    break;
                case ItemChoiceType.xTurns:
                    durationType = EventDurationRandomnessEnum.Value;
                    finalDuration = ((int)eventDuration.Item);
                    break;

            }
        }
    }

    public IEnumerator Apply()
    {
        Logger.Log("event triggered: " + name, WorldGlobal.ai);
        originalEvent = this;
        BaseRandomEvent clone =  Clone();
        WorldGlobal.eventManager.currentEvent = clone;

       
        if (targetsAllPlayers)
        {
            WorldGlobal.eventManager.activeGlobalEvents.Add(clone);
        }
        else
        {
            WorldGlobal.eventManager.currentLord.activeEvents.Add(clone);
        } 

        clone.affectedCities = new List<WFCity>();
        clone.affectedCities.AddRange(GetPotentialCities());
        if(targetsAllPlayers == true)
        {            
            foreach(object o in clone.eventAction[0].actionEffects.Items)
            {
                yield return WorldGlobal.eventManager.StartCoroutine(((BaseEventEffect)o).GlobalApply());
            }
        }
        else
        {
            if (eventAction.Length == 1)
            {                
                foreach (WFCity city in clone.affectedCities)
                {
                    foreach (object o in clone.eventAction[0].actionEffects.Items)
                    {
                        yield return WorldGlobal.eventManager.StartCoroutine(((BaseEventEffect)o).Apply(city));
                    }
                }


            }
        }
            

        if (WorldTurnManager.currentFaction.isControledByPlayer)
        {
            WorldGlobal.eventManager.eventPanel.Init();
        }

        if (targetsAllPlayers)
        {

            //queue the event for every other human player
            foreach(WorldSorcererLord lord in WorldTurnManager.Sorcerers)
            {
                if(lord.isControledByPlayer && lord != WorldTurnManager.currentFaction)
                {
                    WorldGlobal.eventManager.eventsQueue[lord].Add(this);
                }
            }        
        }
        
        while (WorldGUI.me.eventPanel.gameObject.activeSelf)
        {
            yield return new WaitForSeconds(0.05f);
        }


        yield break;
    }

    public IEnumerator ApplyEvent(int whichAction)
    {
        Debug.Log("applying... " + name);
         choice = whichAction;
         //now go through selected action cities and apply the stuff, 
         if (eventAction.Length > 1)
         {
             //only 2 window events has personaly selectivly actionable cities
             foreach (WFCity city in affectedCities)
             {
                 foreach (object o in eventAction[whichAction].actionEffects.Items)
                 {
                     yield return WorldGlobal.eventManager.StartCoroutine(((BaseEventEffect)o).Apply(city));
                 }
             }
         }

         WorldGlobal.gui.eventPanel.GetComponent<EventPanel>().ShowSecondWindow(whichAction);
    }


    public void Remove(bool inform = true)
    {     
        if (targetsAllPlayers)
        {
            //getting list of disabled events of the same family and making them possible again
            List<BaseRandomEvent> removedEvents = WorldGlobal.eventManager.disabledGlobalEvents.Where(a => a.eventFamily.Equals(eventFamily)).ToList();
           
            WorldGlobal.eventManager.possibleGlobalEvents.AddRange(removedEvents);

            foreach (BaseRandomEvent ev in removedEvents)
                WorldGlobal.eventManager.disabledGlobalEvents.Remove(ev);
            
        }
        else
        {
            //getting list of disabled events of the same family and making them possible again
            List<BaseRandomEvent> removedEvents = ((WorldSorcererLord)WorldTurnManager.currentFaction).disabledLocalEvents.Where(a => a.eventFamily.Equals(eventFamily)).ToList();
           
            ((WorldSorcererLord)WorldTurnManager.currentFaction).possibleEvents.AddRange(removedEvents);

            foreach (BaseRandomEvent ev in removedEvents)
                ((WorldSorcererLord)WorldTurnManager.currentFaction).disabledLocalEvents.Remove(ev);
            
        }

        if (targetsAllPlayers)
        {
            foreach (BaseEventEffect effect in eventAction[choice].actionEffects.Items)
            {
                effect.GlobalRemove();
            }
            WorldGlobal.eventManager.activeGlobalEvents.Remove(this);

            WorldGUI.infoMessagesManager.CreateNewMessage_EventEnd(this, WorldGlobal.currentPlayerFaction);
        }
        else
        {
            foreach (WFCity city in affectedCities)
            {
                foreach (BaseEventEffect effect in eventAction[choice].actionEffects.Items)
                {
                    effect.Remove(city);
                }
            }
            ((WorldSorcererLord)WorldTurnManager.currentFaction).activeEvents.Remove(this);
            if (WorldTurnManager.currentFaction.isControledByPlayer && inform == true)
                WorldGUI.infoMessagesManager.CreateNewMessage_EventEnd(this, WorldGlobal.currentPlayerFaction);
        }
      
        
    }

    public string EventInfo()
    {
        string eventDescription = Localization.instance.Get("event" + name);

        //add description of every effect, theyr should be applikible on evert situation and stuff
        
            foreach(BaseEventEffect eff in  eventAction[choice].actionEffects.Items)
            {
                eventDescription += '\n' + eff.EffectInfo();
            }
            
        
        return eventDescription;
    }

    public BaseRandomEvent Clone()
    {
        BaseRandomEvent temp = (BaseRandomEvent)this.MemberwiseClone();

        temp.onlyTargetCitiesWhereUnitIsBeingRecruited = this.onlyTargetCitiesWhereUnitIsBeingRecruited;

        temp.ID = this.ID;
        return temp;
    }


    public List<string> Save()
    {
        List<string> data = new List<string>();
        
        //dont save globals
        if (!targetsAllPlayers)
        {
            //dont save if there no cities or all are destroyed - dont save them
            if (affectedCities.Count == 0 || affectedCities.Where(a => a != null && a.tile == null).Count() == affectedCities.Count)
            {
                return data;
            }
                
        }
        
        string line1 = "Event= ";
        line1 += WorldGlobal.eventManager.possibleEvents.IndexOf(originalEvent);

        switch (durationType)
        {
            case EventDurationRandomnessEnum.Infinite:
                line1 += " 0 " + interruptChance;
                break;
            case EventDurationRandomnessEnum.Value:
                line1 += " 1 " + finalDuration;
                break;
        }
        line1 += " " + choice;

        data.Add(line1);

        data.Add("Effects= {");
        //add description of every effect, theyr should be applikible on evert situation and stuff
        
            foreach (BaseEventEffect eff in eventAction[choice].actionEffects.Items)
            {
                string temp = eff.Save();
                if(!string.IsNullOrEmpty(temp))
                data.Add(temp);
            }        

        data.Add("}");

        if (targetsAllPlayers)
            return data;

        data.Add("Cities= {");

        foreach (WFCity city in affectedCities)
        {
            if (city == null)
            {
                //happens when loaded history has broken city placement or some test events
                continue;
            }

            if (city.tile == null)
                continue;
            data.Add(city.tile.x + " " + city.tile.y + " " + city.tile.plane.id);
        }
        data.Add("}");
            
        return data;
    }

    public List<WFCity> GetPotentialCities()
    {
        List<WFCity> temp = new List<WFCity>();
        if (targetsAllPlayers)
            return temp;

        if(targets == EventTargetsEnum.AllCities)
        {
            //get all valid cities
            temp.AddRange(WorldTurnManager.currentFaction.cities.Where(a => CanTarget(a)).ToList());
        }
        else
        {
            if(WorldTurnManager.currentFaction.cities.Count > 0)
            {
                List<WFCity> possible = WorldTurnManager.currentFaction.cities.Where(a => CanTarget(a)).ToList();
                if(possible.Count == 0)
                {
                    Debug.LogError("Event has no targets! " + name);
                }
                else
                {
                    temp.Add(possible[Random.Range(0, possible.Count)]);
                }
            }
        }

        return temp;
        
    }


    public bool CanTarget(WFCity city)
    {
        if (cityConditions != null && cityConditions.Length > 0)
        {
            foreach (CityConditionEnum cond in cityConditions)
            {
                switch (cond)
                {
                    case CityConditionEnum.hasCorrupted:
                        bool hasCorrupted = false;
                        foreach (WorldTileData tile in city.AdjacentTileList)
                        {
                            if (tile.Corrupted == true)
                            {
                                hasCorrupted = true;
                                break;
                            }
                        }
                        if (hasCorrupted == false)
                            return false;
                        break;
                    case CityConditionEnum.hasHighUnrest:
                        if (city.Unrest <= 0.5f)
                            return false;
                        break;
                    case CityConditionEnum.hasSpaceFauna:
                        if (!HasSpaceFauna(city))
                            return false;
                        break;
                    case CityConditionEnum.hasSpaceFlora:
                        if (!HasSpaceFlora(city))
                            return false;
                        break;
                    case CityConditionEnum.hasSpaceMineral:
                        if (!HasSpaceMineral(city))
                            return false;
                        break;
                    case CityConditionEnum.isCoastal:
                        if (city.HasSeaAccess == false)
                            return false;
                        break;

                }
            }
        }

        if (affectOnlyCitiesOfRace && !affectedRace.Contains(city.race))
            return false;

        if (onlyTargetCitiesWhereBuildingIsBeingBuilt)
        {
            if (city.buildQueue.Where(a => a.building != null).ToList().Count == 0)
                return false;
        }

        if (onlyTargetCitiesWhereUnitIsBeingRecruited)
        {
            if (city.buildQueue.Where(a => a.unit != null).ToList().Count == 0)
                return false;
        }
                
        return true;
    }


    public static bool HasSpaceFlora(WFCity city)
    {
        switch (city.tile.plane.type)
        {
            
            case PlaneType.AIR:
                //forest
                return (city.AdjacentTileList.Any(a => a.resource == (WorldTileResources)0 && a.worldFeature == null && a.Type == WorldTileType.FOREST));

            case PlaneType.WATER:
                //plains forest swamp
                return (city.AdjacentTileList.Any(a => a.resource == (WorldTileResources)0 && a.worldFeature == null && (a.Type == WorldTileType.FOREST || a.Type == WorldTileType.PLAIN || a.Type == WorldTileType.SWAMP)));

            case PlaneType.PARADISE:
                //almost nothing, only forrest and plain
                return (city.AdjacentTileList.Any(a => a.resource == (WorldTileResources)0 && a.worldFeature == null && (a.Type == WorldTileType.FOREST || a.Type == WorldTileType.PLAIN)));
            
            case PlaneType.PRIME:
                //plain and  swamop
                return (city.AdjacentTileList.Any(a => a.resource == (WorldTileResources)0 && a.worldFeature == null && (a.Type == WorldTileType.PLAIN || a.Type == WorldTileType.SWAMP)));
            
            case PlaneType.SHADOW:
                //swamop
                return (city.AdjacentTileList.Any(a => a.resource == (WorldTileResources)0 && a.worldFeature == null && a.Type == WorldTileType.SWAMP));
            
            default:
                return  false;
        }
    }


    //plains, forrest and shore
    public static bool HasSpaceFauna(WFCity city)
    {
        switch (city.tile.plane.type)
        {
            case PlaneType.PARADISE:
                 return (city.AdjacentTileList.Any(a => a.resource == (WorldTileResources)0 && a.worldFeature == null && (a.Type == WorldTileType.FOREST || a.Type == WorldTileType.PLAIN || a.Type == WorldTileType.NA || a.Type == WorldTileType.SHORE)));
            case PlaneType.PRIME:
                 return (city.AdjacentTileList.Any(a => a.resource == (WorldTileResources)0 && a.worldFeature == null && (a.Type == WorldTileType.FOREST || a.Type == WorldTileType.PLAIN || a.Type == WorldTileType.NA || a.Type == WorldTileType.SHORE)));
            case PlaneType.WATER:
                return (city.AdjacentTileList.Any(a => a.resource == (WorldTileResources)0 && a.worldFeature == null && (a.Type == WorldTileType.FOREST || a.Type == WorldTileType.PLAIN || a.Type == WorldTileType.NA || a.Type == WorldTileType.SHORE)));
            default:
                return false;
        }
    }


    public static bool HasSpaceMineral(WFCity city)
    {
        switch (city.tile.plane.type)
        {

            case PlaneType.PRIME:
                //mountain hill and desert
                return (city.AdjacentTileList.Any(a => a.resource == (WorldTileResources)0 && a.worldFeature == null && (a.Type == WorldTileType.MOUNTAIN || a.Type == WorldTileType.HILL || a.Type == WorldTileType.DESERT)));

            case PlaneType.FIRE:
                //forrest mountain hill and desert
                return (city.AdjacentTileList.Any(a => a.resource == (WorldTileResources)0 && a.worldFeature == null && (a.Type == WorldTileType.FOREST || a.Type == WorldTileType.MOUNTAIN || a.Type == WorldTileType.HILL || a.Type == WorldTileType.DESERT)));

            case PlaneType.EARTH:
                //mountain hill and desert
                return (city.AdjacentTileList.Any(a => a.resource == (WorldTileResources)0 && a.worldFeature == null && (a.Type == WorldTileType.MOUNTAIN || a.Type == WorldTileType.HILL || a.Type == WorldTileType.DESERT)));

            case PlaneType.AIR:
                //mountain hill and desert
                return (city.AdjacentTileList.Any(a => a.resource == (WorldTileResources)0 && a.worldFeature == null && (a.Type == WorldTileType.MOUNTAIN || a.Type == WorldTileType.HILL || a.Type == WorldTileType.DESERT)));


            case PlaneType.WATER:
                //mountain and hill
                return (city.AdjacentTileList.Any(a => a.resource == (WorldTileResources)0 && a.worldFeature == null && (a.Type == WorldTileType.MOUNTAIN || a.Type == WorldTileType.HILL)));
            case PlaneType.PARADISE:
                //mountain hill desert
                return (city.AdjacentTileList.Any(a => a.resource == (WorldTileResources)0 && a.worldFeature == null && (a.Type == WorldTileType.MOUNTAIN || a.Type == WorldTileType.HILL || a.Type == WorldTileType.DESERT)));
            case PlaneType.SHADOW:
                //mounatiun and desert
                return (city.AdjacentTileList.Any(a => a.resource == (WorldTileResources)0 && a.worldFeature == null && (a.Type == WorldTileType.MOUNTAIN || a.Type == WorldTileType.DESERT)));
            default:
                return false;
        }
    }

} //end of RandomEvent

public class SavedEvent
{
    public int id;
    public int durationType;
    public int durationValue;
    public int choice;
    public List<string[]> savedEffects = new List<string[]>();
    public List<WFCity> affectedCities = new List<WFCity>();
}

/// <remarks/>
[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
[System.SerializableAttribute()]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
public class AddCity : BaseEventEffect
{

    [XmlIgnore]
    WorldTileResources spawnedRes;


    public AddCity()
    {
    }

    public override IEnumerator Apply(WFCity target)
    {

        bool found = false;
        int range = WorldGlobal.eventManager.currentEvent.maxRange;
        List<WorldTileData> tiles = target.tile.plane.tiles.Cast<WorldTileData>().Where(a => a.IsSolid).ToList();

        while(found == false && tiles.Count > 0)
        {
            WorldTileData tempTile = tiles.GetRandom();
            tiles.Remove(tempTile);
            if (tempTile.worldFeature == null && tempTile.army == null && tempTile.IsSolid)
            {
                //check valid spawn - dont spawn city next to other cities
                if (tempTile.NeighboursXbyX(7).Any(a => a.worldFeature != null && a.worldFeature.GetType() == typeof(WFCity)))
                    continue;

                found = true;

                WFCity spawn = WorldFeaturesManager.Me.CreateCity(tempTile, target.CapturedBy, DLCManager.availableStartRaces.Where(a => a != FactionRace.UNHALLOWED && a != FactionRace.ANIMALS && a != FactionRace.SUMMONS && a != FactionRace.GIANTS && a != FactionRace.GOBLINS).ToList().GetRandom(), PopulationClass.NORMAL, 1000f);
                WorldFeaturesManager.Me.AdjustPlacement(tempTile, spawn);


                if(tempTile.tileGO != null) //if target is visible then spawn, othervise wait for exploration
                {
                    spawn.SpawnCityGOS(true);
                    WorldGlobal.mapControl.RefreshPatchesGO();
                }

                break;                
                
            }
        }


        yield break;
    }


    public override void EventInfo(MultiKeyLabelManager manager, BaseRandomEvent ev = null)
    {
        MultiKeyContainer container = new MultiKeyContainer();
        container.key = "event_" + ToString() + "_desc";
        manager.descriptions.Add(container);
    }
}


/// <remarks/>
[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
[System.SerializableAttribute()]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
public class AddFame : BaseEventEffect
{

    /// <remarks/>
    public ValueRandomness power;

    [XmlIgnore]
    public int finalBonus;

    [XmlIgnore]
    public bool appliedOnce;



    public AddFame()
    {
    }


    public override IEnumerator Apply(WFCity target)
    {

        if (appliedOnce == false)
        {
            finalBonus = WorldRandomEventManager.GetEventPower(power);

           


            WorldGlobal.eventManager.currentLord.Fame += finalBonus;
            WorldGlobal.eventManager.canContinue = true;

            appliedOnce = true;
        }


        yield break;
    }


    public override void Remove(WFCity target)
    {
        appliedOnce = false;
    }


    public override void EventInfo(MultiKeyLabelManager manager, BaseRandomEvent ev = null)
    {
        MultiKeyContainer container = new MultiKeyContainer();
        container.key = "event_" + ToString() + "_desc";
        container.args.Add(finalBonus.ToString());
        manager.descriptions.Add(container);
    }


    public override string EffectInfo()
    {
        string returnString = "event_" + ToString() + "_desc";


        returnString = string.Format(Localization.instance.Get(returnString), finalBonus.ToString());
        return returnString;
    }
}


/// <remarks/>
[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
[System.SerializableAttribute()]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
public class AddFoodProductionMultiplier : BaseEventEffect
{

    /// <remarks/>
    public ValueRandomness power;

    [XmlIgnore]
    public int finalBonus;

    [XmlIgnore]
    public bool appliedOnce;

    public AddFoodProductionMultiplier()
    {
    }


    public override IEnumerator Apply(WFCity target)
    {

        if (appliedOnce == false)
        {
            finalBonus = WorldRandomEventManager.GetEventPower(power);
            appliedOnce = true;
        }
       
        
        target.foodMultiplierEvents += ((float)finalBonus / 100f);
        WorldGlobal.eventManager.canContinue = true;
        yield break;
    }

   


    public override void Remove(WFCity target)
    {
        target.foodMultiplierEvents -= ((float)finalBonus / 100f);
        appliedOnce = false;
        WorldGlobal.eventManager.canContinue = true;
    }


    public override void EventInfo(MultiKeyLabelManager manager, BaseRandomEvent ev = null)
    {
        string key = "event_" + ToString();

        if (finalBonus < 0)
            key += "_negative";

        if(ev != null)
        {
            if (ev.affectedCities.Count > 1)
                key += "_all";
        }
        else
        {
            if (WorldGlobal.eventManager.currentEvent.affectedCities.Count > 1)
                key += "_all";
        }

        key += "_desc";
        MultiKeyContainer container = new MultiKeyContainer();
        container.key = key;

     


        container.args.Add(finalBonus.ToString());

        if (WorldGlobal.eventManager.currentEvent.affectedCities.Count == 1)
        {
            container.args.Add(WorldGlobal.eventManager.currentEvent.affectedCities[0].name);
        }

        manager.descriptions.Add(container);
    }


    public override string EffectInfo()
    {   
        string  key = "event_" + ToString();

        if (finalBonus < 0)
            key += "_negative";

        if (WorldGlobal.eventManager.currentEvent.affectedCities.Count > 1)
            key += "_all_desc";
        else
            key += "_desc_applied";

        key = string.Format(Localization.instance.Get(key), finalBonus.ToString());
        return key;
    }


    public override string Save()
    {
        return finalBonus.ToString();
    }

    public override void Load(string[] saveData, WFCity target)
    {
        finalBonus = System.Convert.ToInt32(saveData[0]);


        target.foodMultiplierEvents += ((float)finalBonus / 100f);
    }
}
