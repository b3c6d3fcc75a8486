using System;
using System.Collections.Generic;
using System.Xml.Serialization;

[Serializable]
[System.ComponentModel.DesignerCategory("code")]
[System.CodeDom.Compiler.GeneratedCode("xsd", "2.0.50727.3038")]
[System.Diagnostics.DebuggerStepThrough]
public class CreateVolcanoEffect : SpellEffect
{
	public override System.Collections.IEnumerator Apply(WorldTileData targetTile)
	{
		if (targetTile.resource != WorldTileResources.NONE)
		{
			targetTile.resource = WorldTileResources.NONE;
			if (targetTile.tileGO != null)
				targetTile.tileGO.Refresh(false);
		}

		WorldGlobal.mapGenerator.ChangeTileType(targetTile, WorldTileType.PLAIN, true, false);
		Singleton<WorldFeaturesManager>.Me.CreateFeature(targetTile, typeof(WFVolcano), false);
		Singleton<WorldFeaturesManager>.Me.AdjustPlacement(targetTile, targetTile.worldFeature);

		WorldGlobal.mapControl.RefreshPatchesGO(true);
		FinishApplying();

		yield break;
	}
	
	public override MultiKeyContainer DefaultEffectInfo()
	{
		effectDescription.key = "effectCreateVolcano";
		effectDescription.args.Clear();

		return effectDescription;
	}
}
