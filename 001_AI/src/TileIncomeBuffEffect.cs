using System.Collections;
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

[System.Serializable]
[System.ComponentModel.DesignerCategoryAttribute("code")]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
public class TileIncomeBuffEffect : SpellEffect {
	public WorldTileType affectedTile;
	[XmlElement("affectedBonus")]
	public WorldTileBonus[] affectedBonus;
	[XmlElement("power")]
	public float[] power;
	[XmlIgnore]
	private WorldTileCustomInfo wtci = new WorldTileCustomInfo();
	
    public override IEnumerator Apply(WFCity targetCity, SpellResolutionResults resResults)
    {
        if (!added)
        {
            AddItself(targetCity);
			for (int i = 0; i < affectedBonus.Length; i++)
			{
				switch (affectedBonus[i])
				{
				case WorldTileBonus.food:
					targetCity.additionalTileBonuses[(int)affectedTile].foodBonus += power[i];
					break;
				case WorldTileBonus.gold:
					targetCity.additionalTileBonuses[(int)affectedTile].goldBonus += power[i];
					break;
				case WorldTileBonus.maxPopulation:
					targetCity.additionalTileBonuses[(int)affectedTile].maxPopulation += power[i];
					break;
				case WorldTileBonus.production:
					targetCity.additionalTileBonuses[(int)affectedTile].productionBonus += power[i];
					break;
				}
			}

			added = true;
        }
        yield break;
    }

	public override void Remove(WFCity targetCity)
	{
		if(added)
		{
			for (int i = 0; i < affectedBonus.Length; i++)
			{
				switch (affectedBonus[i])
				{
				case WorldTileBonus.food:
					targetCity.additionalTileBonuses[(int)affectedTile].foodBonus -= power[i];
					break;
				case WorldTileBonus.gold:
					targetCity.additionalTileBonuses[(int)affectedTile].goldBonus -= power[i];
					break;
				case WorldTileBonus.maxPopulation:
					targetCity.additionalTileBonuses[(int)affectedTile].maxPopulation -= power[i];
					break;
				case WorldTileBonus.production:
					targetCity.additionalTileBonuses[(int)affectedTile].productionBonus -= power[i];
					break;
				}
			}
		}
	}

	public override bool AppliedEffectInfo ()
	{
		if(added)
		{
			effectDescription = new MultiKeyContainer();
			effectDescription.key = "effectTileIncomeBonus";
			effectDescription.args.Add (Localization.Localize("terrainType" + affectedTile.ToString()));
			string temp = string.Empty;
			for(int i=0; i < affectedBonus.Length; i++)
			{
				if(i > 0)
				{
					temp += "\n";
				}
				temp += string.Format(Localization.Localize("effectTileIncomeBonusPartial"), 
					Localization.Localize("tileBonus_" + affectedBonus[i].ToString()), 
					Utils.SignAndValue((float)Math.Round(power[i] * 100d, 2)));
			}
			effectDescription.args.Add (temp);
			return true;
		}
		return false;
	}
	
	public override MultiKeyContainer DefaultEffectInfo()
    {
        effectDescription = new MultiKeyContainer();
        effectDescription.key = "effectTileIncomeBonus";
        effectDescription.args.Add(Localization.Localize("terrainType" + affectedTile.ToString()));
		string temp = string.Empty;
		for(int i=0; i < affectedBonus.Length; i++)
		{
			if(i > 0)
			{
				temp += "\n";
			}
			temp += string.Format(Localization.Localize("effectTileIncomeBonusPartial"), 
				Localization.Localize("tileBonus_" + affectedBonus[i].ToString()), 
				Utils.SignAndValue((float)Math.Round(power[i] * 100d, 2)));
		}
        effectDescription.args.Add(temp);
        return effectDescription;
    }

	public override void Load (WFCity targetCity, List<string> saveData)
	{
		AddItself(targetCity);
		for (int i = 0; i < affectedBonus.Length; i++)
		{
			switch (affectedBonus[i])
			{
			case WorldTileBonus.food:
				targetCity.additionalTileBonuses[(int)affectedTile].foodBonus += power[i];
				break;
			case WorldTileBonus.gold:
				targetCity.additionalTileBonuses[(int)affectedTile].goldBonus += power[i];
				break;
			case WorldTileBonus.maxPopulation:
				targetCity.additionalTileBonuses[(int)affectedTile].maxPopulation += power[i];
				break;
			case WorldTileBonus.production:
				targetCity.additionalTileBonuses[(int)affectedTile].productionBonus += power[i];
				break;
			}
		}
		added = true;
	}
}
