/*
 * Writes the active random events into the save text and reads them back. SaveActiveEvents emits
 * one ActiveEvents block for the global events and then one per sorcerer faction. Each block has a
 * FactionID line and nested Event blocks that wrap each event's own Save lines. LoadActiveEvents
 * walks those blocks with GetLine, NextLine and currentSplitLine, rebuilding SavedEvent lists and
 * handing them to the event manager or to the owning lord.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Ionic.Zip;
using UnityEngine;

public class ActiveEventsSaver : SaverLoaderTemplate
{
    private SaveLoadManager slMgr;

    public ActiveEventsSaver(SaveLoadManager mgr)
    {
        slMgr = mgr;
    }

    public void SaveActiveEvents(List<string> contents)
    {
        // The global block is written first, even with no global events, so a load meets
        // FactionID=global before any numeric faction ID.
        contents.Add("ActiveEvents= {");
        contents.Add(Tabs(1) + "FactionID=global");
        foreach (BaseRandomEvent bre in WorldGlobal.eventManager.activeGlobalEvents)
        {
            contents.Add(Tabs(1) + "Event= {");
            var saves = bre.Save();
            foreach (string data in saves)
            {
                contents.Add(Tabs(2) + data);
            }
            contents.Add(Tabs(1) + "}");
        }
        contents.Add("}");
        // Only factions flagged IsSorcerer get a block, and the foreach casts each one to
        // WorldSorcererLord. The numeric factionID lets the loader find the same faction again.
        foreach (WorldSorcererLord slord in from l in WorldTurnManager.ActiveFactions where l.IsSorcerer == true select l)
        {
            contents.Add("ActiveEvents= {");
            contents.Add(Tabs(1) + "FactionID=" + slord.factionID);
            foreach (BaseRandomEvent bre in slord.activeEvents)
            {
                contents.Add(Tabs(1) + "Event= {");
                var saves = bre.Save();
                foreach (string data in saves)
                {
                    contents.Add(Tabs(2) + data);
                }
                contents.Add(Tabs(1) + "}");
            }
            contents.Add("}");
        }
    }

    /// <summary>
    /// Loads consecutive ActiveEvents blocks until ProcessLine meets a line that starts with
    /// anything else. That line is not consumed, so it stays the current line for whatever reads
    /// next.
    /// </summary>
    public void LoadActiveEvents()
    {
        continueLoad = true;
        GetLine();
        while (continueLoad)
        {
            ProcessLine(currentSplitLine);
        }
    }

    public void ProcessLine(string[] split)
    {
        switch (split[0])
        {
            case "ActiveEvents":
                LoadFactionEvents();
                // The event loaders stop on the block's closing brace line, so this step moves
                // past it onto the next block header.
                NextLine();
                break;
            default:
                continueLoad = false;
                break;
        }
    }

    private void LoadFactionEvents()
    {
        NextLine();
        // The last token of the FactionID line picks the target: global goes to the event manager,
        // and anything else is parsed as an integer faction ID.
        if (currentSplitLine[currentSplitLine.Length - 1] == "global")
        {
            LoadGlobalEvents();
        }
        else
        {
            var factionID = Convert.ToInt32(currentSplitLine[currentSplitLine.Length - 1]);
            var wfaction = WorldTurnManager.ActiveFactions.Find(l => l.factionID == factionID);
            var slord = wfaction as WorldSorcererLord;
            LoadEvents(slord);
        }
    }

    private void LoadEvents(WorldSorcererLord slord)
    {
        NextLine();
        // A block with no events has its closing brace right after the FactionID line, so nothing
        // is loaded and the lord's LoadActiveEvents is not called.
        if (currentSplitLine[0] == "Event")
        {
            var list = new List<SavedEvent>();
            // Each pass reads one event. Afterwards the cursor stands on the next Event header,
            // whose last token is {, or on the block's closing brace, which ends the loop.
            while (currentSplitLine[currentSplitLine.Length - 1] == "{")
            {
                NextLine();
                var evnt = new SavedEvent();
                // The first line inside an Event holds id, duration type, duration value and
                // choice at token positions 1 to 4; token 0 is not read.
                evnt.id = Convert.ToInt32(currentSplitLine[1]);
                evnt.durationType = Convert.ToInt32(currentSplitLine[2]);
                evnt.durationValue = Convert.ToInt32(currentSplitLine[3]);
                evnt.choice = Convert.ToInt32(currentSplitLine[4]);
                // Two steps reach the first effect line. Each effect line is stored whole as its
                // split tokens until a line ends with a closing brace.
                NextLine();
                NextLine();
                while (currentSplitLine[currentSplitLine.Length - 1] != "}")
                {
                    evnt.savedEffects.Add(currentSplitLine);
                    NextLine();
                }
                NextLine();
                NextLine();
                // Each city line gives the tile x and y as its first two tokens and the plane ID
                // as its last. An unknown plane ID adds nothing, and a tile whose feature is not a
                // WFCity adds null through the as cast.
                while (currentSplitLine[currentSplitLine.Length - 1] != "}")
                {
                    var plane = WorldUniverse.planes.Find(p => p.id == Convert.ToInt32(currentSplitLine[currentSplitLine.Length - 1]));
                    if (plane != null)
                    {
                        evnt.affectedCities.Add(plane.tiles[Convert.ToInt32(currentSplitLine[0]), Convert.ToInt32(currentSplitLine[1])].worldFeature as WFCity);
                    }
                    NextLine();
                }
                list.Add(evnt);
                NextLine();
                NextLine();
            }
            slord.LoadActiveEvents(list);
        }
    }

    private void LoadGlobalEvents()
    {
        NextLine();
        if (currentSplitLine[0] == "Event")
        {
            var list = new List<SavedEvent>();
            while (currentSplitLine[currentSplitLine.Length - 1] == "{")
            {
                NextLine();
                var evnt = new SavedEvent();
                evnt.id = Convert.ToInt32(currentSplitLine[1]);
                evnt.durationType = Convert.ToInt32(currentSplitLine[2]);
                evnt.durationValue = Convert.ToInt32(currentSplitLine[3]);
                evnt.choice = Convert.ToInt32(currentSplitLine[4]);
                NextLine();
                NextLine();
                while (currentSplitLine[currentSplitLine.Length - 1] != "}")
                {
                    evnt.savedEffects.Add(currentSplitLine);
                    NextLine();
                }
                // Global events have no city section, so after the effects the cursor skips two
                // lines straight to the next Event header or the closing brace.
                list.Add(evnt);
                NextLine();
                NextLine();
            }
            WorldGlobal.eventManager.LoadActiveEvents(list);
        }
    }
}
