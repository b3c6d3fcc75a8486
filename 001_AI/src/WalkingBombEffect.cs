using UnityEngine;
using System;
using System.Collections;
using System.CodeDom.Compiler;
using System.Diagnostics;
using System.Xml.Serialization;
using System.Linq;
using System.Collections.Generic;

[GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
[System.SerializableAttribute()]
public class WalkingBombEffect : SpellEffect
{
    [XmlElementAttribute("damageDies")]
    public DamageDie[] damageDies;
    public int smallExplosionID;
    public int hugeExplosionID;
    [XmlIgnoreAttribute()]
    public EffectTargetEnum effectTarget = EffectTargetEnum.unit;
    public WalkingBombEffect()
    {
    }

    public override IEnumerator Apply(BattleTile targetTile)
    {
        if (targetTile.unit != null && SpellManager.CheckResolution(targetTile.unit, targetTile.resolutionResults, savedBehaviour))
        {
            if (!added)
            {
                added = true;
                AddItself(targetTile.unit);
            }
        }
        FinishApplying();
        yield break;
    }


    public override IEnumerator RemoveC(BattleTile targetTile, bool unitDied = false)
    {
        if (added && unitDied)
        {
            List<BattleTile> potentialTiles = targetTile.unit.position.Neighbours;
            List<BattleUnit> potentialUnits = new List<BattleUnit>();
                        
            foreach (var t in potentialTiles)
            {
                if(t == null || t.unit == null || potentialUnits.Contains(t.unit))
                    continue;

                potentialUnits.Add(t.unit);
            }

            float longestHitDuration = 0;
            foreach (var t in potentialUnits)
            {
                float temp1 = t.Members[0].GetComponent<UnitAnimationControler>().GetLength(UnitAnimationType.HIT);

                if (temp1 > longestHitDuration)
                    longestHitDuration = temp1;
            }
           
            yield return BattleGlobal.unitsMenager.StartCoroutine(Ender(longestHitDuration, potentialUnits, targetTile));
            BattleUnitsMenager.someoneIsMoving = false;
        }
    }

    public IEnumerator Ender(float waitTime, List<BattleUnit> potentialUnits, BattleTile targetTile)
    {
        TacticalSpell spell = new TacticalSpell();
        spell.spellVisualType = VisualType.Instant;
        spell.spellVisualID = (targetTile.unit.Stats.size == UnitSize.S1x1 ? smallExplosionID : hugeExplosionID);
        BattleGlobal.unitsMenager.StartCoroutine(SpellManager.ApplyVisual(VisualType.Instant, targetTile, spell, false, 0.0f));

        for (int i = potentialUnits.Count - 1; i >= 0; --i)
        {
            SpellResolutionResults res = D20SpellEngine.ResolveSpell(potentialUnits[i].Stats, spellToResolveForLater);
            AttackResults dmg = D20SpellEngine.CalculateSpellDamage(potentialUnits[i].Stats, SpellManager.DieConverter(damageDies), res);
            if (potentialUnits[i].IsMoving)
                potentialUnits[i].lastWaypoint = potentialUnits[i].currentWaypoint;

            BattleGlobal.unitsMenager.StartCoroutine(potentialUnits[i].SpellDamage(dmg));        
        }

        yield return new WaitForSeconds(waitTime + 1.0f);
    }

    public override bool AppliedEffectInfo()
    {
        effectDescription.key = "effectWalkingBomb";
        effectDescription.args.Clear();

        effectDescription.args.Add(D20Utils.DiceToString(damageDies.ToList()));

        return true;
    }

    public override MultiKeyContainer DefaultEffectInfo()
    {
        effectDescription.key = "effectWalkingBomb";
        effectDescription.args.Clear();

        effectDescription.args.Add(D20Utils.DiceToString(damageDies.ToList()));

        return effectDescription;
    }
}
