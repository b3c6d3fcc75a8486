/*
 * Writes every world faction, the heroes manager's progression and nested AI diplomacy requests as
 * indented key=value text lines, and rebuilds plain factions and sorcerer lords from those lines
 * in the same order. Writing appends to a caller-supplied List<string>, where each nested block
 * opens with a "Key= {" line and closes with a lone brace. Reading is a coroutine that walks the
 * lines through the inherited NextLine/currentSplitLine cursor; token 0 is the key and the value
 * is usually the last token. Each reader must consume exactly the lines its writer emits, so the
 * field order of the two halves has to stay in step. AI state is not applied here: it is gathered
 * into a DelayedAILoad and queued on the SaveLoadManager.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Object = System.Object;

/// <summary>
/// The manager passed at construction is used only to queue delayed AI loads; all parsing state
/// other than factionsCount lives in the base class cursor.
/// </summary>
public class SorcererLordSaver : SaverLoaderTemplate {
    private SaveLoadManager slMgr;
    /// <summary>
    /// Set from the FactionsCount line and used as the number of faction blocks the loader reads
    /// before stopping.
    /// </summary>
    private int factionsCount;

    public SorcererLordSaver(SaveLoadManager mgr)
    {
        slMgr = mgr;
    }

    /// <summary>
    /// Emits the count line first so the loader knows how many Faction blocks follow, then one
    /// block per entry of WorldTurnManager.factions in list order. Sorcerer factions nest their
    /// data one level deeper inside a SorcererLord block, while other factions write five fields
    /// directly under Faction.
    /// </summary>
    public void SaveLords(List<string> contents)
    {
        contents.Add("FactionsCount=" + WorldTurnManager.factions.Count);
        foreach (WorldFaction faction in WorldTurnManager.factions)
        {
            contents.Add("Faction= {");
            // IsSorcerer is the first line of every block because ProcessFaction chooses between
            // CreateSorcerer and CreateFaction from this line alone.
            contents.Add(Tabs(1) + "IsSorcerer=" + faction.IsSorcerer);
            if (faction.IsSorcerer)
            {
                contents.Add(Tabs(1) + "SorcererLord= {");
                // The IsSorcerer flag is taken as proof that the faction is a WorldSorcererLord;
                // sLord is used for every lord-only field below.
                WorldSorcererLord sLord = faction as WorldSorcererLord;
                contents.Add(Tabs(2) + "FactionID=" + "" + faction.factionID);
                contents.Add(Tabs(2) + "PlayerID=" + "" + sLord.pbemPlayerId);
                // The four channels share one line separated by tabs, and the loader reads them as
                // the last four tokens; for example Color=1<tab>0.5<tab>0<tab>1 gives r=1, g=0.5,
                // b=0, a=1.
                contents.Add(Tabs(2) + "Color=" + "" + faction.factionColor.r + Tabs(1) + faction.factionColor.g + Tabs(1) + faction.factionColor.b + Tabs(1) + faction.factionColor.a);
                contents.Add(Tabs(2) + "Race=" + "" + faction.race);
                contents.Add(Tabs(2) + "Player=" + "" + faction.isControledByPlayer);
                contents.Add(Tabs(2) + "MultiRace=" + "" + faction.multiRace);
                contents.Add(Tabs(2) + "SZD=" + "" + faction.startZeroDisciplines);
                contents.Add(Tabs(2) + "SZT=" + "" + faction.startZeroTiers);
                contents.Add(Tabs(2) + "Banished=" + "" + (faction as WorldSorcererLord).banished);
                contents.Add(Tabs(2) + "StartingPlane=" + "" + (faction as WorldSorcererLord).startingPlaneID);
                contents.Add(Tabs(2) + "CastedAnySpell=" + "" + faction.castAnySpell);
                contents.Add(Tabs(2) + "Active=" + "" + faction.active);
                // NRG records which global role the faction holds so the loader can reassign it: 2
                // for WorldGlobal.roamingsFaction, 3 for guardiansFaction, 0 for none. The
                // roamings check comes first, so a faction held in both roles is written as 2.
                // This branch never writes 1.
                if (WorldGlobal.roamingsFaction == faction)
                {
                    contents.Add(Tabs(2) + "NRG=2");//Roamings flag
                }
                else if (WorldGlobal.guardiansFaction == faction)
                {
                    contents.Add(Tabs(2) + "NRG=3");//Guardians flag
                }
                else
                {
                    contents.Add(Tabs(2) + "NRG=0");//Normal Faction
                }
                // A preset template is stored by id alone and looked up again on load; a custom
                // one writes -1 followed by its name, biography and icon, which the loader
                // rebuilds into a new template object.
                if (sLord.template.preset)
                    contents.Add(Tabs(2) + "TemplateID=" + "" + sLord.template.id);
                else
                {
                    contents.Add(Tabs(2) + "TemplateID=" + "" + -1);
                    contents.Add(Tabs(2) + "Name=" + "" + sLord.template.name);
                    contents.Add(Tabs(2) + "Biography=" + "" + sLord.template.bio);
                    contents.Add(Tabs(2) + "IconID=" + "" + sLord.template.iconId);
                }
                // These eight single-value lines are read back in exactly this order by
                // CreateSorcerer, mostly without key checks, so adding or moving one means
                // changing the loader at the same position.
                contents.Add(Tabs(2) + "Gold=" + "" + sLord.Gold);
                contents.Add(Tabs(2) + "Mana=" + "" + sLord.manaCrystals);
                contents.Add(Tabs(2) + "NegativeEnergy=" + "" + sLord.NegativeEnergy);
                contents.Add(Tabs(2) + "Food=" + "" + sLord.Food);
                contents.Add(Tabs(2) + "BasePower=" + "" + sLord.basePower);
                contents.Add(Tabs(2) + "TaxRate=" + "" + sLord.TaxRate);
                contents.Add(Tabs(2) + "SpellcraftLevel=" + "" + sLord.spellcraft);
                contents.Add(Tabs(2) + "SpellcraftProgress=" + "" + sLord.spellcraftCurrentExpenditure);
                // The three designation values share one line; the loader reads them as tokens 1,
                // 2 and 3 in this order.
                contents.Add(Tabs(2) + "PowerDesignation=" + "" + sLord.PowerManaDesignation + Tabs(1) + sLord.PowerResearchDesignation + Tabs(1) + sLord.PowerSpellcraftDesignation);
                contents.Add(Tabs(2) + "RemainingSpellcraft=" + "" + sLord.remainingSpellcraftItems + Tabs(1) + sLord.remainingSpellcraftSpells);
                // The tab after the key still leaves the value as token 1, which is where the
                // loader reads Fame from.
                contents.Add(Tabs(2) + "Fame=" + Tabs(1) + sLord.RawFame);
                contents.Add(Tabs(2) + "Disciplines= {");
                // With no disciplines the value line is left out entirely, so the loader checks
                // whether the line after the opener is already the closing brace.
                if (sLord.disciplines.Count > 0)
                {
                    string dis = Tabs(2);
                    foreach (DisciplineEnum d in sLord.disciplines)
                    {
                        dis += Tabs(1) + "" + d;
                    }
                    contents.Add(dis);
                }
                contents.Add(Tabs(2) + "}");
                contents.Add(Tabs(2) + "Tiers= {");
                // Unlike disciplines, the tiers value line is written even when the array is
                // empty, and the loader reads one value line here without any brace check.
                string tiers = Tabs(2);
                foreach (int t in sLord.tiers)
                {
                    tiers += Tabs(1) + "" + t;
                }
                contents.Add(tiers);
                contents.Add(Tabs(2) + "}");
                contents.Add(Tabs(2) + "TacticalSpells= {");
                // Only spell ids, the dictionary keys, are saved; the loader clones the full spell
                // definitions from SpellManager by id. An empty spellbook writes no value line.
                if (sLord.tacticalSpellbook.Count > 0)
                {
                    string tSpells = Tabs(2);
                    foreach (KeyValuePair<int, TacticalSpell> pair in sLord.tacticalSpellbook)
                    {
                        tSpells += Tabs(1) + "" + pair.Key;
                    }
                    contents.Add(tSpells);
                }
                contents.Add(Tabs(2) + "}");
                contents.Add(Tabs(2) + "StrategicSpells= {");
                if (sLord.strategicSpellbook.Count > 0)
                {
                    string sSpells = Tabs(2);
                    foreach (KeyValuePair<int, StrategicSpell> pair in sLord.strategicSpellbook)
                    {
                        sSpells += Tabs(1) + "" + pair.Key;
                    }
                    contents.Add(sSpells);
                }
                contents.Add(Tabs(2) + "}");
                contents.Add(Tabs(2) + "StoredSpells= {");
                // One line per stored spell holding its id and overload count; the loader keeps
                // reading such lines until the closing brace.
                foreach (StrategicSpell spell in sLord.storedSpells)
                {
                    contents.Add(Tabs(3) + spell.id + Tabs(1) + spell.overloadCount);
                }
                contents.Add(Tabs(2) + "}");
                contents.Add(Tabs(2) + "ResearchSpells= {");
                // One line per spell being researched, holding its id and current research cost.
                foreach (KeyValuePair<int, GeneralSpell> i in sLord.spellsToResearch)
                {
                    contents.Add(Tabs(3) + i.Value.id + Tabs(1) + i.Value.currentResearchCost);
                }
                contents.Add(Tabs(2) + "}");
                // The current cast spell is optional; when present, its id, overload and cost are
                // three consecutive lines that the loader consumes together.
                if (sLord.currentlyCastSpell != null)
                {
                    contents.Add(Tabs(2) + "CurrentCastSpellName=" + "" + sLord.currentlyCastSpell.id);
                    contents.Add(Tabs(2) + "CurrentCastSpellOverload=" + "" + sLord.currentlyCastSpell.overloadCount);
                    contents.Add(Tabs(2) + "CurrentCastSpellCost=" + "" + sLord.currentlyCastSpell.currentCastCost);
                }
                if (sLord.currentlyResearchedSpell != null)
                {
                    contents.Add(Tabs(2) + "CurrentResearchedSpellName=" + "" + sLord.currentlyResearchedSpell.id);
                }
                // The whole CraftingQueue block is skipped when the queue is empty, and the loader
                // checks for its key before parsing. Queue items carry TotalCost and
                // CurrentExpenditure after SpecialAbilities, while vault items below do not, so
                // the two loader loops differ by those two lines.
                if (sLord.itemsCraftingQueue.Count > 0)
                {
                    contents.Add(Tabs(2) + "CraftingQueue= {");
                    foreach (Item item in sLord.itemsCraftingQueue)
                    {
                        contents.Add(Tabs(3) + "Item= {");
                        contents.Add(Tabs(4) + "ID=" + "" + item.itemId);
                        contents.Add(Tabs(4) + "SID=" + "" + item.spawnId);
                        contents.Add(Tabs(4) + "Type=" + "" + item.type);
                        contents.Add(Tabs(4) + "SubType=" + "" + item.subType);
                        contents.Add(Tabs(4) + "Material=" + "" + item.material);
                        contents.Add(Tabs(4) + "CustomName=" + "" + item.customName);
                        contents.Add(Tabs(4) + "Name=" + "" + item.itemName);
                        contents.Add(Tabs(4) + "Enhancement=" + "" + item.enhancement);
                        contents.Add(Tabs(4) + "Value=" + "" + item.itemValue);
                        // All abilities go on one line after the key, so an item with none still
                        // writes a bare SpecialAbilities line, which the loader reads as an empty
                        // list.
                        string abs = Tabs(4) + "SpecialAbilities=" + "";
                        foreach (ItemSpecialAbility ab in item.specialAbilities)
                        {
                            abs += Tabs(1) + "" + ab;
                        }
                        contents.Add(abs);
                        contents.Add(Tabs(4) + "TotalCost=" + "" + item.cost);
                        contents.Add(Tabs(4) + "CurrentExpenditure=" + "" + item.currentExpenditure);
                        contents.Add(Tabs(3) + "}");
                    }
                    contents.Add(Tabs(2) + "}");
                }
                
                if (sLord.items.Count > 0)
                {
                    contents.Add(Tabs(2) + "ItemsVault= {");
                    foreach (Item item in sLord.items)
                    {
                        contents.Add(Tabs(3) + "Item= {");
                        contents.Add(Tabs(4) + "ID=" + "" + item.itemId);
                        contents.Add(Tabs(4) + "SID=" + "" + item.spawnId);
                        contents.Add(Tabs(4) + "Type=" + "" + item.type);
                        contents.Add(Tabs(4) + "SubType=" + "" + item.subType);
                        contents.Add(Tabs(4) + "Material=" + "" + item.material);
                        contents.Add(Tabs(4) + "CustomName=" + "" + item.customName);
                        contents.Add(Tabs(4) + "Name=" + "" + item.itemName);
                        contents.Add(Tabs(4) + "Enhancement=" + "" + item.enhancement);
                        contents.Add(Tabs(4) + "Value=" + "" + item.itemValue);
                        string abs = Tabs(4) + "SpecialAbilities=" + "";
                        foreach (ItemSpecialAbility ab in item.specialAbilities)
                        {
                            abs += Tabs(1) + "" + ab;
                        }
                        contents.Add(abs);
                        contents.Add(Tabs(3) + "}");
                    }
                    contents.Add(Tabs(2) + "}");
                }
                // Dead hero template ids are written one per line with no key; the loader parses
                // token 0 of each until the closing brace.
                if (sLord.deadHeroesTemplatesIds.Count>0)
                {
                    contents.Add(Tabs(2) + "DeadHeroes= {");
                    foreach (int hero in sLord.deadHeroesTemplatesIds)
                    {
                        contents.Add(Tabs(4) + hero);
                    }
                    contents.Add(Tabs(2) + "}");
                }

                #region AI
                // The AI block is written for every sorcerer lord, in the order StrengthPosition,
                // Base, Diplomacy blocks, Characteristics, History; LoadAISorcererLord walks the
                // same order.
                contents.Add(Tabs(2) + "AI= {");

                contents.Add(Tabs(3) + "StrengthPosition=" + sLord.AIStats.lastCheckStrengthPosition);

                contents.Add(Tabs(3) + "Base= {");
                foreach (var pair in sLord.AIStats.BaseSliders)
                {
                    // Each base slider line is type=value<tab>wAMod; the loader takes the type
                    // from token 0 and the two numbers as the last two tokens.
                    contents.Add(Tabs(4) + pair.Key + "=" + pair.Value.value + Tabs(1) + pair.Value.wAMod);
                }
                contents.Add(Tabs(3) + "}");

                foreach (var pair in sLord.AIStats.diplomacyStats)
                {
                    // Only counterpart factions that are currently active get a Diplomacy block,
                    // so the loaded diplomacy lists cover just those factions.
                    if (pair.Key.active)
                    {
                        contents.Add(Tabs(3) + "Diplomacy= {");

                        contents.Add(Tabs(4) + "Faction=" + pair.Key.factionID);
                        contents.Add(Tabs(4) + "EverMet=" + pair.Value.everMet);
                        contents.Add(Tabs(4) + "CurrentState=" + pair.Value.currentState);
                        contents.Add(Tabs(4) + "CurrentStateID=" + pair.Value.currentStateId);
                        contents.Add(Tabs(4) + "FlagRequest="+pair.Value.newRequestFlag);

                        contents.Add(Tabs(4) + "State= {");
                        foreach (KeyValuePair<AIDiplomacySliderType, AIDiplomacySlider> i in pair.Value.DiplomacySliders)
                        {
                            contents.Add(Tabs(5) + i.Key + "=" + i.Value.value + Tabs(1) + i.Value.progression + Tabs(1) + i.Value.progressionBonus);
                        }
                        contents.Add(Tabs(4) + "}");

                        contents.Add(Tabs(4) + "History= {");
                        foreach (var i in pair.Value.statesHistory)
                        {
                            contents.Add(Tabs(5) + i.state + Tabs(1) + i.turnNumber);
                        }
                        contents.Add(Tabs(4) + "}");

                        contents.Add(Tabs(4) + "Requests= {");
                        foreach (var i in pair.Value.turnBasedRequests)
                        {
                            // The request's list index is written as its block key; the loader
                            // ignores it and relies on the order of the blocks instead.
                            contents.Add(Tabs(5) + pair.Value.turnBasedRequests.IndexOf(i) + "= {");
                            // SR holds sender, recipient and, when present, the third faction id;
                            // the loader tells the two forms apart by token count and stores -1
                            // when the third id is missing.
                            if (i.other != null)
                            {
                                contents.Add(Tabs(6) + "SR=" + i.sender.factionID + Tabs(1) + i.recipient.factionID + Tabs(1) + i.other.factionID);
                            }
                            else
                            {
                                contents.Add(Tabs(6) + "SR=" + i.sender.factionID + Tabs(1) + i.recipient.factionID);
                            }
                            contents.Add(Tabs(6) + "KeyState=" + i.mainKey + Tabs(1) + i.state);
                            contents.Add(Tabs(6) + "Added=" + i.addedToTurnBasedRequests);
                            // Offset 6 nests the body one tab inside this request's fields; the
                            // nested end requests inside it are written with afterRequest set.
                            SaveRequestBody(contents, 6, i.requestBody);

                            // Each backup subject history becomes its own BackupSH block after the
                            // body; with none, the request closes right after RequestBody and
                            // CreateRequest skips its backup loop.
                            foreach (var s in i.backupSubjectsHistory)
                            {
                                contents.Add(Tabs(6) + "BackupSH= {");
                                contents.Add(Tabs(7) + "Main=" + s.type + Tabs(1) + s.side);
                                string tps = Tabs(7) + "Ints=";
                                foreach (var type in s.ints)
                                {
                                    tps += Tabs(1) + type;
                                }
                                contents.Add(tps);
                                tps = Tabs(7) + "Strings=";
                                foreach (var type in s.strings)
                                {
                                    tps += Tabs(1) + type;
                                }
                                contents.Add(tps);
                                contents.Add(Tabs(6) + "}");
                            }
                            contents.Add(Tabs(5) + "}");
                        }
                        contents.Add(Tabs(4) + "}");
                        contents.Add(Tabs(3) + "}");
                    }
                }

                // Characteristics are written one enum name per line, and the loader parses each
                // with Enum.Parse until the closing brace.
                contents.Add(Tabs(3) + "Characteristics= {");
                foreach (AICharacteristic characteristic in sLord.AIStats.characteristics)
                {
                    contents.Add(Tabs(4) + characteristic);
                }
                contents.Add(Tabs(3) + "}");

                contents.Add(Tabs(3) + "History= {");
                foreach (AIDiplomacyRequestHistory requestHistory in sLord.AIStats.requestsHistory)
                {
                    contents.Add(Tabs(4) + "RH= {");
                    // The Main line packs turn, sender id, recipient id, key, state and tb; the
                    // loader reads tokens 1 to 5 and reads tb only when a seventh token is
                    // present.
                    contents.Add(Tabs(5) + "Main=" + requestHistory.turn + Tabs(1) + requestHistory.senderID + Tabs(1) + requestHistory.recipientID + Tabs(1) + requestHistory.key + Tabs(1) + requestHistory.state + Tabs(1) + requestHistory.tb);
                    contents.Add(Tabs(5) + "Subjects= {");
                    foreach (AIDiplomacySubjectHistory history in requestHistory.subjects)
                    {
                        contents.Add(Tabs(6) + "SH= {");
                        contents.Add(Tabs(7) + "Main=" + history.type + Tabs(1) + history.side);
                        string ts = Tabs(7) + "Ints=";
                        foreach (var type in history.ints)
                        {
                            ts += Tabs(1) + type;
                        }
                        contents.Add(ts);
                        ts = Tabs(7) + "Strings=";
                        foreach (var type in history.strings)
                        {
                            ts += Tabs(1) + type;
                        }
                        contents.Add(ts);
                        contents.Add(Tabs(6) + "}");
                    }
                    contents.Add(Tabs(5) + "}");
                    contents.Add(Tabs(4) + "}");
                }
                contents.Add(Tabs(3) + "}");

                contents.Add(Tabs(2) + "}");
                contents.Add(Tabs(1) + "}");
                #endregion
            }
            else
            {
                // A plain faction writes only its id, colour, race, active flag and NRG, one tab
                // deep; it writes no Player or Neutral line, so CreateFaction falls back to false
                // for both.
                contents.Add(Tabs(1) + "FactionID=" + "" + faction.factionID);
                contents.Add(Tabs(1) + "Color=" + "" + faction.factionColor.r + Tabs(1) + faction.factionColor.g + Tabs(1) + faction.factionColor.b + Tabs(1) + faction.factionColor.a);
                contents.Add(Tabs(1) + "Race=" + "" + faction.race);
                contents.Add(Tabs(1) + "Active=" + faction.active);
                if (WorldGlobal.roamingsFaction == faction)
                {
                    contents.Add(Tabs(1)+"NRG=2");//Roamings flag
                }
                else if (WorldGlobal.guardiansFaction == faction)
                {
                    contents.Add(Tabs(1)+"NRG=3");//Guardians flag
                }
                else if (faction.isNeutralCityFaction)
                {
                    // NRG=1 is the only way a neutral city faction is recorded, and CreateFaction
                    // turns it back into isNeutralCityFaction.
                    contents.Add(Tabs(1) + "NRG=1");//Neutral City Faction
                }
                else
                {
                    contents.Add(Tabs(1)+"NRG=0");//Normal Faction
                }
            }
            // Every faction block ends with this unindented brace, and both Create methods finish
            // with the cursor on it so the next faction's two NextLine calls line up.
            contents.Add("}");
        }
    }

    /// <summary>
    /// Calls RefreshHeroesManager before iterating heroProgession. Entries with a null value are
    /// skipped, Level is written only when above zero, and the two lists only when non-empty, so a
    /// reader has to treat all three as optional.
    /// </summary>
    public void SaveHeroesManager(List<string> contents)
    {
        WorldGlobal.heroesManager.RefreshHeroesManager();
        contents.Add("HeroesManager= {");
        foreach (var hero in WorldGlobal.heroesManager.heroProgession)
        {
            // A null progression entry writes nothing at all, not even its ID, so the saved hero
            // count can be smaller than the dictionary's.
            if (hero.Value == null)
                continue;
            contents.Add(Tabs(1) + "Hero= {");
            contents.Add(Tabs(2) + "ID= " + hero.Key);
            if (hero.Value.level > 0)
                contents.Add(Tabs(2) + "Level= " + hero.Value.level);
            if (hero.Value.levelUpAbilities.Count > 0)
            {
                contents.Add(Tabs(2) + "LvlUpAbilities= {");
                foreach (var ability in hero.Value.levelUpAbilities)
                {
                    contents.Add(Tabs(3) + ability);
                }
                contents.Add(Tabs(2) + "}");
            }
            if (hero.Value.levelUpSpells.Count > 0)
            {
                contents.Add(Tabs(2) + "LvlUpSpells= {");
                foreach (var spell in hero.Value.levelUpSpells)
                {
                    contents.Add(Tabs(3) + spell);
                }
                contents.Add(Tabs(2) + "}");
            }
            contents.Add(Tabs(1) + "}");
        }
        contents.Add("}");
    }

    /// <summary>
    /// Writes a request body as one block per side, each holding one Sub block per subject. With
    /// afterRequest true, used only for the body of a subject's turnBasedEndRequest, the IntVals,
    /// EndRequest, EndSubject, EndSubjectKey and Turns lines are left out, so the recursion goes at
    /// most one level deeper. Offset is the tab depth of the RequestBody opener; sides sit one tab
    /// deeper and subject fields three.
    /// </summary>
    public void SaveRequestBody(List<string> contents, int offset, Dictionary<AIDiplomacySide, HashSet<AIDiplomacySubject>> body, bool afterRequest = false)
    {
        contents.Add(Tabs(offset) + "RequestBody= {");
        foreach (var subject in body)
        {
            contents.Add(Tabs(offset+1) + subject.Key + "= {");
            foreach (AIDiplomacySubject sub in subject.Value)
            {
                contents.Add(Tabs(offset+2) + "Sub= {");
                // IntVals are written only when the list exists and is non-empty; CreateSubject
                // creates the list only when it sees this line.
                if (sub.intValues != null && sub.intValues.Count>0 && !afterRequest)
                {
                    string ts = Tabs(offset+3) + "IntVals=";
                    foreach (var value in sub.intValues)
                    {
                        ts += Tabs(1) + value;
                    }
                    contents.Add(ts);
                }
                contents.Add(Tabs(offset+3) + "State=" + sub.state);
                contents.Add(Tabs(offset+3) + "StateChange=" + sub.stateChange);
                contents.Add(Tabs(offset+3) + "Subject=" + sub.subject);
                contents.Add(Tabs(offset+3) + "SkipFirstCheck=" + sub.skipFirstCheck);
                contents.Add(Tabs(offset+3) + "SkipFirstResolve=" + sub.skipFirstResolve);
                contents.Add(Tabs(offset+3) + "Threat=" + sub.threat);
                if (sub.turnBasedEndRequest != null && !afterRequest)
                {
                    contents.Add(Tabs(offset+3) + "EndRequest= {");
                    // The nested end request writes only sender and recipient and no BackupSH
                    // blocks, so on load CreateRequest sets otherForLoad to -1 and skips its
                    // backup loop.
                    contents.Add(Tabs(offset+4) + "SR=" + sub.turnBasedEndRequest.sender.factionID + Tabs(1) + sub.turnBasedEndRequest.recipient.factionID);
                    contents.Add(Tabs(offset+4) + "KeyState=" + sub.turnBasedEndRequest.mainKey + Tabs(1) + sub.turnBasedEndRequest.state);
                    contents.Add(Tabs(offset+4) + "Added=" + sub.turnBasedEndRequest.addedToTurnBasedRequests);
                    // Passing true here stops the nested body from writing its own EndRequest,
                    // which bounds the depth at two bodies.
                    SaveRequestBody(contents, offset+4, sub.turnBasedEndRequest.requestBody, true);
                    contents.Add(Tabs(offset+3) + "}");
                }
                if (sub.turnBasedEndSubject != null && !afterRequest)
                {
                    contents.Add(Tabs(offset+3) + "EndSubject= {");
                    // The end subject's state, stateChange and subject share one line with no key;
                    // CreateSubject reads them as tokens 0, 1 and 2.
                    contents.Add(Tabs(offset+4) + sub.turnBasedEndSubject.state + Tabs(1) + sub.turnBasedEndSubject.stateChange + Tabs(1) + sub.turnBasedEndSubject.subject);
                    string ts = Tabs(offset+4) + "Resources=";
                    foreach (var resType in sub.turnBasedEndSubject.worldResources)
                    {
                        ts += Tabs(1) + resType;
                    }
                    contents.Add(ts);
                    contents.Add(Tabs(offset+3) + "}");
                }
                // EndSubjectKey and Turns are always present for a top-level subject and absent in
                // nested ones; CreateSubject reads each only when its key matches.
                if (!afterRequest)
                    contents.Add(Tabs(offset+3) + "EndSubjectKey=" + sub.turnBasedEndSubjectSide);
                if (!afterRequest)
                    contents.Add(Tabs(offset+3) + "Turns=" + sub.turnCount);
                if (sub.worldResources != null && sub.worldResources.Count>0)
                {
                    string ts = Tabs(offset+3) + "Resources=";
                    foreach (var resType in sub.worldResources)
                    {
                        ts += Tabs(1) + resType;
                    }
                    contents.Add(ts);
                }
                contents.Add(Tabs(offset+2) + "}");
            }
            contents.Add(Tabs(offset+1) + "}");
        }
        contents.Add(Tabs(offset) + "}");
    }

    /// <summary>
    /// Coroutine entry for the faction section. It reads one line, then runs ProcessLine on each
    /// line until continueLoad turns false, which only the FactionsCount branch does after loading
    /// every faction; lines with other keys are passed over one at a time, with a frame yielded
    /// after each.
    /// </summary>
    public IEnumerator LoadLords()
    {
        continueLoad = true;
        NextLine();
        while (continueLoad)
        {
            // StartCoroutine runs on the SaveLoadManager singleton, and yielding on the returned
            // coroutine waits until ProcessLine finishes before the next line is read.
            yield return Singleton<SaveLoadManager>.Me.StartCoroutine(ProcessLine(currentSplitLine));
            NextLine();
            yield return null;
        }
    }

    IEnumerator ProcessLine(string[] split)
    {
        switch (split[0])
        {
            // Reads the count from the last token, then loads that many faction blocks. For each,
            // the first NextLine lands on the "Faction= {" opener and the second on its IsSorcerer
            // line, which is why each Create method must finish on its faction's closing brace.
            // The null yield between factions spreads the work across frames.
            case "FactionsCount":
                factionsCount = Convert.ToInt32(currentSplitLine[currentSplitLine.Length - 1]);
                for (int i = 0; i < factionsCount; i++)
                {
                    NextLine(); //Faction = {
                    NextLine();
                    ProcessFaction();
                    yield return null;
                }
                continueLoad = false;
                break;
            // Faction openers are consumed inside the FactionsCount loop, so this case has nothing
            // to do.
            case "Faction":
                break;
        }
        yield return null;
    }

    /// <summary>
    /// Dispatches on the IsSorcerer value; a first line with any other key or value creates nothing
    /// in that iteration.
    /// </summary>
    void ProcessFaction()
    {
        if (currentSplitLine[0] == "IsSorcerer" && currentSplitLine[currentSplitLine.Length - 1] == "True")
        {
            CreateSorcerer();
        }
        else if (currentSplitLine[0] == "IsSorcerer" && currentSplitLine[currentSplitLine.Length - 1] == "False")
        {
            CreateFaction();
        }
    }

    /// <summary>
    /// Rebuilds a non-sorcerer faction from FactionID, Color and Race, followed by optional Player,
    /// Neutral and Active lines and the NRG line. Each optional key is read only when present and
    /// defaults to false otherwise. The faction is added to WorldTurnManager.factions, and becomes
    /// currentFaction when player-controlled.
    /// </summary>
    void CreateFaction()
    {
        Debug.Log("Loading Faction");
        //IsSorcerer = False
        NextLine();
        // The NextLine above moved from IsSorcerer to the FactionID line, so the id is its last
        // token.
        int id = Convert.ToInt32(currentSplitLine[currentSplitLine.Length - 1]);
        NextLine();
        Color factionColor = new Color((float)Convert.ToDouble(currentSplitLine[currentSplitLine.Length - 4]),
            (float)Convert.ToDouble(currentSplitLine[currentSplitLine.Length - 3]),
            (float)Convert.ToDouble(currentSplitLine[currentSplitLine.Length - 2]),
            (float)Convert.ToDouble(currentSplitLine[currentSplitLine.Length - 1]));
        NextLine();
        FactionRace race = (FactionRace)Enum.Parse(typeof (FactionRace), currentSplitLine[currentSplitLine.Length - 1]);
        NextLine();
        // Each optional key consumes its line only on a match, so the cursor stays put for the
        // next check when the key is absent.
        bool isPlayer = false;
        if (currentSplitLine[0] == "Player")
        {
            isPlayer = Convert.ToBoolean(currentSplitLine[currentSplitLine.Length - 1]);
            NextLine();
        }
        bool neutral = false;
        if (currentSplitLine[0] == "Neutral")
        {
            neutral = Convert.ToBoolean(currentSplitLine[currentSplitLine.Length - 1]);
            NextLine();
        }
        bool active = false;
        if (currentSplitLine[0] == "Active")
        {
            active = Convert.ToBoolean(currentSplitLine[currentSplitLine.Length - 1]);
            NextLine();
        }
        // The NextLine below moves from the NRG line to the faction's closing brace, where
        // ProcessLine expects the cursor.
        int nrg = 0;
        if (currentSplitLine[0] == "NRG")
        {
            nrg = int.Parse(currentSplitLine[currentSplitLine.Length - 1]);
        }
        NextLine();

        WorldFaction faction = new WorldFaction(factionColor, race);
        faction.factionID = id;
        faction.isControledByPlayer = isPlayer;
        faction.isNeutralCityFaction = neutral;
        faction.active = active;
        WorldTurnManager.factions.Add(faction);
        // factionId is incremented once for every faction loaded, sorcerer or not.
        WorldTurnManager.factionId++;
        if (faction.isControledByPlayer)
            WorldTurnManager.currentFaction = faction;

        // NRG 2 and 3 reinstall the faction as the global roamings or guardians faction and force
        // it active regardless of the saved Active value; NRG 1 marks it as a neutral city
        // faction.
        switch (nrg)
        {
            case 1:
                faction.isNeutralCityFaction = true;
                break;
            case 2:
                WorldGlobal.roamingsFaction = faction;
                faction.active = true;
                break;
            case 3:
                WorldGlobal.guardiansFaction = faction;
                faction.active = true;
                break;
        }
    }

    /// <summary>
    /// Parses one SorcererLord block line by line in the order SaveLords writes it: it builds a
    /// WorldSorcererLord from the template, overwrites its state from the file, passes the AI block
    /// to LoadAISorcererLord, and only then adds the lord to WorldTurnManager.factions. PlayerID,
    /// MultiRace, Banished, CastedAnySpell, Active, RemainingSpellcraft, Fame and the optional
    /// blocks are checked by key, so saves without them still load with defaults.
    /// </summary>
    void CreateSorcerer()
    {
        //SorcererLord = {
        Debug.Log("Loading Sorcerer Lord");
        // The first NextLine moves from IsSorcerer to the SorcererLord opener, and the second
        // moves to FactionID.
        NextLine();
        //FactionID=
        NextLine();
        int factionID = Convert.ToInt32(currentSplitLine[currentSplitLine.Length - 1]);
        NextLine();
        // pbemPlayerId stays 0 when no PlayerID line exists.
        uint pbemPlayerId = 0;
        if (currentSplitLine[0] == "PlayerID")
        {
            pbemPlayerId = Convert.ToUInt32(currentSplitLine[currentSplitLine.Length - 1]);
            NextLine();
        }
        Color factionColor = new Color((float) Convert.ToDouble(currentSplitLine[currentSplitLine.Length - 4]),
            (float) Convert.ToDouble(currentSplitLine[currentSplitLine.Length - 3]),
            (float) Convert.ToDouble(currentSplitLine[currentSplitLine.Length - 2]),
            (float) Convert.ToDouble(currentSplitLine[currentSplitLine.Length - 1]));
        NextLine();
        FactionRace race = (FactionRace)Enum.Parse(typeof (FactionRace), currentSplitLine[currentSplitLine.Length - 1]);
        NextLine();
        bool player = Convert.ToBoolean(currentSplitLine[currentSplitLine.Length - 1]);
        NextLine();
        // The MultiRace, SZD and SZT flags are read from token 1 of three consecutive lines. If
        // MultiRace is missing, all three stay false and neither following line is consumed.
        bool[] bools = new bool[3];
        if (currentSplitLine[0] == "MultiRace")
        {
            bools[0] = Convert.ToBoolean(currentSplitLine[1]);
            NextLine();
            bools[1] = Convert.ToBoolean(currentSplitLine[1]);
            NextLine();
            bools[2] = Convert.ToBoolean(currentSplitLine[1]);
            NextLine();
        }

        bool banished = false;
        if (currentSplitLine[0] == "Banished")
        {
            banished = Convert.ToBoolean(currentSplitLine[1]);
            NextLine();
        }
        // StartingPlane has no key check: whatever line the cursor is on after the optional
        // Banished line is taken as the plane id.
        int startingPlaneId = Convert.ToInt32(currentSplitLine[currentSplitLine.Length - 1]);
        NextLine();
        bool castAnySpell = false;

        if (currentSplitLine[0] == "CastedAnySpell")
        {
            castAnySpell = Convert.ToBoolean(currentSplitLine[currentSplitLine.Length - 1]);
            NextLine();
        }

        // active defaults to true for a sorcerer, unlike the false default in CreateFaction.
        bool active = true;
        if (currentSplitLine[0] == "Active")
        {
            active = Convert.ToBoolean(currentSplitLine[currentSplitLine.Length - 1]);
            NextLine();
        }
        // The NRG line is read without checking its key; its role is applied only after the lord
        // is added to the faction list.
        int nrg = int.Parse(currentSplitLine[currentSplitLine.Length - 1]);

        NextLine();
        int templateID = Convert.ToInt32(currentSplitLine[currentSplitLine.Length - 1]);
        SorcererLordTemplate template;
        // -1 marks a custom template. Name and biography are rebuilt by joining every token after
        // the key with single spaces; for example, tokens Name, Iron, Crown give "Iron Crown". The
        // template's tiers, disciplines, base power and starting resources are zeroed, and the
        // lord's own values for these are set from later lines.
        if (templateID == -1)
        {
            template = new SorcererLordTemplate();
            NextLine();
            string name = string.Empty;
            for (int i = 1; i < currentSplitLine.Length; i++)
            {
                if(i<currentSplitLine.Length-1)
                    name += currentSplitLine[i] + " ";
                else
                    name += currentSplitLine[i];
            }
            template.name = name;
            NextLine();
            string bio = string.Empty;
            for (int i = 1; i < currentSplitLine.Length; i++)
            {
                if (i < currentSplitLine.Length - 1)
                    bio += currentSplitLine[i] + " ";
                else
                    bio += currentSplitLine[i];
            }
            template.bio = bio;
            NextLine();
            template.iconId = Convert.ToInt32(currentSplitLine[currentSplitLine.Length - 1]);
            template.tiers = new int[]{};
            template.disciplines = new List<DisciplineEnum>();
            template.basePower = 0;
            template.startMana = 0;
            template.startGold = 0;
        }
        else
        {
            // A preset template is looked up by the same saved id in Constants.SLTemplates.
            template = Constants.SLTemplates.Find(t => t.id == Convert.ToInt32(currentSplitLine[currentSplitLine.Length-1]));
        }

        // The lord is built first so that the fields read below overwrite whatever the constructor
        // set from the template.
        WorldSorcererLord sorcererLord = new WorldSorcererLord(factionColor, race, template, player, true);
        sorcererLord.factionID = factionID;
        sorcererLord.pbemPlayerId = pbemPlayerId;
        sorcererLord.banished = banished;
        sorcererLord.startingPlaneID = startingPlaneId;
        sorcererLord.castAnySpell = castAnySpell;
        sorcererLord.active = active;
        // possibleEvents gets a new list holding the event manager's events that do not target all
        // players.
        sorcererLord.possibleEvents = new List<BaseRandomEvent>(WorldGlobal.eventManager.possibleEvents.Where(a => !a.targetsAllPlayers));
        sorcererLord.multiRace = bools[0];
        sorcererLord.startZeroDisciplines = bools[1];
        sorcererLord.startZeroTiers = bools[2];
        //Gold=
        NextLine();
        sorcererLord.Gold = Convert.ToSingle(currentSplitLine[currentSplitLine.Length - 1]);
        //Mana=
        NextLine();
        sorcererLord.manaCrystals = Convert.ToSingle(currentSplitLine[currentSplitLine.Length - 1]);
        //NegativeEnergy=
        NextLine();
        sorcererLord.NegativeEnergy = Convert.ToSingle(currentSplitLine[currentSplitLine.Length - 1]);
        //Food=
        NextLine();
        sorcererLord.Food = Convert.ToSingle(currentSplitLine[currentSplitLine.Length - 1]);
        //BasePower=
        NextLine();
        sorcererLord.basePower = Convert.ToInt32(currentSplitLine[currentSplitLine.Length - 1]);
        NextLine();
        sorcererLord.TaxRate = Convert.ToInt32(currentSplitLine[currentSplitLine.Length - 1]);
        NextLine();
        sorcererLord.spellcraft = Convert.ToInt32(currentSplitLine[currentSplitLine.Length - 1]);
        NextLine();
        sorcererLord.spellcraftCurrentExpenditure = Convert.ToInt32(currentSplitLine[currentSplitLine.Length - 1]);
        // spellcraftTotalExpenditure is not saved; it is derived as current expenditure plus twice
        // the spellcraft level, so level 3 with 5 spent gives 5 + 6 = 11.
        sorcererLord.spellcraftTotalExpenditure = sorcererLord.spellcraftCurrentExpenditure + 2*sorcererLord.spellcraft;
        NextLine();
        sorcererLord.PowerManaDesignation = Convert.ToSingle(currentSplitLine[1]);
        sorcererLord.PowerResearchDesignation = Convert.ToSingle(currentSplitLine[2]);
        sorcererLord.PowerSpellcraftDesignation = Convert.ToSingle(currentSplitLine[3]);
        NextLine();
        // When RemainingSpellcraft is absent, linePointer is stepped back by one so the NextLine
        // before the Fame check reads this same line again, and both remaining counts default to
        // the spellcraft level.
        if (currentSplitLine[0] == "RemainingSpellcraft")
        {
            sorcererLord.remainingSpellcraftItems = Convert.ToInt32(currentSplitLine[1]);
            sorcererLord.remainingSpellcraftSpells = Convert.ToInt32(currentSplitLine[2]);
        }
        else
        {
            SaveLoadManager.linePointer--;
            sorcererLord.remainingSpellcraftItems = sorcererLord.spellcraft;
            sorcererLord.remainingSpellcraftSpells = sorcererLord.spellcraft;
        }
        NextLine();
        // Fame is optional in the same way; stepping linePointer back leaves the Disciplines
        // opener to be reached by the next NextLine.
        if (currentSplitLine[0] == "Fame")
            sorcererLord.Fame = Convert.ToInt32(currentSplitLine[1]);
        else
            SaveLoadManager.linePointer--;
        //Disciplines = {
        List<DisciplineEnum> disciplineEnums = new List<DisciplineEnum>();
        // These two calls pass the Disciplines opener and land on either the value line or, for an
        // empty list, the closing brace. Values are read from token 0 because the value line has
        // only leading tabs before them and no key.
        NextLine();
        NextLine();
        if (currentSplitLine[0] != "}")
        {
            for (int i = 0; i < currentSplitLine.Length; i++)
            {
                disciplineEnums.Add((DisciplineEnum) Enum.Parse(typeof (DisciplineEnum), currentSplitLine[i]));
            }
            NextLine();
        }
        //Tiers = {
        sorcererLord.disciplines = disciplineEnums;
        // Tiers always has a value line, so it is read without a brace check, with each token
        // becoming one tier in order; the last NextLine lands on the closing brace.
        NextLine();
        NextLine();
        int[] tiers = new int[currentSplitLine.Length];
        for (int i = 0; i < currentSplitLine.Length; i++)
        {
            tiers[i] = Convert.ToInt32(currentSplitLine[i]);
        }
        sorcererLord.tiers = tiers;
        NextLine();
        //TacticalSpells = {
        List<TacticalSpell> tacticalSpells = new List<TacticalSpell>();
        NextLine();
        NextLine();
        if (currentSplitLine[0] != "}")
        {
            for (int i = 0; i < currentSplitLine.Length; i++)
            {
                // Each id is cloned from SpellManager.spellsAndAbilities.tacticalSpells, and the
                // spellbook entry added below, keyed by id, holds a further clone.
                tacticalSpells.Add(SpellManager.spellsAndAbilities.tacticalSpells.Where(s => s.id == Convert.ToInt32(currentSplitLine[i])).ToArray()[0].Clone());
            }
            NextLine();
        }
        foreach (var spell in tacticalSpells)
        {
            sorcererLord.tacticalSpellbook.Add(spell.id, spell.Clone());
        }
        //StrategicSpells = {
        List<StrategicSpell> strategicSpells = new List<StrategicSpell>();
        NextLine();
        NextLine();
        // Strategic ids that are missing from SpellManager.strategicSpellDictionary are dropped
        // rather than loaded, both here and in the stored spells below.
        if (currentSplitLine[0] != "}")
        {
            for (int i = 0; i < currentSplitLine.Length; i++)
            {
                if(SpellManager.strategicSpellDictionary.ContainsKey(Convert.ToInt32(currentSplitLine[i])))
                    strategicSpells.Add(SpellManager.spellsAndAbilities.strategicSpells.Where(s => s.id == Convert.ToInt32(currentSplitLine[i])).ToArray()[0].Clone());
            }
            NextLine();
        }
        foreach (var spell in strategicSpells)
        {
            sorcererLord.strategicSpellbook.Add(spell.id, spell.Clone());
        }

        //StoredSpells = {
        List<StrategicSpell> spells = new List<StrategicSpell>();
        NextLine();
        NextLine();
        // Each stored spell line is id then overload count; the loop runs until a line whose last
        // token is the closing brace.
        while (currentSplitLine[currentSplitLine.Length - 1] != "}")
        {
            if(!SpellManager.strategicSpellDictionary.ContainsKey(Convert.ToInt32(currentSplitLine[0])))
            {
                NextLine();
                continue;
            }

            StrategicSpell spell =
                SpellManager.spellsAndAbilities.strategicSpells.Where(
                    s => s.id == Convert.ToInt32(currentSplitLine[0])).ToArray()[0].Clone();
            spell.overloadCount = Convert.ToInt32(currentSplitLine[1]);
            spells.Add(spell);
            NextLine();
        }
        sorcererLord.storedSpells = spells;
        // SpellLoadingLaterOverride runs once the spellbooks and stored spells are set, and before
        // the research spells are matched against potentialSpells.
        sorcererLord.SpellLoadingLaterOverride();
        //}
        List<GeneralSpell> generalSpells = new List<GeneralSpell>();
        NextLine();
        NextLine();
        // Each line is an id then a research cost. Ids absent from potentialSpells are logged and
        // skipped; the others are cloned with the saved cost and keyed by id in spellsToResearch.
        while (currentSplitLine[currentSplitLine.Length - 1] != "}")
        {
            int id = Convert.ToInt32(currentSplitLine[0]);
            if (!sorcererLord.potentialSpells.ContainsKey(id))
            {
                Debug.Log("id: " + id + " error");
            }
            else
            {
                GeneralSpell spell = sorcererLord.potentialSpells[id].Clone();
                spell.currentResearchCost = Convert.ToInt32(currentSplitLine[currentSplitLine.Length - 1]);
                generalSpells.Add(spell);
            }
            NextLine();
        }

        foreach (var spell in generalSpells)
        {
            sorcererLord.spellsToResearch.Add(spell.id, spell);
        }
        //}
        //CurrentCastSpellName=
        NextLine();
        // If the constructed lord already has a currentlyCastSpell, its fields are overwritten.
        // Otherwise the spell becomes the strategicSpellbook entry with the saved id, so the cast
        // spell and that entry are the same object and the overload and cost set here show on
        // both.
        if (currentSplitLine[0] == "CurrentCastSpellName")
        {
            if (sorcererLord.currentlyCastSpell != null)
            {
                sorcererLord.currentlyCastSpell.id = Convert.ToInt32(currentSplitLine[currentSplitLine.Length - 1]);
                NextLine();
                sorcererLord.currentlyCastSpell.overloadCount = Convert.ToInt32(currentSplitLine[currentSplitLine.Length - 1]);
                NextLine();
                sorcererLord.currentlyCastSpell.currentCastCost = Convert.ToInt32(currentSplitLine[currentSplitLine.Length - 1]);
            }
            else
            {
                sorcererLord.currentlyCastSpell = sorcererLord.strategicSpellbook.Where(s => s.Key == Convert.ToInt32(currentSplitLine[currentSplitLine.Length - 1])).ToArray()[0].Value;
                NextLine();
                sorcererLord.currentlyCastSpell.overloadCount = Convert.ToInt32(currentSplitLine[currentSplitLine.Length - 1]);
                NextLine();
                sorcererLord.currentlyCastSpell.currentCastCost = Convert.ToInt32(currentSplitLine[currentSplitLine.Length - 1]);
            }
            NextLine();
        }
        if (currentSplitLine[0] == "CurrentResearchedSpellName")
        {
            if (sorcererLord.currentlyResearchedSpell != null)
            {
                sorcererLord.currentlyResearchedSpell.id = Convert.ToInt32(currentSplitLine[currentSplitLine.Length - 1]);
            }
            else
            {
                // A missing currentlyResearchedSpell is created as a bare GeneralSpell carrying
                // only the id and an icon, looked up in the tactical dictionary first and then in
                // the strategic one.
                sorcererLord.currentlyResearchedSpell = new GeneralSpell();
                sorcererLord.currentlyResearchedSpell.id = Convert.ToInt32(currentSplitLine[currentSplitLine.Length - 1]);
                if (SpellManager.tacticalSpellDictionary.ContainsKey(sorcererLord.currentlyResearchedSpell.id))
                    sorcererLord.currentlyResearchedSpell.icon = SpellManager.tacticalSpellDictionary[sorcererLord.currentlyResearchedSpell.id].icon;
                else if (SpellManager.strategicSpellDictionary.ContainsKey(sorcererLord.currentlyResearchedSpell.id))
                    sorcererLord.currentlyResearchedSpell.icon = SpellManager.strategicSpellDictionary[sorcererLord.currentlyResearchedSpell.id].icon;
            }
            NextLine();
        }
        // The loop runs while the current line is an Item opener, reading each field from token 1.
        // Its last two NextLine calls pass the item's closing brace and land on the next Item
        // opener or on the queue's closing brace; the NextLine after the loop moves on to the next
        // section key.
        if (currentSplitLine[0] == "CraftingQueue")
        {
            NextLine();
            while (currentSplitLine[0].Equals("Item"))
            {
                NextLine();
                int id = Convert.ToInt32(currentSplitLine[1]);
                NextLine();
                int sID = Convert.ToInt32(currentSplitLine[1]);
                NextLine();
                ItemType type = (ItemType) Enum.Parse(typeof (ItemType), currentSplitLine[1]);
                NextLine();
                ItemSubType subType = (ItemSubType) Enum.Parse(typeof (ItemSubType), currentSplitLine[1]);
                NextLine();
                // The base item is created from type, subtype and material, and the saved ids and
                // fields then replace its defaults.
                WorldTileResources mat = (WorldTileResources) Enum.Parse(typeof (WorldTileResources), currentSplitLine[1]);
                Item item = ItemManager.CreateBaseItem(type, subType, mat, 0);
                item.itemId = id;
                item.spawnId = sID;
                NextLine();
                item.customName = Convert.ToBoolean(currentSplitLine[1]);
                NextLine();
                // The item name is rebuilt like template names, with single spaces between the
                // tokens after the key.
                string name = string.Empty;
                for (int i = 1; i < currentSplitLine.Length; i++)
                {
                    name += currentSplitLine[i];
                    if(i!=currentSplitLine.Length-1)
                        name+=" ";
                }
                item.itemName = name;
                NextLine();
                item.enhancement = Convert.ToInt32(currentSplitLine[1]);
                NextLine();
                // Value is optional; without it the cursor is already on the SpecialAbilities
                // line.
                if (currentSplitLine[0] == "Value")
                {
                    item.itemValue = Convert.ToInt32(currentSplitLine[1]);
                    NextLine();
                }
                List<ItemSpecialAbility> abs = new List<ItemSpecialAbility>();
                // Every token after the SpecialAbilities key is one ability; a bare key line gives
                // an empty list.
                for (int i = 1; i < currentSplitLine.Length; i++)
                {
                    abs.Add((ItemSpecialAbility) Enum.Parse(typeof (ItemSpecialAbility), currentSplitLine[i]));
                }
                item.specialAbilities = abs;
                NextLine();
                item.cost = Convert.ToInt32(currentSplitLine[1]);
                NextLine();
                item.currentExpenditure = Convert.ToInt32(currentSplitLine[1]);
                sorcererLord.itemsCraftingQueue.Add(item);
                NextLine();
                NextLine();
            }
            NextLine();
        }
        // Vault items use the same layout as queue items minus TotalCost and CurrentExpenditure,
        // so after the abilities line the cursor moves straight to the item's closing brace.
        if (currentSplitLine[0] == "ItemsVault")
        {
            NextLine();
            while (currentSplitLine[0].Equals("Item"))
            {
                NextLine();
                int id = Convert.ToInt32(currentSplitLine[1]);
                NextLine();
                int sID = Convert.ToInt32(currentSplitLine[1]);
                NextLine();
                ItemType type = (ItemType) Enum.Parse(typeof (ItemType), currentSplitLine[1]);
                NextLine();
                ItemSubType subType = (ItemSubType) Enum.Parse(typeof (ItemSubType), currentSplitLine[1]);
                NextLine();
                WorldTileResources mat = (WorldTileResources) Enum.Parse(typeof (WorldTileResources), currentSplitLine[1]);
                Item item = ItemManager.CreateBaseItem(type, subType, mat, 0);
                item.itemId = id;
                item.spawnId = sID;
                NextLine();
                item.customName = Convert.ToBoolean(currentSplitLine[1]);
                NextLine();
                string name = string.Empty;
                for (int i = 1; i < currentSplitLine.Length; i++)
                {
                    name += currentSplitLine[i];
                    if (i != currentSplitLine.Length - 1)
                        name += " ";
                }
                item.itemName = name;
                NextLine();
                item.enhancement = Convert.ToInt32(currentSplitLine[1]);
                NextLine();
                if (currentSplitLine[0] == "Value")
                {
                    item.itemValue = Convert.ToInt32(currentSplitLine[1]);
                    NextLine();
                }
                List<ItemSpecialAbility> abs = new List<ItemSpecialAbility>();
                for (int i = 1; i < currentSplitLine.Length; i++)
                {
                    abs.Add((ItemSpecialAbility) Enum.Parse(typeof (ItemSpecialAbility), currentSplitLine[i]));
                }
                item.specialAbilities = abs;
                sorcererLord.items.Add(item);
                NextLine();
                NextLine();
            }
            NextLine();
        }
        // Dead hero ids are read from token 0 until the closing brace; the NextLine after the loop
        // moves to the AI opener.
        if (currentSplitLine[0] == "DeadHeroes")
        {
            NextLine();
            while (currentSplitLine[0]!="}")
            {
                sorcererLord.deadHeroesTemplatesIds.Add(int.Parse(currentSplitLine[0]));
                NextLine();
            }
            NextLine();
        }

        // The AI opener is checked by key; LoadAISorcererLord returns with the cursor on the
        // SorcererLord closing brace.
        if (currentSplitLine[0] == "AI")
        {
            LoadAISorcererLord(sorcererLord);
        }

        // The lord joins WorldTurnManager.factions only after its whole block has been parsed, so
        // the list order matches the save order. A player-controlled lord becomes both the current
        // faction and WorldGlobal.currentPlayerFaction.
        WorldTurnManager.factions.Add((WorldFaction)sorcererLord);
        WorldTurnManager.factionId++;
        if (sorcererLord.isControledByPlayer)
        {
            WorldTurnManager.currentFaction = sorcererLord;
            WorldGlobal.currentPlayerFaction = sorcererLord;
        }

        // Unlike CreateFaction, taking the roamings or guardians role does not force the lord
        // active, and NRG 1 changes nothing.
        switch (nrg)
        {
            case 1:
                //Should not be Sorcerer Lord
                break;
            case 2:
                WorldGlobal.roamingsFaction = sorcererLord;
                break;
            case 3:
                WorldGlobal.guardiansFaction = sorcererLord;
                break;
        }
        // Moves from the SorcererLord closing brace to the faction's closing brace, where
        // ProcessLine expects the cursor.
        NextLine();
        //}
    }

    /// <summary>
    /// Gathers the AI block into a DelayedAILoad rather than applying it, and keeps faction
    /// references as ids, since factions later in the save are not yet in WorldTurnManager.factions
    /// at this point. Diplomacy data goes into parallel lists with one entry per Diplomacy block,
    /// so index i of factions, everMets, currentStates, currentStateIds, flagRequests,
    /// diplomacySliders, diplomacyHistories and turnBasedRequests all describe the same
    /// counterpart.
    /// </summary>
    private void LoadAISorcererLord(WorldSorcererLord sl)
    {
        DelayedAILoad load = new DelayedAILoad();
        
        load.sLord = sl;
        Dictionary<AIBaseSliderType, AIBaseSlider> bs = new Dictionary<AIBaseSliderType, AIBaseSlider>();
        // Moves from the AI opener to StrengthPosition; the two calls after reading it pass the
        // Base opener and land on the first slider line.
        NextLine();
        load.lastCheckStrength = Convert.ToInt32(currentSplitLine[currentSplitLine.Length-1]);
        NextLine();
        NextLine();
        while(currentSplitLine[currentSplitLine.Length-1]!="}")
        {
            AIBaseSliderType type = (AIBaseSliderType) Enum.Parse(typeof(AIBaseSliderType), currentSplitLine[0]);
            AIBaseSlider slider = new AIBaseSlider();
            slider.type = type;
            slider.value = (float)Convert.ToDouble(currentSplitLine[currentSplitLine.Length-2]);
            slider.wAMod = (float) Convert.ToDouble(currentSplitLine[currentSplitLine.Length - 1]);
            bs.Add(type, slider);
            NextLine();
        }
        load.baseSliders = bs;

        NextLine();
        // The while condition alone cannot stop at Characteristics, because that opener also ends
        // in a brace token, so the loop breaks once the line is no longer a Diplomacy opener.
        if (currentSplitLine[0] == "Diplomacy")
        {
            while (currentSplitLine[currentSplitLine.Length - 1] != "}")
            {
                if (currentSplitLine[0] != "Diplomacy")
                    break;
                NextLine();
                int faction = Convert.ToInt32(currentSplitLine[currentSplitLine.Length - 1]);
                load.factions.Add(faction);
                NextLine();
                bool everMet = Convert.ToBoolean(currentSplitLine[currentSplitLine.Length - 1]);
                load.everMets.Add(everMet);
                NextLine();
                AIRelationsState state = (AIRelationsState)Enum.Parse(typeof(AIRelationsState), currentSplitLine[currentSplitLine.Length - 1]);
                load.currentStates.Add(state);
                NextLine();
                int current = Convert.ToInt32(currentSplitLine[currentSplitLine.Length - 1]);
                load.currentStateIds.Add(current);
                NextLine();
                bool flag = Convert.ToBoolean(currentSplitLine[currentSplitLine.Length - 1]);
                load.flagRequests.Add(flag);
                NextLine();
                NextLine();
                Dictionary<AIDiplomacySliderType, AIDiplomacySlider> sliders =new Dictionary<AIDiplomacySliderType, AIDiplomacySlider>();
                while (currentSplitLine[currentSplitLine.Length - 1] != "}")
                {
                    // Sliders are created through the constructor and then take value, progression
                    // and progressionBonus from tokens 1 to 3.
                    AIDiplomacySlider slider = new AIDiplomacySlider((AIDiplomacySliderType)Enum.Parse(typeof(AIDiplomacySliderType), currentSplitLine[0]), 0, 10, 0.1f);
                    slider.value = (float) Convert.ToDouble(currentSplitLine[1]);
                    slider.progression = (float) Convert.ToDouble(currentSplitLine[2]);
                    slider.progressionBonus = (float) Convert.ToDouble(currentSplitLine[3]);
                    sliders.Add(slider.type, slider);
                    NextLine();
                }
                load.diplomacySliders.Add(sliders);

                NextLine();
                NextLine();
                List<AIRelationsStateHistory> his = new List<AIRelationsStateHistory>();
                while (currentSplitLine[currentSplitLine.Length-1]!="}")
                {
                    AIRelationsStateHistory history;
                    history = new AIRelationsStateHistory();
                    history.state = (AIRelationsState) Enum.Parse(typeof (AIRelationsState), currentSplitLine[0]);
                    history.turnNumber = Convert.ToInt32(currentSplitLine[1]);
                    his.Add(history);
                    NextLine();
                }
                load.diplomacyHistories.Add(his);

                NextLine();
                NextLine();
                // Each request block is parsed by CreateRequest, which returns on the request's
                // closing brace; the NextLine after it lands on the next request or the Requests
                // closing brace.
                List<AIDiplomacyRequest> reqs = new List<AIDiplomacyRequest>();
                while (currentSplitLine[currentSplitLine.Length - 1] != "}")
                {
                    //SR=
                    AIDiplomacyRequest req = new AIDiplomacyRequest();
                    req = CreateRequest(req);
                    //}
                    reqs.Add(req);
                    NextLine();
                }
                load.turnBasedRequests.Add(reqs);
                // These two calls pass the Requests and Diplomacy closing braces and land on the
                // next Diplomacy opener or on Characteristics.
                NextLine();
                NextLine();
            }
        }

        // After this loop the cursor is on the Characteristics closing brace, and the NextLine
        // below moves to the History opener.
        if (currentSplitLine[0] == "Characteristics")
        {
            NextLine();
            while (currentSplitLine[currentSplitLine.Length - 1] != "}")
            {
                load.characteristics.Add((AICharacteristic)Enum.Parse(typeof(AICharacteristic), currentSplitLine[0]));
                NextLine();
            }
        }

        NextLine();
        if (currentSplitLine[0] == "History")
        {
            List<AIDiplomacyRequestHistory> requestHistories = new List<AIDiplomacyRequestHistory>();
            AIDiplomacyRequestHistory requestHistory = null;
            AIDiplomacySubjectHistory history = null;
            NextLine();
            while (currentSplitLine[currentSplitLine.Length - 1] != "}")
            {
                requestHistory = new AIDiplomacyRequestHistory();
                NextLine();
                // Tokens 1 to 5 of the Main line are turn, sender, recipient, key and state; tb
                // stays at its default unless a seventh token is present.
                requestHistory.turn = Convert.ToInt32(currentSplitLine[1]);
                requestHistory.senderID= Convert.ToInt32(currentSplitLine[2]);
                requestHistory.recipientID = Convert.ToInt32(currentSplitLine[3]);
                requestHistory.key = (AIDiplomacyKey) Enum.Parse(typeof (AIDiplomacyKey), currentSplitLine[4]);
                requestHistory.state = (AIDiplomacyRequestState) Enum.Parse(typeof (AIDiplomacyRequestState), currentSplitLine[5]);
                if(currentSplitLine.Length == 7)
                    requestHistory.tb = Convert.ToBoolean(currentSplitLine[6]);
                NextLine();
                requestHistory.subjects = new List<AIDiplomacySubjectHistory>();
                NextLine();
                while (currentSplitLine[currentSplitLine.Length - 1] != "}")
                {
                    history = new AIDiplomacySubjectHistory();
                    NextLine();
                    history.type = (AIDiplomacySubjectType)Enum.Parse(typeof(AIDiplomacySubjectType), currentSplitLine[1]);
                    history.side = (AIDiplomacySide)Enum.Parse(typeof(AIDiplomacySide), currentSplitLine[2]);
                    NextLine();
                    history.ints = new List<int>();
                    for (int i = 1; i < currentSplitLine.Length; i++)
                    {
                        history.ints.Add(Convert.ToInt32(currentSplitLine[i]));
                        
                    }
                    NextLine();
                    history.strings = new List<string>();
                    for (int i = 1; i < currentSplitLine.Length; i++)
                    {
                        history.strings.Add(currentSplitLine[i]);    
                    }
                    requestHistory.subjects.Add(history);
                    NextLine();
                    NextLine();
                }
                requestHistories.Add(requestHistory);
                NextLine();
                NextLine();
            }
            load.requestsHistory = requestHistories;
        }
        else
        {
            // With no History block the cursor is stepped back by one, so the two closing NextLine
            // calls below still land on the SorcererLord closing brace.
            SaveLoadManager.linePointer--;
        }
        // The load is queued on the manager here; the two calls below pass the AI closing brace
        // and land on the SorcererLord closing brace.
        slMgr.delayedLoad.aiLordsToLoad.Add(load);
        NextLine();
        NextLine();
    }

    /// <summary>
    /// Starts on a request's index opener and reads SR, KeyState, Added and the body, keeping
    /// sender, recipient and third faction as ids in the ForLoad fields. It returns on the
    /// request's closing brace, or, for a nested end request, on the EndRequest closing brace.
    /// </summary>
    private AIDiplomacyRequest CreateRequest(AIDiplomacyRequest req)
    {
        NextLine();
        //SR=
        req.senderForLoad = Convert.ToInt32(currentSplitLine[1]);
        req.recipientForLoad = Convert.ToInt32(currentSplitLine[2]);
        if (currentSplitLine.Length > 3)
            req.otherForLoad = Convert.ToInt32(currentSplitLine[3]);
        else
            req.otherForLoad = -1;
        //KeyState=
        NextLine();
        // KeyState holds the key and the state as its last two tokens.
        req.mainKey = (AIDiplomacyKey)Enum.Parse(typeof(AIDiplomacyKey), currentSplitLine[currentSplitLine.Length - 2]);
        req.state = (AIDiplomacyRequestState)Enum.Parse(typeof(AIDiplomacyRequestState), currentSplitLine[currentSplitLine.Length - 1]);
        NextLine();
        req.addedToTurnBasedRequests = Convert.ToBoolean(currentSplitLine[currentSplitLine.Length - 1]);
        req = CreateRequestBody(req);
        NextLine();
        // Each BackupSH block is Main, Ints and Strings lines followed by its closing brace; the
        // loop ends on the request's closing brace, whose last token is a brace.
        if (currentSplitLine[0] == "BackupSH")
        {
            req.backupSubjectsHistory = new List<AIDiplomacySubjectHistory>();
            while (currentSplitLine[currentSplitLine.Length - 1] != "}")
            {
                AIDiplomacySubjectHistory history = new AIDiplomacySubjectHistory();
                NextLine();
                history.type = (AIDiplomacySubjectType) Enum.Parse(typeof (AIDiplomacySubjectType), currentSplitLine[1]);
                history.side = (AIDiplomacySide) Enum.Parse(typeof (AIDiplomacySide), currentSplitLine[2]);
                NextLine();
                history.ints = new List<int>();
                for (int i = 1; i < currentSplitLine.Length; i++)
                {
                    history.ints.Add(Convert.ToInt32(currentSplitLine[i]));

                }
                NextLine();
                history.strings = new List<string>();
                for (int i = 1; i < currentSplitLine.Length; i++)
                {
                    history.strings.Add(currentSplitLine[i]);
                }
                req.backupSubjectsHistory.Add(history);
                NextLine();
                NextLine();
            }
        }
        return req;
    }

    /// <summary>
    /// The two NextLine calls pass the Added line and the RequestBody opener, landing on the first
    /// side opener or on the body's closing brace. Each side name is the second-to-last token of
    /// its "Side= {" line. The method returns with the cursor on the body's closing brace.
    /// </summary>
    public AIDiplomacyRequest CreateRequestBody(AIDiplomacyRequest req)
    {
        NextLine();
        NextLine();
        req.requestBody = new Dictionary<AIDiplomacySide, HashSet<AIDiplomacySubject>>();
        while (currentSplitLine[currentSplitLine.Length - 1] != "}")
        {
            AIDiplomacySide side =
                (AIDiplomacySide)Enum.Parse(typeof(AIDiplomacySide), currentSplitLine[currentSplitLine.Length - 2]);
            //{
            HashSet<AIDiplomacySubject> subjects = new HashSet<AIDiplomacySubject>();
            NextLine();
            while (currentSplitLine[currentSplitLine.Length - 1] != "}")
            {
                //Sub= {
                AIDiplomacySubject sub = new AIDiplomacySubject();
                sub = CreateSubject(sub);
                //}
                subjects.Add(sub);
                NextLine();
            }
            req.requestBody.Add(side, subjects);
            NextLine();
        }
        return req;
    }

    /// <summary>
    /// Starts on a Sub opener and reads optional fields in the fixed order SaveRequestBody writes
    /// them. Each check consumes its line only when the key matches, so absent keys, such as those
    /// left out of nested bodies, are skipped. Keys must appear in that order, because one met
    /// after a later check would be passed over by the next pass's NextLine. Returns on the Sub
    /// closing brace.
    /// </summary>
    AIDiplomacySubject CreateSubject(AIDiplomacySubject subject)
    {
        while (currentSplitLine[currentSplitLine.Length - 1] != "}")
        {
            //Sub= {
            NextLine();
            // IntVals values are appended, and the list is created only when the subject has none
            // yet.
            if (currentSplitLine[0] == "IntVals")
            {
                if (subject.intValues == null)
                    subject.intValues = new List<int>();
                for (int i = 1; i < currentSplitLine.Length; i++)
                {
                    subject.intValues.Add(Convert.ToInt32(currentSplitLine[i]));
                }
                NextLine();
            }
            if (currentSplitLine[0] == "State")
            {
                subject.state =
                    (AIDiplomacySubjectState)
                        Enum.Parse(typeof(AIDiplomacySubjectState), currentSplitLine[currentSplitLine.Length - 1]);
                NextLine();
            }
            if (currentSplitLine[0] == "StateChange")
            {
                subject.stateChange =
                    (AIRelationsState)
                        Enum.Parse(typeof(AIRelationsState), currentSplitLine[currentSplitLine.Length - 1]);
                NextLine();
            }
            if (currentSplitLine[0] == "Subject")
            {
                subject.subject =
                    (AIDiplomacySubjectType)
                        Enum.Parse(typeof(AIDiplomacySubjectType), currentSplitLine[currentSplitLine.Length - 1]);
                NextLine();
            }
            if (currentSplitLine[0] == "SkipFirstCheck")
            {
                subject.skipFirstCheck =
                    Convert.ToBoolean(currentSplitLine[currentSplitLine.Length - 1]);
                NextLine();
            }
            if (currentSplitLine[0] == "SkipFirstResolve")
            {
                subject.skipFirstResolve =
                    Convert.ToBoolean(currentSplitLine[currentSplitLine.Length - 1]);
                NextLine();
            }
            if (currentSplitLine[0] == "Threat")
            {
                subject.threat =
                    (AIDiplomacyThreat)Enum.Parse(typeof(AIDiplomacyThreat), currentSplitLine[currentSplitLine.Length - 1]);
                NextLine();
            }
            // CreateRequest returns on the EndRequest closing brace, and the NextLine after it
            // moves to the following key.
            if (currentSplitLine[0] == "EndRequest")
            {
                subject.turnBasedEndRequest = new AIDiplomacyRequest();
                subject.turnBasedEndRequest = CreateRequest(subject.turnBasedEndRequest);
                NextLine();
            }
            // Reads the unkeyed state line, then the Resources line, whose values are added only
            // when present; the two final calls pass the EndSubject closing brace and land on
            // EndSubjectKey.
            if (currentSplitLine[0] == "EndSubject")
            {
                //EndSubject= {
                subject.turnBasedEndSubject = new AIDiplomacySubject();
                NextLine();
                subject.turnBasedEndSubject.state = (AIDiplomacySubjectState)Enum.Parse(typeof(AIDiplomacySubjectState), currentSplitLine[0]);
                subject.turnBasedEndSubject.stateChange = (AIRelationsState)Enum.Parse(typeof(AIRelationsState), currentSplitLine[1]);
                subject.turnBasedEndSubject.subject = (AIDiplomacySubjectType)Enum.Parse(typeof(AIDiplomacySubjectType), currentSplitLine[2]);
                NextLine();
                if (currentSplitLine.Length > 1)
                {
                    if (subject.turnBasedEndSubject.worldResources == null)
                        subject.turnBasedEndSubject.worldResources = new List<WorldTileResources>();
                    for (int i = 1; i < currentSplitLine.Length; i++)
                    {
                        subject.turnBasedEndSubject.worldResources.Add(
                            (WorldTileResources)Enum.Parse(typeof(WorldTileResources), currentSplitLine[i]));
                    }
                }
                NextLine();
                NextLine();
            }
            if (currentSplitLine[0] == "EndSubjectKey")
            {
                subject.turnBasedEndSubjectSide =
                    (AIDiplomacySide)
                        Enum.Parse(typeof(AIDiplomacySide), currentSplitLine[currentSplitLine.Length - 1]);
                NextLine();
            }
            if (currentSplitLine[0] == "Turns")
            {
                subject.turnCount =
                    Convert.ToInt32(currentSplitLine[currentSplitLine.Length - 1]);
                NextLine();
            }
            // A bare Resources key adds nothing; after its NextLine the cursor is on the Sub
            // closing brace, which ends the loop.
            if (currentSplitLine[0] == "Resources")
            {
                if (currentSplitLine.Length > 1)
                {
                    if (subject.worldResources == null)
                        subject.worldResources = new List<WorldTileResources>();
                    for (int i = 1; i < currentSplitLine.Length; i++)
                    {
                        subject.worldResources.Add((WorldTileResources)Enum.Parse(typeof(WorldTileResources), currentSplitLine[i]));
                    }
                }
                NextLine();
            }
            //}
        }
        return subject;
    }
}
