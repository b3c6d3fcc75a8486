using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using UnityEngine;

/// <summary>
/// Each unit of the garrison of each affected city loses the rolled power, in percent, of its
/// greatest hit points; units left with none die.
/// </summary>
[Serializable]
[System.ComponentModel.DesignerCategory("code")]
public class DamageUnitsInCity : BaseEventEffect
{
    /// <remarks/>
    public ValueRandomness power;

    [XmlIgnore]
    public int finalBonus;

    [XmlIgnore]
    public int damagedUnits;

    [XmlIgnore]
    public int killedUnits;

    public DamageUnitsInCity()
    {
    }

    public override IEnumerator Apply(WFCity target)
    {
        damagedUnits = 0;
        killedUnits = 0;
        finalBonus = WorldRandomEventManager.GetEventPower(power);
        if (target.tile.army != null)
        {
            foreach (WorldUnitData unit in target.tile.army.units.ToList())
            {
                damagedUnits++;
                if (DamageUnit(unit, finalBonus))
                {
                    killedUnits++;
                }
            }
        }

        WorldGlobal.eventManager.canContinue = true;
        yield break;
    }

    /// <summary>
    /// Takes percent of the unit's greatest hit points from it and removes it when none are left.
    /// Returns whether it died.
    /// </summary>
    public static bool DamageUnit(WorldUnitData unit, int percent)
    {
        int damage = Mathf.Max(1, (int)(unit.stats.MaxHitPoints * (percent / 100f)));
        unit.stats.hitPoints -= damage;
        unit.stats.RefreshFigureCount();
        if (unit.stats.hitPoints <= 0)
        {
            Singleton<WorldArmyManager>.Me.RemoveUnit(unit, UnitRemoveCause.DAMAGE, true);
            return true;
        }
        return false;
    }

    public override void EventInfo(MultiKeyLabelManager manager, BaseRandomEvent ev = null)
    {
        if (ev == null)
        {
            ev = WorldGlobal.eventManager.currentEvent;
        }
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
        if (ev.affectedCities.Count == 1)
        {
            container.args.Add(ev.affectedCities[0].name);
        }
        manager.descriptions.Add(container);
    }
}
