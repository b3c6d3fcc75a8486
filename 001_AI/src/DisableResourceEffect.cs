using System;
using System.Collections.Generic;
using System.Xml.Serialization;

[Serializable]
[System.ComponentModel.DesignerCategory("code")]
[System.CodeDom.Compiler.GeneratedCode("xsd", "2.0.50727.3038")]
[System.Diagnostics.DebuggerStepThrough]
public class DisableResourceEffect : SpellEffect
{
	public override System.Collections.IEnumerator Apply(WorldTileData targetTile)
	{
		if (added == false)
		{
			added = true;
			AddItself(targetTile);
			targetTile.blockedResource = true;
		}

		yield break;

	}

	public override void Remove(WorldTileData targetTile)
	{
		targetTile.blockedResource = false;
	}

	public override MultiKeyContainer DefaultEffectInfo()
	{
		effectDescription.key = "effectBlockResource";

		return effectDescription;
	}

	public override bool AppliedEffectInfo()
	{
		if (added)
		{
			effectDescription.key = "effectBlockResource";
			return true;
		}
		return false;
	}


	public override void Load(WorldTileData targetTile, List<string> saveData)
	{
		added = true;
		AddItself(targetTile);
		targetTile.blockedResource = true;
	}
}
