using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using UnityEngine;

[System.Serializable]
[System.CodeDom.Compiler.GeneratedCode("xsd", "2.0.50727.3038")]
[System.Diagnostics.DebuggerStepThrough]
[System.ComponentModel.DesignerCategory("code")]
public class ConsecrationEffect : SpellEffect
{
    public int baseAmount;
    public int decreaseAmount;
    //0 by default
    [XmlIgnore]
    public int remaining;

    public override IEnumerator Apply(WFCity city, SpellResolutionResults resResults)
    {
        if (!added)
        {
            AddItself(city);
            remaining = baseAmount;
            added = true;
            city.localFlags[8]++;
        }
        if (added)
        {
            Consecrate(city);
        }
        yield break;
    }

    public override void Remove(WFCity city)
    {
        city.localFlags[8]--;
    }

    public void Consecrate(WFCity city)
    {
        List<WorldTileData> list = city.AdjacentTileList.Where(a=> a.Corrupted && a.CanBePurify).ToList();

        if (list.Count > 0)
        {
            WorldTileData randomWorldTile = list.GetRandom();
            randomWorldTile.Corrupted = false;
            foreach (WorldTileData innerTile in randomWorldTile.Neighbours24AndI)
            {
                innerTile.GetTilePatch().meshHolder.Refresh = true;
            }
            WorldGlobal.mapControl.RefreshPatchesGO(true);
        }
    }

    public bool Counterspell(StrategicSpell targetSpell, GlobalCityEnchantmentContainer counterspellContainer)
    {
        int manaCost = targetSpell.manaCastCost + targetSpell.increaseManaCost * targetSpell.overloadCount;
        int successRate = (int)((float)this.remaining / (float)(this.remaining + manaCost) * 100);
        remaining -= decreaseAmount;
        if (remaining <= 0)
        {
            counterspellContainer.Remove();
            counterspellContainer.owner.globalCityEnchantments.Remove(counterspellContainer);
        }
        if (Random.Range(1, 101) >= successRate)
        {
            return true;
        }
        else return false;
    }

    public override MultiKeyContainer DefaultEffectInfo()
    {
        effectDescription.key = "effectConsecration";
        effectDescription.args.Clear();
        effectDescription.args.Add(this.baseAmount.ToString());
        return effectDescription;
    }

    public override bool AppliedEffectInfo()
    {
        effectDescription.key = "effectConsecration_applied";
        effectDescription.args.Clear();
        effectDescription.args.Add(this.remaining.ToString());
        return true;
    }

    public override string Save()
    {
        return remaining.ToString();
    }

    public override void Load(WFCity targetCity, List<string> saveData)
    {
        remaining = System.Convert.ToInt32(saveData[0]);
        added = true;
        AddItself(targetCity);
        targetCity.localFlags[8]++;
    }
}
