/*
 * Runs once per event through appliedOnce: the first Apply rolls the power, pools the units of all
 * of the current ruler's armies on sea tiles, picks one at random and damages it through
 * DamageUnitsInCity.DamageUnit. Remove clears the flag. EventInfo describes the unit that was
 * picked.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using UnityEngine;

/// <summary>
/// One unit at sea of the ruler who meets the event, picked at random, loses the rolled power, in
/// percent, of its greatest hit points. Once per event however many cities it affects.
/// </summary>
[Serializable]
[System.ComponentModel.DesignerCategory("code")]
public class DamageNavalUnit : BaseEventEffect
{
    /// <remarks/>
    public ValueRandomness power;

    [XmlIgnore]
    public int finalBonus;

    [XmlIgnore]
    public bool appliedOnce;

    [XmlIgnore]
    public string damagedUnit;

    [XmlIgnore]
    public bool killed;

    public DamageNavalUnit()
    {
    }

    public override IEnumerator Apply(WFCity target)
    {
        if (appliedOnce == false)
        {
            appliedOnce = true;
            damagedUnit = null;
            killed = false;
            finalBonus = WorldRandomEventManager.GetEventPower(power);
            // Pooling the units gives each unit at sea the same chance, whatever the size of its
            // army.
            List<WorldUnitData> units = WorldGlobal.eventManager.currentLord.armies.Where(a => a.Tile != null && a.Tile.Type == WorldTileType.SEA).SelectMany(a => a.units).ToList();
            if (units.Count > 0)
            {
                WorldUnitData unit = units.GetRandom();
                // The name is read before the damage, since a unit that dies is removed. If no
                // unit was at sea, the name stays null, and that marks the empty case.
                damagedUnit = unit.stats.name;
                killed = DamageUnitsInCity.DamageUnit(unit, finalBonus);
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
        if (damagedUnit == null)
        {
            container.key = "event_" + ToString() + "_desc_empty";
        }
        else
        {
            // The killed text is chosen when the damage left the unit with no hit points. Both
            // texts take the localized name and the power.
            container.key = "event_" + ToString() + (killed ? "_desc_killed" : "_desc");
            container.args.Add(Localization.Localize(damagedUnit));
            container.args.Add(finalBonus.ToString());
        }
        manager.descriptions.Add(container);
    }
}
