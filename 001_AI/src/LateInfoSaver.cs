/*
 * Writes two blocks of end-of-save data as indented text lines (sorcerer battle history first,
 * then each faction's info notifications), and reads them back in the same order. Save appends
 * lines to a shared list. The load coroutines walk the same text forward with NextLine, so each
 * parser has to consume exactly the lines its writer produced, in the same order; otherwise every
 * later read is misaligned. Diplomacy request bodies are handed to the lordsSaver on the manager
 * passed to the constructor. Loaded notifications are not stored directly: each one is rebuilt
 * through the info message manager's typed CreateNewMessage calls.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

/// <summary>
/// Pairs the writer and reader for the battle history and notification blocks, using the line
/// helpers and continueLoad flag it inherits from SaverLoaderTemplate.
/// </summary>
public class LateInfoSaver : SaverLoaderTemplate
{
    /// <summary>
    /// Kept only to reach lordsSaver, which saves and rebuilds diplomacy request bodies for both
    /// directions.
    /// </summary>
    SaveLoadManager slMgr;
 
    public LateInfoSaver(SaveLoadManager mgr)
    {
        slMgr = mgr;
    }




    /// <summary>
    /// Battles are written before notifications because LoadLateInfo parses them in that order from
    /// one continuous stream.
    /// </summary>
    public void Save(List<string> contents)
    {
        SaveBattleHistory( contents );
        SaveFactionNotifications( contents );
    }



    /// <summary>
    /// Layout is Notifications, then one block per faction keyed by factionID, then one block per
    /// message keyed by its type name. Each message holds five fixed scalar lines followed by
    /// optional target lines, so the loader can rely on that fixed order.
    /// </summary>
    private void SaveFactionNotifications(List<string> contents)
    {
        contents.Add("Notifications= {");
        // Each dictionary key is the faction that owns the messages; the loader uses this id to
        // find the faction again and to resolve spells and items from its spellbooks and item
        // list.
        foreach (KeyValuePair<WorldFaction, List<InfoMessage>> kvp in WorldGUI.infoMessagesManager.currentMessages)
        {
            contents.Add(Tabs(1) + kvp.Key.factionID + "= {");

            foreach (InfoMessage message in kvp.Value)
            {
                contents.Add(Tabs(2) + message.messageType.ToString() + "= {");
                // These five lines are always present in this order; the loader steps over them by
                // position without checking their keys.
                contents.Add(Tabs(3) + "Data=" + message.data.ToString());
                contents.Add(Tabs(3) + "Added=" + message.added.ToString());
                contents.Add(Tabs(3) + "ExecuteOnAdd=" + message.executeOnAdd.ToString());
                contents.Add(Tabs(3) + "Executed=" + message.executed.ToString());
                contents.Add(Tabs(3) + "MustExecute=" + message.mustExecute.ToString());

                // Each optional line is written only when its reference is non-null, and the
                // loader tests for each key once in this same order, so a reordering here must be
                // matched there.
                if (message.target != null)
                {
                    // Tile positions are saved as x, y and plane id so the loader can index that
                    // plane's tiles grid directly.
                    contents.Add(Tabs(3) + "TargetTile=" + message.target.x + Tabs(1) + message.target.y + Tabs(1) + message.target.plane.id);
                }
                if (message.targetCity != null)
                {
                    contents.Add(Tabs(3) + "TargetCity=" + message.targetCity.tile.x + Tabs(1) + message.targetCity.tile.y + Tabs(1) + message.targetCity.tile.plane.id);
                }
                if (message.targetBuilding != null)
                {
                    // A building is located through its city's tile plus an id, because the loader
                    // first finds the city on the tile and then searches its buildings.
                    contents.Add(Tabs(3) + "TargetBuilding=" + message.targetBuilding.city.tile.x + Tabs(1) + message.targetBuilding.city.tile.y + Tabs(1) + message.targetBuilding.city.tile.plane.id +Tabs(1)+ message.targetBuilding.template.buildingID );
                }
                // The whole chain from the unit to its tile's plane is checked; if any link is
                // null no TargetUnit line is written, and the loaded message keeps no unit.
                if (message.targetUnit != null && message.targetUnit.army != null && message.targetUnit.army.Tile != null && message.targetUnit.army.Tile.plane != null)
                {
                    contents.Add(Tabs(3) + "TargetUnit=" + message.targetUnit.army.Tile.x + Tabs(1) + message.targetUnit.army.Tile.y + Tabs(1) + message.targetUnit.army.Tile.plane.id + Tabs(1)+ message.targetUnit.uniqueId);
                }
                if (message.targetSpell != null)
                {
                    contents.Add(Tabs(3) + "TargetSpell=" +message.targetSpell.id);
                }
                if (message.targetEvent != null)
                {
                    contents.Add(Tabs(3) + "TargetEvent=" + message.targetEvent.ID);
                }
                if (message.targetItem != null)
                {
                    contents.Add(Tabs(3) + "TargetItem=" + message.targetItem.itemId);
                }
                if (message.targetFeature != null)
                {
                    contents.Add(Tabs(3) + "TargetFeature=" + message.targetFeature.tile.x + Tabs(1) +message.targetFeature.tile.y+Tabs(1)+ message.targetFeature.tile.plane.id);
                }
                // Container is written as raw text; the loader joins all tokens after the key back
                // together with no separators between them.
                if (message.container != null)
                {
                    contents.Add(Tabs(3) + "Container=" + message.container);
                }

                if (message.messageReceiver != null)
                {
                    contents.Add(Tabs(3) + "Receiver=" + message.messageReceiver.factionID);
                }
                if (message.messageSubject != null)
                {
                    contents.Add(Tabs(3) + "Subject=" + message.messageSubject.factionID);
                }
                if (message.messageSubjectAdditional != null)
                {
                    contents.Add(Tabs(3) + "SubjectAdditional=" + message.messageSubjectAdditional.factionID);
                }
                // A request block is nested one level deeper and closed at indent 3 after any
                // backup subject histories.
                if (message.request != null)
                {
                    contents.Add(Tabs(3) + "Request= {");
                    AIDiplomacyRequest aidr = message.request;
                    // The SR line has two ids, or three when other is set; the loader tells the
                    // cases apart by the token count.
                    if (aidr.other != null)
                    {
                        contents.Add(Tabs(4) + "SR=" + aidr.sender.factionID + Tabs(1) + aidr.recipient.factionID + Tabs(1) + aidr.other.factionID);
                    }
                    else
                    {
                        contents.Add(Tabs(4) + "SR=" + aidr.sender.factionID + Tabs(1) + aidr.recipient.factionID);
                    }
                    // The key and state are written by enum name so the loader can use Enum.Parse
                    // on them.
                    contents.Add(Tabs(4) + "KeyState=" + aidr.mainKey + Tabs(1) + aidr.state.ToString());
                    contents.Add(Tabs(4) + "Added=" + aidr.addedToTurnBasedRequests.ToString());
                    // The body layout belongs to lordsSaver; on load, CreateRequestBody reads it
                    // at the matching point between the Added line and any BackupSH block.
                    slMgr.lordsSaver.SaveRequestBody(contents, 4, aidr.requestBody, false);
                    // Each history becomes its own BackupSH block of Main, Ints and Strings lines;
                    // the loader repeats until it meets the request's closing brace.
                    if (aidr.backupSubjectsHistory != null)
                    {
                        foreach (AIDiplomacySubjectHistory history in aidr.backupSubjectsHistory)
                        {
                            contents.Add(Tabs(4) + "BackupSH= {");
                            contents.Add(Tabs(5) + "Main=" + history.type + Tabs(1) + history.side);
                            // An empty ints list leaves just the key, and the loader then adds no
                            // values.
                            string intLine = Tabs(5) + "Ints=";
                            foreach (int i in history.ints)
                            {
                                intLine += Tabs(1) + i;
                            }
                            contents.Add(intLine);
                            string stringLine = Tabs(5) + "Strings=";
                            foreach (string s in history.strings)
                            {
                                stringLine += Tabs(1) + s;
                            }
                            contents.Add(stringLine);
                            contents.Add(Tabs(4) + "}");
                        }
                    }
                    contents.Add(Tabs(3) + "}");
                }


                contents.Add(Tabs(2) + "}");
            }
            contents.Add(Tabs(1) + "}");
        }
        contents.Add("}");
    }


    /// <summary>
    /// Writes one Battle block per entry in WorldCombatManager.sorcerersBattles, each with exactly
    /// three data lines: Contestants, Result and Loses.
    /// </summary>
    private void SaveBattleHistory( List<string> contents )
    {
        contents.Add( "BattlesHistory= {" );
        foreach( SorcerersBattleInfo item in WorldCombatManager.sorcerersBattles )
        {
            contents.Add( Tabs( 1 ) + "Battle= {" );
                // The five values are attacker id, defender id, the two war ids and the turn; the
                // loader reads them back as tokens 1 to 5.
                contents.Add( Tabs( 2 ) + "Contestants=" + Tabs( 1 ) + item.attackerID + Tabs( 1 ) + item.defenderID + Tabs( 1 ) + item.attackerWarID + Tabs( 1 ) + item.defenderWarID + Tabs( 1 ) + item.turn );
                contents.Add( Tabs( 2 ) + "Result=" + Tabs( 1 ) + item.result.ToString() );
                // The two strength losses are the last two tokens on the line, which is where the
                // loader reads them from.
                contents.Add( Tabs( 2 ) + "Loses="+ Tabs( 1 ) + item.attackerStrengthLost + Tabs( 1 ) + item.defenderStrengthLost );
            contents.Add( Tabs( 1 ) + "}" );
        }
        contents.Add( "}" );
    }



    /// <summary>
    /// Entry coroutine for this block. continueLoad is cleared by LoadBattleHistoryEntry, so the
    /// loop body runs one battle pass and one notification pass.
    /// </summary>
    public IEnumerator LoadLateInfo()
    {
        continueLoad = true;
        // Puts the reader on the BattlesHistory header line, so the first NextLine in the battle
        // parser lands on the first Battle line or on the closing brace.
        GetLine();
        while (continueLoad)
        {
            // The nested coroutines run on the SaveLoadManager singleton rather than on slMgr; the
            // yields in between let a frame pass between the two sections.
            yield return Singleton<SaveLoadManager>.Me.StartCoroutine(LoadBattleHistoryEntry());
            yield return null;
            yield return Singleton<SaveLoadManager>.Me.StartCoroutine(LoadNotifications());
            yield return null;
        }
        yield break;
    }


    /// <summary>
    /// Appends parsed battles to the shared list and leaves the reader on the BattlesHistory
    /// closing brace, which is where LoadNotifications expects to begin.
    /// </summary>
    private IEnumerator LoadBattleHistoryEntry()
    {
        // The list is created only when null, and entries already in it are kept, so new ones are
        // added after them.
        if (WorldCombatManager.sorcerersBattles == null)
        {
            WorldCombatManager.sorcerersBattles = new List<SorcerersBattleInfo>();
        }
        NextLine();
        // The loop stops when the current line's last token is a closing brace. With no battles
        // saved, the first NextLine already lands on the closing brace and nothing is added.
        while (currentSplitLine[currentSplitLine.Length - 1] != "}")
        {
            // Moves from the Battle opener to the Contestants line, whose values are tokens 1 to
            // 5.
            NextLine();


            SorcerersBattleInfo battle = new SorcerersBattleInfo();
            battle.attackerID = Convert.ToInt32(currentSplitLine[1]);
            battle.defenderID = Convert.ToInt32(currentSplitLine[2]);
            battle.attackerWarID = Convert.ToInt32(currentSplitLine[3]);
            battle.defenderWarID = Convert.ToInt32(currentSplitLine[4]);
            battle.turn = Convert.ToInt32(currentSplitLine[5]);

            // Result and Loses are read from the end of their lines, so any leading tokens on
            // those lines do not matter.
            NextLine();
            battle.result = (BattleWinner)Enum.Parse(typeof(BattleWinner), currentSplitLine[currentSplitLine.Length - 1]);
            NextLine();
            battle.attackerStrengthLost = Convert.ToSingle(currentSplitLine[currentSplitLine.Length - 2]);
            battle.defenderStrengthLost = Convert.ToSingle(currentSplitLine[currentSplitLine.Length - 1]);
            WorldCombatManager.sorcerersBattles.Add(battle);

            // The first call passes the Battle closing brace; the second lands on either the next
            // Battle opener or the section's closing brace, which ends the loop.
            NextLine();
            NextLine();
        }
        // Clearing the flag here is what stops the outer loop in LoadLateInfo after one pass.
        continueLoad = false;
        yield break;
    }


    /// <summary>
    /// Rebuilds each active faction's notifications, skips blocks for factions that are not active,
    /// and ends one line past the Notifications closing brace.
    /// </summary>
    private IEnumerator LoadNotifications()
    {
        // The first call moves from the battle section's closing brace to the Notifications
        // header; the second moves to the first faction line or the closing brace.
        NextLine();
        NextLine();
        while (currentSplitLine[0] != "}")
        {
            // The owner is looked up only among active factions, while Receiver, Subject and
            // request parties are looked up in the full faction list.
            WorldFaction f = WorldTurnManager.ActiveFactions.Find(fact => fact.factionID == Convert.ToInt32(currentSplitLine[0]));
            if (f != null)
            {
                // Moves to the first message header, or to the faction's closing brace if the
                // faction has no messages.
                NextLine();
                while (currentSplitLine[0] != "}")
                {
                    InfoMessage message = new InfoMessage();
                    // The type comes from token 0 of the header line, so the name written by
                    // messageType.ToString() must still exist in InfoMessageEnum.
                    message.messageType = (InfoMessageEnum)Enum.Parse(typeof(InfoMessageEnum), currentSplitLine[0]);
                    // Data, Added, ExecuteOnAdd, Executed and MustExecute follow in fixed order
                    // and are read by position, with the value always at token 1.
                    NextLine();
                    message.data = Convert.ToInt32(currentSplitLine[1]);
                    NextLine();
                    message.added = Convert.ToBoolean(currentSplitLine[1]);
                    NextLine();
                    message.added = Convert.ToBoolean(currentSplitLine[1]);
                    NextLine();
                    message.added = Convert.ToBoolean(currentSplitLine[1]);
                    NextLine();
                    message.added = Convert.ToBoolean(currentSplitLine[1]);
                    // After the last fixed line, the reader sits on either the first optional key
                    // or the message's closing brace.
                    NextLine();


                    // Each optional key is tested once, in the order the saver wrote them, and
                    // each one read advances the reader by one line. A key that appears out of
                    // that order is never matched and breaks the parse.
                    if (currentSplitLine[0] == "TargetTile")
                    {
                        int ttargetX = Convert.ToInt32(currentSplitLine[1]);
                        int ttargetY = Convert.ToInt32(currentSplitLine[2]);
                        int ttargetPlane = Convert.ToInt32(currentSplitLine[3]);
                        // The plane is found by id and then indexed as tiles[x, y]; for example,
                        // "TargetTile=3 7 1" reads tiles[3, 7] on the plane whose id is 1.
                        message.target = WorldUniverse.planes.Find(plane => plane.id == ttargetPlane).tiles[ttargetX, ttargetY];
                        NextLine();
                    }

                    if (currentSplitLine[0] == "TargetCity")
                    {
                        int tcityX = Convert.ToInt32(currentSplitLine[1]);
                        int tcityY = Convert.ToInt32(currentSplitLine[2]);
                        int tcityPlane = Convert.ToInt32(currentSplitLine[3]);
                        // The tile's world feature is cast with as, so targetCity stays null if
                        // the feature on that tile is not a WFCity.
                        message.targetCity = WorldUniverse.planes.Find(plane => plane.id == tcityPlane).tiles[tcityX, tcityY].worldFeature as WFCity;
                        NextLine();
                    }

                    if (currentSplitLine[0] == "TargetBuilding")
                    {
                        int tbuildingX = Convert.ToInt32(currentSplitLine[1]);
                        int tbuildingY = Convert.ToInt32(currentSplitLine[2]);
                        int tbuildingPlane = Convert.ToInt32(currentSplitLine[3]);
                        int tbuildingId = Convert.ToInt32(currentSplitLine[4]);
                        // The building is found by matching building.id against the saved fourth
                        // token, among the buildings of the city on that tile.
                        message.targetBuilding = (WorldUniverse.planes.Find(plane => plane.id == tbuildingPlane).tiles[tbuildingX, tbuildingY].worldFeature as WFCity).buildings.Find(building => building.id == tbuildingId);
                        NextLine();
                    }

                    if (currentSplitLine[0] == "TargetUnit")
                    {
                        int tunitX = Convert.ToInt32(currentSplitLine[1]);
                        int tunitY = Convert.ToInt32(currentSplitLine[2]);
                        int tunitPlane = Convert.ToInt32(currentSplitLine[3]);
                        int tunitId = Convert.ToInt32(currentSplitLine[4]);

                        // The unit is found by uniqueId among the units of the army on the saved
                        // tile.
                        message.targetUnit = WorldUniverse.planes.Find(plane => plane.id == tunitPlane).tiles[tunitX, tunitY].army.units.Find(unit => unit.uniqueId == tunitId);
                        NextLine();
                    }

                    // Spells are resolved from the owning faction's spellbooks, checking the
                    // tactical book before the strategic one; if the id is in neither, targetSpell
                    // stays unset.
                    if (currentSplitLine[0] == "TargetSpell")
                    {
                        int tspell = Convert.ToInt32(currentSplitLine[1]);
                        if ((f as WorldSorcererLord).tacticalSpellbook.ContainsKey(tspell))
                        {
                            message.targetSpell = ((f as WorldSorcererLord).tacticalSpellbook[tspell] as TacticalSpell);
                        }
                        else if ((f as WorldSorcererLord).strategicSpellbook.ContainsKey(tspell))
                        {
                            message.targetSpell = ((f as WorldSorcererLord).strategicSpellbook[tspell] as StrategicSpell);
                        }
                        NextLine();
                    }



                    if (currentSplitLine[0] == "TargetEvent")
                    {
                        int tevent = Convert.ToInt32(currentSplitLine[1]);
                        NextLine();
                    }

                    if (currentSplitLine[0] == "TargetItem")
                    {
                        int titem = Convert.ToInt32(currentSplitLine[1]);
                        // Items are also looked up in the owning faction's own item list by
                        // itemId.
                        message.targetItem = (f as WorldSorcererLord).items.Find(i => i.itemId == titem);
                        NextLine();
                    }


                    if (currentSplitLine[0] == "TargetFeature")
                    {
                        int tfeatureX = Convert.ToInt32(currentSplitLine[1]);
                        int tfeatureY = Convert.ToInt32(currentSplitLine[2]);
                        int tfeaturePlane = Convert.ToInt32(currentSplitLine[3]);
                        message.targetFeature = WorldUniverse.planes.Find(p => p.id == tfeaturePlane).tiles[tfeatureX, tfeatureY].worldFeature;
                        NextLine();
                    }
                    if (currentSplitLine[0] == "Container")
                    {
                        // The value is rebuilt by joining tokens 1 onward with no separators
                        // between them.
                        string tcontainer = string.Empty;
                        for (int i = 1; i < currentSplitLine.Length; ++i)
                        {
                            tcontainer += currentSplitLine[i];
                        }
                        message.container = tcontainer;
                        NextLine();
                    }
                    if (currentSplitLine[0] == "Receiver")
                    {
                        // These three lookups run against WorldTurnManager.factions, so they also
                        // find factions that are not active.
                        message.messageReceiver = WorldTurnManager.factions.Find(fact => fact.factionID == Convert.ToInt32(currentSplitLine[1]));
                        NextLine();
                    }
                    if (currentSplitLine[0] == "Subject")
                    {
                        message.messageSubject = WorldTurnManager.factions.Find(fact => fact.factionID == Convert.ToInt32(currentSplitLine[1])) as WorldSorcererLord;
                        NextLine();
                    }
                    if (currentSplitLine[0] == "SubjectAdditional")
                    {
                        message.messageSubjectAdditional = WorldTurnManager.factions.Find(fact => fact.factionID == Convert.ToInt32(currentSplitLine[1]));
                        NextLine();
                    }
                    // Mirrors the saver's request block: SR, KeyState, Added, the body read by
                    // lordsSaver, optional BackupSH blocks, and then the request's closing brace.
                    if (currentSplitLine[0] == "Request")
                    {
                        AIDiplomacyRequest request = new AIDiplomacyRequest();
                        NextLine();

                        request.sender = WorldTurnManager.factions.Find(fact => fact.factionID == Convert.ToInt32(currentSplitLine[1])) as WorldSorcererLord;
                        request.recipient = WorldTurnManager.factions.Find(fact => fact.factionID == Convert.ToInt32(currentSplitLine[2])) as WorldSorcererLord;
                        // A fourth token means the optional other party was saved; for example,
                        // "SR=2 5" leaves other null while "SR=2 5 7" sets it to faction 7.
                        if (currentSplitLine.Length > 3)
                        {
                            request.other = WorldTurnManager.factions.Find(fact => fact.factionID == Convert.ToInt32(currentSplitLine[3])) as WorldSorcererLord;
                        }
                        else
                        {
                            request.other = null;
                        }
                        NextLine();

                        request.mainKey = (AIDiplomacyKey)Enum.Parse(typeof(AIDiplomacyKey), currentSplitLine[1]);
                        request.state = (AIDiplomacyRequestState)Enum.Parse(typeof(AIDiplomacyRequestState), currentSplitLine[2]);
                        NextLine();

                        // Added is taken from the last token on the line, and the request then
                        // goes to CreateRequestBody, whose returned object replaces the local one.
                        request.addedToTurnBasedRequests = Convert.ToBoolean(currentSplitLine[currentSplitLine.Length - 1]);
                        request = slMgr.lordsSaver.CreateRequestBody(request);
                        NextLine();

                        // When there is no backup history, the current line is already the
                        // request's closing brace.
                        if (currentSplitLine[0] == "BackupSH")
                        {
                            request.backupSubjectsHistory = new List<AIDiplomacySubjectHistory>();
                            // Each pass reads one BackupSH block: Main with type at token 1 and
                            // side at token 2, then Ints, then Strings, then the block's closing
                            // brace.
                            while (currentSplitLine[currentSplitLine.Length - 1] != "}")
                            {
                                AIDiplomacySubjectHistory history = new AIDiplomacySubjectHistory();
                                NextLine();
                                history.type = (AIDiplomacySubjectType)Enum.Parse(typeof(AIDiplomacySubjectType), currentSplitLine[1]);
                                history.side = (AIDiplomacySide)Enum.Parse(typeof(AIDiplomacySide), currentSplitLine[2]);
                                NextLine();
                                history.ints = new List<int>();
                                // Every token after the key is parsed, so an Ints line holding
                                // only its key yields an empty list.
                                for (int i = 1; i < currentSplitLine.Length; ++i)
                                {
                                    history.ints.Add(Convert.ToInt32(currentSplitLine[i]));
                                }
                                NextLine();
                                history.strings = new List<string>();
                                for (int i = 1; i < currentSplitLine.Length; ++i)
                                {
                                    history.strings.Add(currentSplitLine[i]);
                                }
                                request.backupSubjectsHistory.Add(history);
                                // The first call passes this backup's closing brace; the second
                                // lands on the next BackupSH opener or on the request's closing
                                // brace, which ends the loop.
                                NextLine();
                                NextLine();
                            }

                        }

                        message.request = request;
                        // Steps from the request's closing brace to the message's closing brace,
                        // which is where the switch below expects the reader to be.
                        NextLine();
                    }


                    // The parsed InfoMessage is not added itself. Its fields are passed to the
                    // matching typed CreateNewMessage call together with the owner f, and types
                    // with an empty case or no case add nothing on load.
                    switch (message.messageType)
                    {
                        case InfoMessageEnum.BUILDING_DESTROYED:
                            {
                                WorldGUI.infoMessagesManager.CreateNewMessage_BuildingDestroyed(message.targetCity, message.targetBuilding, f);
                                break;
                            }

                        case InfoMessageEnum.CAST:
                            WorldGUI.infoMessagesManager.CreateNewMessage_Spell(message.targetSpell, InfoMessageEnum.CAST, "cast", f);
                            break;
                        case InfoMessageEnum.CITY_BUILDING:
                            WorldGUI.infoMessagesManager.CreateNewMessage_CityBuilding(message.targetCity,message.targetBuilding, f);
                            break;
                        case InfoMessageEnum.CITY_BUILDING_ABANDONED:
                            WorldGUI.infoMessagesManager.CreateNewMessage_BuildingAbandoned(message.targetCity, message.targetBuilding, f);
                            break;
                        case InfoMessageEnum.CITY_IN_SIGHT:
                            break;
                        case InfoMessageEnum.CITY_RECRUITMENT:
                            WorldGUI.infoMessagesManager.CreateNewMessage_CityUnit(message.targetCity, message.targetUnit, f);
                            break;
                        case InfoMessageEnum.CITY_WORKER:
                            WorldGUI.infoMessagesManager.CreateNewMessage_CityWorker(message.targetCity, f);
                            break;
                        case InfoMessageEnum.CRAFTING:
                            WorldGUI.infoMessagesManager.CreateNewMessage_Item(message.targetItem, f);
                            break;
                        case InfoMessageEnum.DESERTION:
                            WorldGUI.infoMessagesManager.CreateNewMessage_UnitDeserted(message.targetUnit, f);
                            break;
                        case InfoMessageEnum.DIPLOMACY:
                            break;
                        case InfoMessageEnum.DIPLOMACY_MEETING:
                            WorldGUI.infoMessagesManager.CreateNewMessage_DiplomacyMeeting(message.messageReceiver as WorldSorcererLord, message.messageSubject);
                            break;
                        case InfoMessageEnum.DIPLOMACY_REQUEST:
                            WorldGUI.infoMessagesManager.CreateNewMessage_DiplomacyRequest(message.request, f);
                            break;
                        case InfoMessageEnum.DIPLOMACY_TBR_BREAK:
                            WorldGUI.infoMessagesManager.CreateNewMessage_DiplomacyTBREnd(message.messageReceiver as WorldSorcererLord, message.messageSubject, true);
                            break;
                        case InfoMessageEnum.DIPLOMACY_TBR_END:
                            WorldGUI.infoMessagesManager.CreateNewMessage_DiplomacyTBREnd(message.messageReceiver as WorldSorcererLord, message.messageSubject, true);
                            break;
                        case InfoMessageEnum.DISPELLED:
                            WorldGUI.infoMessagesManager.CreateNewMessage_SpellDispelled(message.targetSpell as StrategicSpell, f);
                            break;
                        case InfoMessageEnum.EVENT:
                            break;
                        case InfoMessageEnum.EVENT_END:
                            break;
                        case InfoMessageEnum.EVENT_MOON:
                            break;
                        case InfoMessageEnum.FEATURE_LOST:
                            WorldGUI.infoMessagesManager.CreateNewMessage_FeatureLost(message.targetFeature, f);
                            break;
                        case InfoMessageEnum.LORD_BANISHED:
                            WorldGUI.infoMessagesManager.CreateNewMessage_LordBanished(message.messageReceiver as WorldSorcererLord, message.messageSubject);
                            break;
                        case InfoMessageEnum.LORD_DEFEATED:
                            WorldGUI.infoMessagesManager.CreateNewMessage_LordDefeated(message.messageReceiver as WorldSorcererLord, message.messageSubject, message.messageSubjectAdditional);
                            break;
                        case InfoMessageEnum.LORD_RETURNED:
                            WorldGUI.infoMessagesManager.CreateNewMessage_LordReturned(message.messageReceiver as WorldSorcererLord, message.messageSubject);
                            break;
                        case InfoMessageEnum.NEW_GLOBAL_ENCHANTMENT:

                            break;
                        case InfoMessageEnum.NODE_CONQUERED:
                            break;
                        case InfoMessageEnum.PLAYER_CASTING_SOM:
                            break;
                        case InfoMessageEnum.PLAYER_LOSES:
                            break;
                        case InfoMessageEnum.RESEARCH:
                            WorldGUI.infoMessagesManager.CreateNewMessage_Spell(message.targetSpell, InfoMessageEnum.RESEARCH, "researched", f);
                            break;
                        case InfoMessageEnum.ROAD:
                            break;
                        case InfoMessageEnum.RUIN_RESTORATION_FAILED:
                            WorldGUI.infoMessagesManager.CreateNewMessage_RuinRestorationFailed(message.targetFeature, f);
                            break;
                        case InfoMessageEnum.RUIN_RESTORED:
                            WorldGUI.infoMessagesManager.CreateNewMessage_RuinRestored(message.targetFeature, f);
                            break;
                        case InfoMessageEnum.SIPHON_BUILT:
                            WorldGUI.infoMessagesManager.CreateNewMessage_SiphonBuilt(message.target, f);
                            break;
                        case InfoMessageEnum.SIPHON_CONVERTED:
                            WorldGUI.infoMessagesManager.CreateNewMessage_SiphonConverted(message.target, f);
                            break;
                        case InfoMessageEnum.SPELLCRAFT:
                            WorldGUI.infoMessagesManager.CreateNewMessage_Spellcraft(message.data, f);
                            break;
                    }
                    // Moves past the message's closing brace to the next message header or to the
                    // faction's closing brace.
                    NextLine();
                }
            }
            else
            {
                // For a faction id with no active match, its whole block is skipped by counting
                // braces, starting at one for the faction opener already read.
                int skipBraces = 1;

                while (skipBraces > 0)
                {
                    NextLine();
                    Debug.LogError(currentLine);
                    // Only the last token is checked. For example, a faction holding one message
                    // goes "CAST= {" to 2, the data lines leave it at 2, then "}" gives 1 and the
                    // faction's "}" gives 0, leaving the reader on the faction's closing line.
                    if (currentSplitLine[currentSplitLine.Length - 1] == "{")
                    {
                        ++skipBraces;
                    }
                    else if (currentSplitLine[currentSplitLine.Length - 1] == "}")
                    {
                        --skipBraces;
                    }
                }
            }
            // Both branches end on the faction's closing brace, so this one call moves to the next
            // faction id or to the Notifications closing brace.
            NextLine();
        }
        // Leaves the reader one line past the Notifications block for whatever is read after this
        // section.
        NextLine();
        yield break;
    }



}
