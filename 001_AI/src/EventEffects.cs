using System;
using System.Collections;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using UnityEngine;

    /// <remarks/>
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="", IsNullable=false)]
    public partial class EventList {
        
        private BaseRandomEvent[] eventField;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("event")]
        public BaseRandomEvent[] @event {
            get {
                return this.eventField;
            }
            set {
                this.eventField = value;
            }
        }
    }
    
    /// <remarks/>
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    public partial class EventCondition {
        
        private Condition[] eventConditionField;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("eventCondition")]
        public Condition[] eventCondition {
            get {
                return this.eventConditionField;
            }
            set {
                this.eventConditionField = value;
            }
        }
    }
    
    /// <remarks/>
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    public partial class Condition {
        
        private eventConditionMethod[] firstArgumentField;
        
        private eventOperatorEnum[] operatorField;
        
        private eventConditionMethod[] secondArgumentField;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("firstArgument")]
        public eventConditionMethod[] firstArgument {
            get {
                return this.firstArgumentField;
            }
            set {
                this.firstArgumentField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("operator")]
        public eventOperatorEnum[] @operator {
            get {
                return this.operatorField;
            }
            set {
                this.operatorField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("secondArgument")]
        public eventConditionMethod[] secondArgument {
            get {
                return this.secondArgumentField;
            }
            set {
                this.secondArgumentField = value;
            }
        }
    }
    
    /// <remarks/>
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    public partial class eventConditionMethod {
        
        private eventConditionEnum methodField;
        
        private string[] paramsField;
        
        /// <remarks/>
        public eventConditionEnum method {
            get {
                return this.methodField;
            }
            set {
                this.methodField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("params")]
        public string[] @params {
            get {
                return this.paramsField;
            }
            set {
                this.paramsField = value;
            }
        }
    }
    
    /// <remarks/>
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    public partial class dieContainer {
        
        private DamageType damageTypeField;
        
        private int dieTypeField;
        
        private string dieCountField;
        
        /// <remarks/>
        public DamageType damageType {
            get {
                return this.damageTypeField;
            }
            set {
                this.damageTypeField = value;
            }
        }
        
        /// <remarks/>
        public int dieType {
            get {
                return this.dieTypeField;
            }
            set {
                this.dieTypeField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(DataType="integer")]
        public string dieCount {
            get {
                return this.dieCountField;
            }
            set {
                this.dieCountField = value;
            }
        }
    }
    
    /// <remarks/>
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    public partial class ValueRandomness {
        
        private object itemField;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("flatValue", typeof(int?))]
        [System.Xml.Serialization.XmlElementAttribute("randomValue", typeof(eventRandomValue), IsNullable=true)]
        public object Item {
            get {
                return this.itemField;
            }
            set {
                this.itemField = value;
            }
        }
    }

    /// <remarks/>
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    public partial class SummonHero : BaseEventEffect {
            
            /// <remarks/>
            public override IEnumerator Apply(WFCity target) {
                if (target == null) {
                    yield break;
                }

                if (SummonHeroPreparations.chosenHeroCost > ((WorldSorcererLord) WorldTurnManager.currentFaction).Gold) {
                    yield break;
                }

                if (((WorldSorcererLord) WorldTurnManager.currentFaction).GetHeroes().Count >= 6) {
                    yield break;
                }

                List<WorldTileData> tiles = target.tile.NeighboursRadiusX(WorldGlobal.eventManager.currentEvent.maxRange);
                tiles.Shuffle<WorldTileData>();
                WorldSorcererLord tempFaction = (WorldSorcererLord) WorldTurnManager.currentFaction;
                bool found = false;
                FactionRace createdRace = FactionRace.HIGH_MEN;
                while (!found)
                {
                    WorldTileData tempTile = tiles[UnityEngine.Random.Range(0, tiles.Count)];
                    tiles.Remove(tempTile);
                    if (tempTile.army == null && tempTile.IsLand && (tempTile.worldFeature == null) &&
                        (tempTile.plane.Distance(target.tile, tempTile, false) >= WorldGlobal.eventManager.currentEvent.minRange))
                    {

                        WorldUnitTemplate template = SummonHeroPreparations.chosenHero;
                        if (template != null) {
                            var result = WorldArmyManager.Me.CreateUnit(SummonHeroPreparations.chosenHero.id, tempTile, tempFaction,
                                false, WorldAI.groupID++, AIArmyType.FIELD, true);
                            if (result != null) {
                                ((WorldSorcererLord) WorldTurnManager.currentFaction).Gold -= SummonHeroPreparations.chosenHeroCost;
                                createdRace = template.race;
                                found = true;
                            } else {
                                WorldAI.groupID--;
                            }
                        }
                    }

                    if (tiles.Count == 0)
                    {
                        break;
                    }
                }

                if (found && tempFaction.isControledByPlayer) {
                    StatsAndAchievements.UnlockAchievement("RECRUIT_HERO");
                    if (tempFaction.race == FactionRace.UNHALLOWED && createdRace != FactionRace.UNHALLOWED) {
                        StatsAndAchievements.UnlockAchievement("LIVING_HERO");
                        }
                    if (tempFaction.race != FactionRace.UNHALLOWED && createdRace == FactionRace.UNHALLOWED) {
                        StatsAndAchievements.UnlockAchievement("UNDEAD_HERO");
                        }
                }

                yield break;
            }

         
            public override void EventInfo(MultiKeyLabelManager manager, BaseRandomEvent ev = null) {
                MultiKeyContainer mkc = new MultiKeyContainer();
                mkc.key = "event_" + ToString() + "_desc";
                manager.descriptions.Add(mkc);
            }

        
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    public partial class TileCorruption : BaseEventEffect {
       
         /// <remarks/>
            [System.Xml.Serialization.XmlIgnoreAttribute()]
            private int maxTiles;

            [System.Xml.Serialization.XmlIgnoreAttribute()]
            private int corruptedTiles;

            private bool refreshRequired;

            /// <remarks/>
            public ValueRandomness power;

            /// <remarks/>
            public override IEnumerator Apply(WFCity target) {
                maxTiles = 0;
                corruptedTiles = 0;
                refreshRequired = false;
               
                int range = WorldGlobal.eventManager.currentEvent.maxRange;
                List<WorldTileData> tiles = target.tile.NeighboursRadiusX(range).Where(a => !a.Corrupted && a.CanBeCorrupted).ToList();
                int chances = 3;
                maxTiles = WorldRandomEventManager.GetEventPower(power);
                while (corruptedTiles < maxTiles) {
                    //get tiles for new search
                    while (tiles.Count == 0)
                    {
                        if (chances >= 0)
                        {
                            range += 1;
                            chances--;
                            tiles = target.tile.NeighboursRadiusX(range).Where(a => !a.Corrupted && a.CanBeCorrupted).ToList();
                        }
                        else
                        {
                            break;
                        }
                    }

                    //nothing to corrupt
                    if (tiles.Count == 0) {
                        break;
                    }

                    //corrupt
                    WorldTileData tempTile = tiles[UnityEngine.Random.Range(0, tiles.Count)];
                    tiles.Remove(tempTile);
                    if (tempTile.IsVisibleByCurrentPlayer) {
                        refreshRequired = true;
                    }
                    tempTile.Corrupted = true;
                    corruptedTiles++;
                }

                if (refreshRequired) {
                    WorldGlobal.mapControl.RefreshPatchesGO(false);
                }
                yield break;
            }

            /// <remarks/>
            public override void Remove(WFCity target) {
               
            }
            public override void EventInfo(MultiKeyLabelManager manager, BaseRandomEvent ev = null) {
                if (ev == null) {
                    ev  = WorldGlobal.eventManager.currentEvent;
                }
                MultiKeyContainer mkc = new MultiKeyContainer();
                mkc.key = "event_" + ToString() + "_desc";
                mkc.args.Add(corruptedTiles.ToString());
                if (ev.affectedCities.Count == 1) {
                    mkc.args.Add(ev.affectedCities[0].name);
                }
                manager.descriptions.Add(mkc);
            }

        
    }

    /// <remarks/>
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    public partial class SummonHeroPreparations : BaseEventEffect {

        public static WorldUnitTemplate chosenHero;

        public static int chosenHeroCost;
            
            /// <remarks/>
            public override IEnumerator Apply(WFCity target) {
                if (target == null) {
                    yield break;
                }

                yield break;
            }

         
            public override void EventInfo(MultiKeyLabelManager manager, BaseRandomEvent ev = null) {
                MultiKeyContainer mkc = new MultiKeyContainer();
                mkc.key = "event_SummonHeroPreparations_desc";
                
                WorldSorcererLord factionSK = (WorldSorcererLord)WorldTurnManager.currentFaction;
                chosenHero = WorldGlobal.heroesManager.GetRandomHeroNoType(factionSK.Fame, (int)factionSK.Gold);

                if (chosenHero == null) {
                    Debug.LogError("No hero found!");
                    return;
                }
                chosenHeroCost = chosenHero.battleStats.defaultLevel * 25;

                mkc.args.Add(Localization.Localize(chosenHero.battleStats.name));
                mkc.args.Add(chosenHeroCost.ToString());
                manager.descriptions.Add(mkc);
            }
        } // end class

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    public partial class SpawnUnitsMulti : BaseEventEffect {

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public int finalBonus;

        /// <remarks/>
        public ValueRandomness power;

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("id")]
        public int[] id;

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        private List<WorldUnitData> spawnedUnits = new List<WorldUnitData>();
        
        /// <remarks/>
        public override IEnumerator Apply(WFCity target) {
            spawnedUnits.Clear();
     
            if (target == null) {
                yield break;
            }
            finalBonus = WorldRandomEventManager.GetEventPower(power);
            List<WorldTileData> tiles = target.tile.NeighboursRadiusX(WorldGlobal.eventManager.currentEvent.maxRange);
            tiles.Shuffle<WorldTileData>();
            bool found = false;
            while (!found) {
                 WorldTileData tempTile = tiles[UnityEngine.Random.Range(0, tiles.Count)];
                 tiles.Remove(tempTile);
                 if ((tempTile.army == null) && tempTile.IsLand && (tempTile.worldFeature == null) &&

                     (tempTile.plane.Distance(target.tile, tempTile, false) >= WorldGlobal.eventManager.currentEvent.minRange)) {
                         for (int i = 0; i < finalBonus; i++) {

                             var spawned = WorldArmyManager.Me.CreateUnit(id.GetRandom(), tempTile, WorldGlobal.roamingsFaction, 
                                 false, -1, AIArmyType.EMPTY, true);
                             if (spawned != null) {
                                 spawnedUnits.Add(spawned);
                             }

                         }

                         found = true;
                     }
                   if (tiles.Count == 0)
                   {
                       break;
                   }
             }
            
            yield break;
        }

            public override void EventInfo(MultiKeyLabelManager manager, BaseRandomEvent ev = null) {
                MultiKeyContainer mkc = new MultiKeyContainer();
                mkc.key = "event_" + ToString() + "_desc";
                string units = string.Empty;
                for (int i = 0; i < spawnedUnits.Count; i++) {
                    if (i > 0) {
                        units += ", ";
                    }
                    units += Localization.Localize(spawnedUnits[i].stats.name);
                }
                mkc.args.Add(units);
                manager.descriptions.Add(mkc);
            }

        
    }
    /// <remarks/>
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    public partial class SpellResearched : BaseEventEffect {
       
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public string researchedSpell = string.Empty;

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool appliedOnce;

            /// <remarks/>
            public override IEnumerator Apply(WFCity target) {
                WorldSorcererLord factionSK = (WorldSorcererLord)WorldTurnManager.currentFaction;

                if (factionSK.currentlyResearchedSpell == null) {
                    yield break;
                }

                researchedSpell = Localization.Localize(factionSK.spellsToResearch[factionSK.currentlyResearchedSpell.id].spellName);
    
                ((WorldSorcererLord)WorldTurnManager.currentFaction).LearnCurrentSpell();
                WorldGlobal.eventManager.canContinue = true;
               yield break;
            }

            /// <remarks/>
            public override void Remove(WFCity target) {
             
            }

            public override void EventInfo(MultiKeyLabelManager manager, BaseRandomEvent ev = null) {
                MultiKeyContainer mkc = new MultiKeyContainer();
                mkc.key = "event_" + ToString() + "_desc";
                mkc.args.Clear();
                mkc.args.Add(researchedSpell);
                manager.descriptions.Add(mkc);
            }

        
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    public partial class UnitRecruited : BaseEventEffect {
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
            public bool appliedOnce;

        [System.Xml.Serialization.XmlIgnoreAttribute()]
            public string constructedUnit;

        [System.Xml.Serialization.XmlIgnoreAttribute()]
            public WFCity target;

            [System.Xml.Serialization.XmlIgnoreAttribute()]
            public string researchedSpell = string.Empty;

            /// <remarks/>
            public override IEnumerator Apply(WFCity target) {
                
            this.target = target;
                constructedUnit = string.Empty;
                if (target.CurrentBuildEntry != null) {
                    WFCityBuildQueueEntry entry = target.CurrentBuildEntry;
                    if (entry.unit == null) {
                        yield break;
                    }
                    constructedUnit = target.CurrentBuildEntry.unit.battleStats.name;
                    
                    do{
                        target.HandleBuildQueue(false, true);
                    } while(target.CurrentBuildEntry == entry);
                    target.RefreshAvaliableUnits(false);
                    WorldGlobal.turnMenager.RefreshATSResources(false);
                }
             
                WorldGlobal.eventManager.canContinue = true;
                yield break;
            }

            /// <remarks/>
            public override void Remove(WFCity target) {
               
            }

            public override void EventInfo(MultiKeyLabelManager manager, BaseRandomEvent ev = null) {
                if (constructedUnit != null) {
                    MultiKeyContainer mkc = new MultiKeyContainer();
                    mkc.key = "event_" + ToString() + "_desc";
                    mkc.args.Add(Localization.Localize(constructedUnit));
                    mkc.args.Add(target.name);
                    manager.descriptions.Add(mkc);
                }
            }

        
    }
