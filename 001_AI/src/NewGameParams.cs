/*
 * Plain data for starting a game: settings for each sorcerer lord, generation settings for each
 * plane, and a game-level container that holds lists of both. The constructor keeps the caller's
 * list references rather than copies and records the creator's user name. Read-only properties
 * derive PBEM slot facts from the players list.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Linq;

public class NewSorcererLordParams
{
    public Color color;
    public SorcererLordTemplate template;
    public FactionRace race;
    public bool controledByPlayer = false;
    public List<List<Pair<int, SpellCircle>>> tmpSelectedSpells;
    public List<int> startSpells;
    public uint pbemId = 0;
    public string pbemName;
    public bool freeSlot = false;
}

public class NewPlaneParams
{
    public PlaneType type;
    public int width;
    public int height;
    public int landC = 50;
    public MapGenerationType genType;
    public PlaneWrapMode wrapMode;    
    public int seed;
}

public class NewGameParams
{
    public GameType gameType;
    public bool fastMovement;
    public string creatorName;
    public ulong currentPlayerId;
    public List<NewSorcererLordParams> players = new List<NewSorcererLordParams>();

    public List<NewPlaneParams> planes = new List<NewPlaneParams>();

    public NewGameParams(GameType gameType, List<NewPlaneParams> planes, List<NewSorcererLordParams> players)
    {
        this.gameType = gameType;
        // These assignments replace the empty lists set at declaration, so a null argument leaves
        // the field null.
        this.planes = planes;
        this.players = players;

        creatorName = StatsAndAchievements.GetUserName();
    }

    public byte CurrentPlayerSlotOrderId        //  in pbem
    {
        get
        {
            // The counter goes up for every entry, empty slots included, so the result is the
            // lord's position in players. It is byte.MaxValue (255) when the logged-in player has
            // no controlled lord.
            byte tmp = 0;
            foreach (NewSorcererLordParams p in players)
            {
                if (p.template != null && p.controledByPlayer && p.pbemId == UnityPBEMClient.Me.loggedPlayer.id)
                    return tmp;

                tmp++;
            }
            return byte.MaxValue;
        }
    }

    public int CreatorIconId
    {
        get
        {
            foreach (NewSorcererLordParams p in players)
            {
                if (p.template != null)
                {
                    if (p.controledByPlayer)
                    {
                        // Reads the game type from MainGlobal.gameParams, not from this instance.
                        // In a single-player game the first controlled lord's icon is used.
                        // Otherwise it is the controlled lord whose pbemName equals creatorName,
                        // and 0 if there is none.
                        if (MainGlobal.gameParams.gameType == GameType.SINGLE || p.pbemName == creatorName)
                            return p.template.iconId;
                    }
                }
            }
            return 0;
        }
    }

    public int PBEMFreeSlotsCount
    {
        get
        {
            return players.Count(p => p.freeSlot);
        }
    }

    public int PBEMSlotsCount
    {
        // Counts open slots plus slots that already hold a lord template. For example, two free
        // and three filled slots give 5.
        get { return players.Count(p => p.freeSlot || p.template != null); }
    }
}
