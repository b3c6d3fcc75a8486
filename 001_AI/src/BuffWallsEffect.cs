using System;
using System.Collections;
using System.ComponentModel;
using System.Xml.Serialization;

/// <summary>
/// Combat enchantment that strengthens the walls of the city being fought over: while it lasts,
/// defenders behind the walls get power more missile armour class (the city's
/// CityLocalFlagsEnum.WALL_DEFENCE_BONUS flag, which BattleGlobal.GetExtraMissileAC adds).
/// </summary>
[Serializable]
[DesignerCategory("code")]
public class BuffWallsEffect : SpellEffect
{
  public int power;

  [XmlIgnore]
  public WFCity buffedCity;

  public BuffWallsEffect()
  {
  }

  public override IEnumerator CEApply(TacticalSpell originalSpell)
  {
    if (!this.appliedOnce)
    {
      this.appliedOnce = true;
      if (BattleUnitsMenager.defenderTile != null)
      {
        this.buffedCity = BattleUnitsMenager.defenderTile.worldFeature as WFCity;
      }
      if (this.buffedCity != null)
      {
        this.buffedCity.localFlags[(int)CityLocalFlagsEnum.WALL_DEFENCE_BONUS] += this.power;
      }
    }
    this.FinishApplying();
    yield break;
  }

  public override IEnumerator RemoveC(BattleTile targetTile, bool unitDied = false)
  {
    if (this.buffedCity != null)
    {
      this.buffedCity.localFlags[(int)CityLocalFlagsEnum.WALL_DEFENCE_BONUS] -= this.power;
      this.buffedCity = null;
    }
    this.appliedOnce = false;
    yield break;
  }

  public override bool AppliedEffectInfo()
  {
    if (this.appliedOnce)
    {
      DefaultEffectInfo();
      return true;
    }
    return false;
  }

  public override MultiKeyContainer DefaultEffectInfo()
  {
    this.effectDescription.args.Clear();
    this.effectDescription.key = "effectBuffWalls";
    this.effectDescription.args.Add(this.power.ToString());
    return this.effectDescription;
  }
}
