/*
 * Writes and reads two plain-text save sections: a general block of world counters, and a small
 * block describing the new-game setup (game type, densities, lords with templates and spells, and
 * planes). Saving appends key=value lines to a caller's list, with "= {" and "}" lines bracketing
 * nested groups. Loading walks the base class's currentSplitLine through the same lines with
 * NextLine or NextSmallLine, so each loader must visit lines in exactly the order its saver wrote
 * them. Optional keys are detected by checking the first field of the line. LoadSmallInfo turns
 * any exception into a cleared loadSmallInfo flag on the manager.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


public class GeneralInfoSaver : SaverLoaderTemplate
{
    /// <summary>
    /// Lets the general-block methods read and update checksumMismatched and fill in the
    /// delayedLoad values.
    /// </summary>
    SaveLoadManager slMgr;

    public GeneralInfoSaver(SaveLoadManager mgr)
    {
        this.slMgr = mgr;
    }
    
    /// <summary>
    /// Appends eight lines in the order LoadGeneralInfo reads them. The loader takes each value
    /// from the last split field, so each value here is a single token.
    /// </summary>
    public void SaveGeneralInfo(List<String> contents)
    {
        // Achievements is the inverse of checksumMismatched. On load a stored false sets the flag
        // again, so a mismatch survives a save and reload.
        if (slMgr.checksumMismatched)
            contents.Add("Achievements=false");
        else//For clean save game comparison
            contents.Add("Achievements=true");

        contents.Add("Turn=" + WorldTurnManager.turnCounter);
        // Stores fastMovement as its raw integer, whereas SaveSmallInfo writes the same field as a
        // boolean.
        contents.Add("SuperSpeed=" + WorldUnitData.fastMovement);
        contents.Add("Players=" + WorldGlobal.initLordsCount);
        contents.Add("CurrentFaction=" + WorldTurnManager.currentFaction.factionID);
        contents.Add("ArmyIDCounter=" + WorldArmyManager.armyIdCounter);
        contents.Add("WorldAIgID=" + WorldAI.groupID);
        contents.Add("LastItemID=" + ItemManager.lastId);
    }

    /// <summary>
    /// Returns false without adding any line when there are no game parameters or no players.
    /// Otherwise it writes a header, then a Lords group with one nested group per lord, then a
    /// Planes group; LoadSmallInfo depends on this exact nesting and line order.
    /// </summary>
    public bool SaveSmallInfo(List<String> contents)
    {
        NewGameParams par = MainGlobal.gameParams;
        if (par == null)
        {
            return false;
        }
        else if (par.players == null || par.players.Count == 0)
        {
            return false;
        }

        contents.Add("Type=" + par.gameType);
        contents.Add("Creator="+par.creatorName);
        // Only a fastMovement value of 2 is written as True; any other value becomes False, and
        // LoadSmallInfo reads it back as a bool.
        contents.Add("FastMovement=" + (WorldUnitData.fastMovement == 2 ? true.ToString() : false.ToString()));
        contents.Add("AILevel=" + AIConstants.currentAILevel);
        contents.Add("FeaturesDensity=" + WorldFeaturesManager.featuresAmountSetting.ToString());
        contents.Add("ResourcesDensity=" + WorldFeaturesManager.resourcesAmountSetting.ToString());
        contents.Add("NeutralsDensity=" + WorldFeaturesManager.neutralsAmountSetting.ToString());
        contents.Add("Lords= {");
        foreach (NewSorcererLordParams lord in par.players)
        {
            // The lord header uses pbemId as its key, and the loader reads it from the first split
            // field.
            contents.Add(Tabs(1) + lord.pbemId + "= {");

            contents.Add(Tabs(2) + "Name=" + lord.pbemName);
            contents.Add(Tabs(2) + "Race=" + lord.race);
            // Tabs(1) separates the four channels, and the loader takes them as the last four
            // fields of the line.
            contents.Add(Tabs(2) + "Color=" + lord.color.r + Tabs(1) + lord.color.g + Tabs(1) + lord.color.b + Tabs(1) + lord.color.a);
            contents.Add(Tabs(2) + "Player=" + lord.controledByPlayer);
            contents.Add(Tabs(2) + "Free=" + lord.freeSlot);
            // A template is written in one of three forms: None, Preset followed by its id for
            // lookup on load, or a Custom group written field by field and closed by its own brace
            // line.
            if (lord.template == null)
            {
                contents.Add(Tabs(2) + "Template=None");
            }
            else if (lord.template.preset == true)
            {
                contents.Add(Tabs(2) + "Template=Preset" + Tabs(1) + lord.template.id);
            }
            else
            {
                SorcererLordTemplate temp = lord.template;
                contents.Add(Tabs(2) + "Template=Custom {");
                contents.Add(Tabs(3) + "Name=" + temp.name);
                contents.Add(Tabs(3) + "Bio=" + temp.bio);
                contents.Add(Tabs(3) + "Base=" + temp.basePower + Tabs(1) + temp.baseGoldIncome + Tabs(1) + temp.startMana + Tabs(1) + temp.startGold + Tabs(1) + temp.startSpellcraft);
                contents.Add(Tabs(3) + "IDs=" + temp.id + Tabs(1) + temp.AIID + Tabs(1) + temp.iconId);
                // Tiers and Disciplines vary in length; the loader sizes them from the number of
                // fields after the key, so three tier values give an array of length 3.
                string tiers = Tabs(3) + "Tiers=";
                for(int i=0;i<temp.tiers.Length;i++)
                {
                    tiers += Tabs(1) + temp.tiers[i];
                }
                contents.Add(tiers);

                string disc = Tabs(3) + "Disciplines=";
                foreach (DisciplineEnum ind in temp.disciplines)
                {
                    disc += Tabs(1) + ind;
                }
                contents.Add(disc);
                contents.Add(Tabs(2) + "}");
            }


            // A null startSpells still writes the StartSpells line with no values, which loads
            // back as an empty list.
            string startSpells=Tabs(2)+"StartSpells=";
            if (lord.startSpells != null)
            for (int j = 0; j < lord.startSpells.Count; j++)
            {
                startSpells+= Tabs(1) + lord.startSpells[j];
            }

            contents.Add(startSpells);

            // Each inner list becomes one L= line of alternating id and spell-circle values; an
            // empty inner list writes just L=, which loads as an empty list.
            contents.Add(Tabs(2) + "TMPSC= {");
            if (lord.tmpSelectedSpells != null)
                foreach (List<Pair<int,SpellCircle>> tt in lord.tmpSelectedSpells)
                {
                    string TMPLine = Tabs(3) + "L=";
                    foreach (Pair<int, SpellCircle> p in tt)
                    {
                        TMPLine += Tabs(1) + p.First + Tabs(1) + p.Second;
                    }
                    contents.Add(TMPLine);
                }
            contents.Add(Tabs(2) + "}");


            contents.Add(Tabs(1) + "}");
        }
        contents.Add("}");

        contents.Add("Planes= {");
        foreach (NewPlaneParams plane in par.planes)
        {
            contents.Add(Tabs(1) + "Plane= {");
            contents.Add(Tabs(2) + "PlaneType=" + plane.type);
            contents.Add(Tabs(2) + "GenerationType=" + plane.genType);
            contents.Add(Tabs(2) + "Dimensions=" + plane.width + Tabs(1) + plane.height);
            contents.Add(Tabs(2) + "WrapMode=" + plane.wrapMode);
            contents.Add(Tabs(2) + "Seed=" + plane.seed);
            contents.Add(Tabs(2) + "LandCoverage=" + plane.landC);
            contents.Add(Tabs(1) + "}");
        }
        contents.Add("}");

        return true;
    }

    

    /// <summary>
    /// Parses the block written by SaveSmallInfo and replaces MainGlobal.gameParams only when it
    /// reaches the end. AI level and density settings are assigned to static fields as they are
    /// read, so a failure part way leaves those assigned and gameParams unchanged. Any exception
    /// sets loadSmallInfo to false instead of propagating.
    /// </summary>
    public void LoadSmallInfo()
    {
        try
        {
            GetSmallLine();
            // GetSmallLine reads the block's first line; the value is field 1, after the key.
            GameType type = (GameType)Enum.Parse(typeof(GameType), currentSplitLine[1]);
            NextSmallLine();
            string creatorName = string.Empty;
            // Rejoins the fields after the key with single spaces, so a value split into several
            // fields comes back as one string; fields Creator, Ann, Lee give "Ann Lee".
            for (int i = 1; i < currentSplitLine.Length; i++)
            {
                creatorName += currentSplitLine[i];
                if ((i + 1) < currentSplitLine.Length)
                    creatorName += " ";
            }
            NextSmallLine();
            bool fastMov = Convert.ToBoolean(currentSplitLine[1]);

            
            NextSmallLine();
            AIConstants.currentAILevel = Convert.ToInt32(currentSplitLine[1]);
            NextSmallLine();
            // Each density line is optional. The pointer advances only when the key matches, so a
            // missing line leaves the current line for the next check.
            if (currentSplitLine[0] == "FeaturesDensity")
            {
                WorldFeaturesManager.featuresAmountSetting = (FeaturesAmountSetting)Enum.Parse(typeof(FeaturesAmountSetting), currentSplitLine[1]);
                NextSmallLine();
            }
            if (currentSplitLine[0] == "ResourcesDensity")
            {
                WorldFeaturesManager.resourcesAmountSetting = (FeaturesAmountSetting)Enum.Parse(typeof(FeaturesAmountSetting), currentSplitLine[1]);
                NextSmallLine();
            }
            if (currentSplitLine[0] == "NeutralsDensity")
            {
                WorldFeaturesManager.neutralsAmountSetting = (FeaturesAmountSetting)Enum.Parse(typeof(FeaturesAmountSetting), currentSplitLine[1]);
                NextSmallLine();
            }
            // Steps from the Lords header to the first lord's header line.
            NextSmallLine();
            List<NewSorcererLordParams> lords = new List<NewSorcererLordParams>();
            // The loop ends on the Lords group's closing line, whose last field is "}"; lord
            // header lines end with "{" instead.
            while (currentSplitLine[currentSplitLine.Length - 1] != "}")
            {
                NewSorcererLordParams lord = new NewSorcererLordParams();
                lord.pbemId = Convert.ToUInt32(currentSplitLine[0]);
                NextSmallLine();
                lord.pbemName = string.Empty;

                for (int i = 1; i < currentSplitLine.Length; i++)
                {
                    lord.pbemName += currentSplitLine[i];
                    if ((i + 1) < currentSplitLine.Length)
                        lord.pbemName += " ";
                }
                NextSmallLine();
                lord.race = (FactionRace)Enum.Parse(typeof(FactionRace), currentSplitLine[1]);
                NextSmallLine();
                // Reads the colour from the last four fields, matching the four values written
                // after Color=.
                lord.color = new Color((float)Convert.ToDouble(currentSplitLine[currentSplitLine.Length - 4]), (float)Convert.ToDouble(currentSplitLine[currentSplitLine.Length - 3]), (float)Convert.ToDouble(currentSplitLine[currentSplitLine.Length - 2]), (float)Convert.ToDouble(currentSplitLine[currentSplitLine.Length - 1]));
                NextSmallLine();
                lord.controledByPlayer = Convert.ToBoolean(currentSplitLine[1]);
                NextSmallLine();
                lord.freeSlot = Convert.ToBoolean(currentSplitLine[1]);
                NextSmallLine();
                // Field 1 names the template form. A preset's id in field 2 is matched against
                // Constants.SLTemplates, and Find leaves null when nothing matches.
                if (currentSplitLine[1] == "None")
                {
                    lord.template = null;
                }
                else if (currentSplitLine[1] == "Preset")
                {
                    lord.template = Constants.SLTemplates.Find(t => t.id == Convert.ToInt32(currentSplitLine[2]));
                }
                else
                {
                    lord.template = new SorcererLordTemplate();
                    NextSmallLine();

                    string creator_name = string.Empty;
                    for (int i = 1; i < currentSplitLine.Length; i++)
                    {
                        creator_name += currentSplitLine[i];
                        if ((i + 1) < currentSplitLine.Length)
                            creator_name += " ";
                    }
                    lord.template.name = creator_name;

                    NextSmallLine();

                    string bio_value = string.Empty;
                    for (int i = 1; i < currentSplitLine.Length; i++)
                    {
                        bio_value += currentSplitLine[i];
                        if ((i + 1) < currentSplitLine.Length)
                            bio_value += " ";
                    }

                    lord.template.bio = bio_value;
                    NextSmallLine();

                    lord.template.basePower = Convert.ToInt32(currentSplitLine[1]);
                    lord.template.baseGoldIncome = Convert.ToInt32(currentSplitLine[2]);
                    lord.template.startMana = Convert.ToInt32(currentSplitLine[3]);
                    lord.template.startGold = Convert.ToInt32(currentSplitLine[4]);
                    lord.template.startSpellcraft = Convert.ToInt32(currentSplitLine[5]);
                    NextSmallLine();

                    lord.template.id = Convert.ToInt32(currentSplitLine[1]);
                    lord.template.AIID = Convert.ToInt32(currentSplitLine[2]);
                    lord.template.iconId = Convert.ToInt32(currentSplitLine[3]);
                    NextSmallLine();


                    // The tier count comes from the line itself: a Tiers line with 4 values yields
                    // int[4].
                    lord.template.tiers = new int[currentSplitLine.Length-1];
                    for(int i=1;i<currentSplitLine.Length;i++)
                    {
                        lord.template.tiers[i - 1] = Convert.ToInt32(currentSplitLine[i]);
                    }
                    NextSmallLine();

                    lord.template.disciplines = new List<DisciplineEnum>();
                    for (int i = 1; i < currentSplitLine.Length; i++)
                    {
                        lord.template.disciplines.Add((DisciplineEnum)Enum.Parse(typeof(DisciplineEnum), currentSplitLine[i]));
                    }
                    // Moves onto the custom template's closing line, so all three template forms
                    // leave the pointer one step before StartSpells.
                    NextSmallLine();
                }

                NextSmallLine();

                lord.startSpells = new List<int>();
                for (int j = 1; j < currentSplitLine.Length; j++)
                    lord.startSpells.Add(Convert.ToInt32(currentSplitLine[j]));
                // These two steps pass the StartSpells line and the TMPSC header, landing on the
                // first L= line or on the group's closing line.
                NextSmallLine();  
                NextSmallLine();
                //READ SELECTED TMP SPELLS

                lord.tmpSelectedSpells = new List<List<Pair<int, SpellCircle>>>();
                // Each L= line holds id and circle pairs, so j advances by two and reads fields j
                // and j+1; fields L, 5, c1, 7, c2 give (5, c1) and (7, c2).
                while (currentSplitLine[0] != "}")
                {
                    List<Pair<int, SpellCircle>> tmpList = new List<Pair<int, SpellCircle>>();

                    for (int j = 1; j < currentSplitLine.Length; j++,j++)
                    {
                         Pair<int, SpellCircle> p= new Pair<int,SpellCircle>(Convert.ToInt32(currentSplitLine[j]),(SpellCircle)Enum.Parse(typeof( SpellCircle ),currentSplitLine[j+1]));
                        tmpList.Add(p);
                    }

                    lord.tmpSelectedSpells.Add(tmpList);
                    NextSmallLine();
                }

                // Skips the TMPSC closing line onto the lord's closing line; the step after Add
                // reaches the next lord header or the Lords closing line that ends the loop.
                NextSmallLine();

                lords.Add(lord);

                NextSmallLine();
            }
            // Passes the Lords closing line and the Planes header, landing on the first Plane
            // header or the Planes closing line.
            NextSmallLine();
            NextSmallLine();
            List<NewPlaneParams> planes = new List<NewPlaneParams>();
            // Each plane spans a header, six value lines and a closing line. The body's last step
            // lands on the next Plane header or on the group's closing line.
            while (currentSplitLine[0] != "}")
            {
                NewPlaneParams plane = new NewPlaneParams();
                NextSmallLine();
                plane.type = (PlaneType)Enum.Parse(typeof(PlaneType), currentSplitLine[1]);
                NextSmallLine();
                plane.genType= (MapGenerationType)Enum.Parse(typeof(MapGenerationType), currentSplitLine[1]);
                NextSmallLine();
                plane.width = Convert.ToInt32(currentSplitLine[1]);
                plane.height = Convert.ToInt32(currentSplitLine[2]);
                NextSmallLine();
                plane.wrapMode = (PlaneWrapMode)Enum.Parse(typeof(PlaneWrapMode), currentSplitLine[1]);
                NextSmallLine();
                plane.seed = Convert.ToInt32(currentSplitLine[1]);
                NextSmallLine();
                plane.landC = Convert.ToInt32(currentSplitLine[1]);
                NextSmallLine();
                planes.Add(plane);
                NextSmallLine();
            }

            // Replaces gameParams only here, after every lord and plane has parsed.
            MainGlobal.gameParams = new NewGameParams(type, planes, lords);
            MainGlobal.gameParams.fastMovement = fastMov;
        }
        catch(Exception)
        {
            Singleton<SaveLoadManager>.Me.loadSmallInfo = false;
        }
    }

    /// <summary>
    /// Reads the general block in the order SaveGeneralInfo wrote it, taking each value from the
    /// last split field. As an iterator with no yield return, it does all its work on the first
    /// MoveNext.
    /// </summary>
    public IEnumerator LoadGeneralInfo()
    {
        GetLine();
        // The flag is only set here, never cleared: a stored false marks a mismatch, and an
        // existing mismatch stays.
        if (!slMgr.checksumMismatched)
            slMgr.checksumMismatched = !Convert.ToBoolean(currentSplitLine[currentSplitLine.Length - 1]);
        NextLine();
        WorldTurnManager.turnCounter = Convert.ToInt32(currentSplitLine[currentSplitLine.Length - 1]);
        SaveLoadManager.currentTurn = Convert.ToInt32(currentSplitLine[currentSplitLine.Length - 1]);
        NextLine();
        WorldUnitData.fastMovement = Convert.ToInt32(currentSplitLine[currentSplitLine.Length - 1]);
        NextLine();
        WorldGlobal.initLordsCount = Convert.ToInt32(currentSplitLine[currentSplitLine.Length - 1]);
        NextLine();
        // From CurrentFaction on, each key is optional. When the first field differs, linePointer
        // is stepped back so the next NextLine rereads the same line for the following check.
        if (currentSplitLine[0] == "CurrentFaction")
        {
            slMgr.delayedLoad.currentFaction = Convert.ToInt16(currentSplitLine[currentSplitLine.Length - 1]);
        }
        else
        {
            SaveLoadManager.linePointer--;
            slMgr.delayedLoad.armyIDCounter = -1;
        }
        NextLine();
        // When ArmyIDCounter is absent, -1 is stored on delayedLoad in its place.
        if (currentSplitLine[0] == "ArmyIDCounter")
        {
            Singleton<SaveLoadManager>.Me.delayedLoad.armyIDCounter = Convert.ToInt32(currentSplitLine[currentSplitLine.Length - 1]);
        }
        else
        {
            SaveLoadManager.linePointer--;
            slMgr.delayedLoad.armyIDCounter= -1;
        }
        NextLine();
        if (currentSplitLine[0] == "WorldAIgID")
        {
            WorldAI.groupID = Convert.ToInt32(currentSplitLine[currentSplitLine.Length - 1]);
        }
        else
        {
            SaveLoadManager.linePointer--;
        }
        NextLine();
        if (currentSplitLine[0] == "LastItemID")
        {
            ItemManager.lastId = Convert.ToInt32(currentSplitLine[currentSplitLine.Length - 1]);
        }
        else
        {
            SaveLoadManager.linePointer--;
        }
        NextLine();
        // A HeroesManager line starts the hero block. Otherwise the pointer is stepped back, so
        // the caller's next read sees this line.
        if (currentSplitLine[0] == "HeroesManager")
        {
            LoadHeroesManager();
        }
        else
        {
            SaveLoadManager.linePointer--;
        }
        yield break;
    }

    /// <summary>
    /// Reads consecutive Hero entries until a line whose first field isn't Hero, leaving the
    /// pointer on that line. Each entry takes its id from field 1 of its second line and replaces
    /// any container already stored at that id before reading the optional parts.
    /// </summary>
    public void LoadHeroesManager()
    {
        NextLine();
        while (currentSplitLine[0] == "Hero")
        {
            NextLine();
            int id = Convert.ToInt32(currentSplitLine[1]);
            WorldGlobal.heroesManager.heroProgession[id] = new HeroProgressionContainer();
            NextLine();
            // Level, LvlUpAbilities and LvlUpSpells are each optional and checked in this order,
            // so they must appear in this order to be read.
            if (currentSplitLine[0] == "Level")
            {
                WorldGlobal.heroesManager.heroProgession[id].level = Convert.ToInt32(currentSplitLine[1]);
                NextLine();
            }
            if (currentSplitLine[0] == "LvlUpAbilities")
            {
                NextLine();
                // Lists one integer per line in field 0 until a line starting with "}"; the step
                // after the loop passes that closing line.
                while (currentSplitLine[0] != "}")
                {
                    WorldGlobal.heroesManager.heroProgession[id].levelUpAbilities.Add(Convert.ToInt32(currentSplitLine[0]));
                    NextLine();
                }
                NextLine();
            }
            if (currentSplitLine[0] == "LvlUpSpells")
            {
                NextLine();
                while (currentSplitLine[0] != "}")
                {
                    WorldGlobal.heroesManager.heroProgession[id].levelUpSpells.Add(Convert.ToInt32(currentSplitLine[0]));
                    NextLine();
                }
                NextLine();
            }
            // Skips the line after the optional parts before testing for the next Hero entry.
            NextLine();
        }
    }
}
