using System;
using System.Collections.Generic;
using System.Xml.Serialization;

[Serializable]
[System.ComponentModel.DesignerCategory("code")]
[System.CodeDom.Compiler.GeneratedCode("xsd", "2.0.50727.3038")]
[System.Diagnostics.DebuggerStepThrough]
public class DestroyRoadEffect : SpellEffect
{
	public override System.Collections.IEnumerator Apply(WorldTileData targetTile)
	{
		if(added == false && targetTile.IsRoad)
		{
			targetTile.IsRoad = false;
			WorldGlobal.mapCreator.RefreshTileRoad(targetTile, true);
		}
		FinishApplying();

		yield break;
	}
	
	public override MultiKeyContainer DefaultEffectInfo()
	{
		effectDescription.key = "effectDestroyRoad";
		effectDescription.args.Clear();

		return effectDescription;
	}
}
