using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Xml.Serialization;

[Serializable]
[DebuggerStepThrough]
[System.ComponentModel.DesignerCategoryAttribute("code")]
[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
public class NatureAwarenessEffect : SpellEffect
{
	public int chosenPlaneID;

	public NatureAwarenessEffect()
	{
	}

	public override IEnumerator Apply(WorldSorcererLord lord)
	{
		if (!this.added)
		{
			chosenPlaneID = WorldMapControl.controledPlane.id;
            lord.flags[3] += (chosenPlaneID + 1);
			var controledPlaneTiles = WorldMapControl.controledPlane.tiles;
			for (int xx = 0; xx < controledPlaneTiles.GetLength(0); xx++)
			{
				for (int yy = 0; yy < controledPlaneTiles.GetLength(1); yy++)
				{
					WorldTileData tile = controledPlaneTiles[xx, yy];
					tile.SetVisibleBy(lord, true, false);
				}
			}
			lord.exploredMiniMap[chosenPlaneID].Apply();
			WorldGlobal.mapControl.RefreshVisibilityPlanes();
			this.added = true;
			AddItself(lord);
		}
		yield break;
	}

	public override void Remove(WorldSorcererLord lord)
	{
		if (this.added)
		{
			lord.flags[3] = 0;
			WorldTileData tileWFCopy;
			var controledPlaneTiles = WorldUniverse.planes[chosenPlaneID].tiles;
			for (int j = 0; j < controledPlaneTiles.GetLength(0); j++)
			{
				for (int k = 0; k < controledPlaneTiles.GetLength(1); k++)
				{
					tileWFCopy = controledPlaneTiles[j, k];
                    tileWFCopy.SetVisibleBy(lord, false, false);
				}
			}
			lord.exploredMiniMap[chosenPlaneID].Apply();
			WorldGlobal.mapControl.RefreshVisibilityPlanes();
		}
	}

	public override bool AppliedEffectInfo()
	{
		if (!this.added)
		{
			return false;
		}
		this.effectDescription.key = "effectNATURE_AWARENESS";
		this.effectDescription.args.Clear();
		return true;
	}

	public override MultiKeyContainer DefaultEffectInfo()
	{
		this.effectDescription.key = "effectNATURE_AWARENESS";
		this.effectDescription.args.Clear();
		return this.effectDescription;
	}

	public override string Save()
	{
		string empty = string.Empty;
		return empty + chosenPlaneID.ToString();
	}

	public override void Load(WorldSorcererLord targetLord, List<string> saveData)
	{
		added = true;
		AddItself(targetLord);
		chosenPlaneID = Convert.ToInt32(saveData[0]);
        targetLord.flags[3] += (chosenPlaneID + 1);
		WorldTileData tileWFCopy;
		var controledPlaneTiles = WorldUniverse.planes[chosenPlaneID].tiles;
		for (int j = 0; j < controledPlaneTiles.GetLength(0); j++)
		{
			for (int k = 0; k < controledPlaneTiles.GetLength(1); k++)
			{
				tileWFCopy = controledPlaneTiles[j, k];
                tileWFCopy.SetVisibleBy(targetLord, true, false);
			}
		}
		targetLord.exploredMiniMap[chosenPlaneID].Apply();
		WorldGlobal.mapControl.RefreshVisibilityPlanes();
	}
}
