/*
 * Runs once per event through appliedOnce: the first Apply rolls the power, picks one of the
 * current ruler's armies standing on a sea tile, and damages each of its units through
 * DamageUnitsInCity.DamageUnit, counting the damaged and the killed units. Later Apply calls for
 * other cities do nothing until Remove clears the flag. EventInfo then builds its description from
 * those counts.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using UnityEngine;

/// <summary>
/// A storm at sea: one army at sea of the ruler who meets the event, picked at random, loses the
/// rolled power, in percent, of each unit's greatest hit points. Once per event however many
/// cities it affects.
/// </summary>
[Serializable]
[System.ComponentModel.DesignerCategory("code")]
public class DamageNavalArmy : BaseEventEffect
{
    /// <remarks/>
    public ValueRandomness power;

    [XmlIgnore]
    public int finalBonus;

    [XmlIgnore]
    public bool appliedOnce;

    [XmlIgnore]
    public int damagedUnits;

    [XmlIgnore]
    public int killedUnits;

    public DamageNavalArmy()
    {
    }

    public override IEnumerator Apply(WFCity target)
    {
        if (appliedOnce == false)
        {
            appliedOnce = true;
            damagedUnits = 0;
            killedUnits = 0;
            finalBonus = WorldRandomEventManager.GetEventPower(power);
            // Armies without a tile are left out. If no army is at sea, both counts stay at zero,
            // so EventInfo falls back to the empty text.
            List<WorldArmyData> navalArmies = WorldGlobal.eventManager.currentLord.armies.Where(a => a.Tile != null && a.Tile.Type == WorldTileType.SEA).ToList();
            if (navalArmies.Count > 0)
            {
                WorldArmyData army = navalArmies.GetRandom();
                // This loop runs over a copy because DamageUnit removes a unit that dies. For
                // example, power 30 takes 15 from a unit with 50 greatest hit points, and it takes
                // at least 1 from any unit.
                foreach (WorldUnitData unit in army.units.ToList())
                {
                    damagedUnits++;
                    if (DamageUnitsInCity.DamageUnit(unit, finalBonus))
                    {
                        killedUnits++;
                    }
                }
            }
            WorldGlobal.eventManager.canContinue = true;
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
        if (damagedUnits == 0)
        {
            container.key = "event_" + ToString() + "_desc_empty";
        }
        else
        {
            container.key = "event_" + ToString() + "_desc";
            container.args.Add(finalBonus.ToString());
            container.args.Add(damagedUnits.ToString());
            container.args.Add(killedUnits.ToString());
        }
        manager.descriptions.Add(container);
    }
}
