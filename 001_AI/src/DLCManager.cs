/*
 * Tracks which DLC content is usable and answers availability checks for units, features, items,
 * lords and planes. Init with no arguments asks the Steam client, through Steamworks, whether each
 * of a fixed set of DLC app ids is installed, and every one of those checks is false when the
 * platform manager is not initialized. It passes the result to the list overload, which
 * deduplicates it, builds the race lists and sets the initialized flag. The feature, item and DLC
 * checks report content as available until Init has run, while the unit and lord checks read the
 * owned list directly and need Init first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class DLCManager
{
    public static List<FactionRace> availableStartRaces;
    public static List<FactionRace> availableUnitRaces;

    private static bool initialized = false;

    /// <summary>
    /// Null until Init runs; afterwards it holds each owned DLC once, plus NONE.
    /// </summary>
    private static List<DLCType> ownedDLC = null;
    public static void Init()
    {
        List<DLCType> ownedDLCTMP = new List<DLCType>();
        if (GamingPlatformManager.Initialized && Steamworks.SteamApps.BIsDlcInstalled(new Steamworks.AppId_t(357961)))
        {
            ownedDLCTMP.Add(DLCType.LONG_TONGUE);
        }

        if (GamingPlatformManager.Initialized && Steamworks.SteamApps.BIsDlcInstalled(new Steamworks.AppId_t(357962)))
        {
            ownedDLCTMP.Add(DLCType.ELVEN_HUSSAR);
        }

        if (GamingPlatformManager.Initialized && Steamworks.SteamApps.BIsDlcInstalled(new Steamworks.AppId_t(357963)))
        {
            ownedDLCTMP.Add(DLCType.OGRE_MAGE);
        }

        if (GamingPlatformManager.Initialized && Steamworks.SteamApps.BIsDlcInstalled(new Steamworks.AppId_t(357964)))
        {
            ownedDLCTMP.Add(DLCType.KING_TIGER);
        }

        if (GamingPlatformManager.Initialized && Steamworks.SteamApps.BIsDlcInstalled(new Steamworks.AppId_t(358450)))
        {
            ownedDLCTMP.Add(DLCType.LORD_0);
        }

        if (GamingPlatformManager.Initialized && Steamworks.SteamApps.BIsDlcInstalled(new Steamworks.AppId_t(358451)))
        {
            ownedDLCTMP.Add(DLCType.MAGIC_ITEM_0);
        }

        Init(ownedDLCTMP);
    }

    /// <summary>
    /// The list must be non-null. Setting initialized last means the fallback answers of true end
    /// only after ownedDLC and the race lists are filled.
    /// </summary>
    public static void Init(List<DLCType> dlc)
    {
        ownedDLC = dlc;

        CompleteList();
        RefreshAvailableRaces();
        initialized = true;
    }

    private static void CompleteList()
    {
        // NONE is appended after deduplication, so content tagged with no DLC always counts as
        // owned.
        ownedDLC = ownedDLC.Distinct().ToList<DLCType>();
        ownedDLC.Add(DLCType.NONE);
    }

    private static void RefreshAvailableRaces()
    {
        // The start races form a fixed list that does not depend on the owned DLC, and the unit
        // races extend that list.
        availableStartRaces = new List<FactionRace>();
        availableStartRaces.Add(FactionRace.HIGH_MEN);
        availableStartRaces.Add(FactionRace.UNHALLOWED);
        availableStartRaces.Add(FactionRace.GRAY_ELVES);
        availableStartRaces.Add(FactionRace.DRACONIANS);
        availableStartRaces.Add(FactionRace.ORCS);
        availableStartRaces.Add(FactionRace.DWARVES);
        availableStartRaces.Add(FactionRace.DARK_ELVES);
        availableStartRaces.Add(FactionRace.INSECTOIDS);

        availableUnitRaces = new List<FactionRace>();
        availableUnitRaces.AddRange(availableStartRaces);
        availableUnitRaces.Add(FactionRace.ANIMALS);
        availableUnitRaces.Add(FactionRace.GOBLINS);

        availableUnitRaces.Add(FactionRace.SUMMONS);
        availableUnitRaces.Add(FactionRace.DARK_ELVES);
        availableUnitRaces.Add(FactionRace.INSECTOIDS);

        // Distinct drops the races added twice above, such as DARK_ELVES, which is both a start
        // race and added again to the unit list.
        availableStartRaces = availableStartRaces.Distinct().ToList();
        availableUnitRaces = availableUnitRaces.Distinct().ToList();
    }

    /// <summary>
    /// A unit counts as available only when its DLC is owned and its race is among the unit races.
    /// An unknown unit id returns false with a replacement of -1, and a known but unavailable unit
    /// returns its template's replacement id.
    /// </summary>
    public static bool IsAvailable(int unitID, out int replacement)
    {
        WorldUnitTemplate unitTemplate;
        if (Singleton<WorldArmyManager>.Me.unitsTemplate.TryGetValue(unitID, out unitTemplate))
        {
            if (ownedDLC.Contains(unitTemplate.dlc) && availableUnitRaces.Contains(unitTemplate.race))
            {
                replacement = -1;
                return true;
            }
            else
            {
                replacement = unitTemplate.replacement;
                return false;
            }
        }

        replacement = -1;
        return false;
    }

    public static bool IsAvailable(WorldUnitTemplate unitTemplate)
    {
        WorldUnitTemplate notUsed;
        return IsAvailable(unitTemplate, out notUsed);
    }

    /// <summary>
    /// The replacement template is looked up only when the unit's race is a start race. Otherwise,
    /// or when the replacement id is not in the template table, replacement is null.
    /// </summary>
    public static bool IsAvailable(WorldUnitTemplate unitTemplate, out WorldUnitTemplate replacement)
    {
        if(ownedDLC.Contains(unitTemplate.dlc) && availableUnitRaces.Contains(unitTemplate.race))
        {
            replacement = null;
            return true;
        }

        if(availableStartRaces.Contains(unitTemplate.race))
        {
            Singleton<WorldArmyManager>.Me.unitsTemplate.TryGetValue(unitTemplate.replacement, out replacement);
        }
        else
        {
            replacement = null;
        }

        return false;
    }

    public static bool IsAvailable(WorldFeature feature)
    {
        if (initialized)
        {
            return ownedDLC.Contains(feature.dlc);
        }
        else
        {
            return true;
        }
    }

    public static bool IsAvailable(Type featureType)
    {
        if (initialized)
        {
            return ownedDLC.Contains(Singleton<WorldFeaturesManager>.Me.GetFeatureTemplate(featureType).dlc);
        }
        else
        {
            return true;
        }
    }

    public static bool IsAvailable(ItemTemplate itemTemplate)
    {
        if (initialized)
        {
            return ownedDLC.Contains(itemTemplate.dlc);
        }
        else
        {
            return true;
        }
    }

    public static bool IsAvailable(Item item)
    {
        // An item without a template counts as available.
        if (initialized && item.template != null)
        {
            return ownedDLC.Contains(item.template.dlc);
        }
        else
        {
            return true;
        }
    }

    public static bool IsAvailable(DLCType dlc)
    {
        if (initialized)
        {
            return ownedDLC.Contains(dlc);
        }
        else
        {
            return true;
        }
    }

    /// <summary>
    /// Every plane is reported as available.
    /// </summary>
    public static bool IsAvailable(PlaneType plane)
    {
        return true;
    }

    public static bool IsAvailable(SorcererLordTemplate lord)
    {
        // This reads ownedDLC without the initialized check, so Init must run first.
        return ownedDLC.Contains(lord.dlc);
    }
}
