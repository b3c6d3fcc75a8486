using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using UnityEngine;

[Serializable]
[System.ComponentModel.DesignerCategory("code")]
[System.CodeDom.Compiler.GeneratedCode("xsd", "2.0.50727.3038")]
[System.Diagnostics.DebuggerStepThrough]
public class CreateResourceEffect : SpellEffect
{
	public WorldTileResources resource;

	bool movedThisTurn;

	public override System.Collections.IEnumerator Apply(WorldTileData targetTile)
	{
		if (added == false && targetTile.resource == WorldTileResources.NONE)
		{
			AddItself(targetTile);
			targetTile.resource = resource;
			added = true;

			if ((targetTile.tileGO != null) && (targetTile.IsVisibleBy(WorldGlobal.currentPlayerFaction)))
			{
				WorldResource worldResource = WorldGlobal.mapGenerator.resources.ToList().Find(a => a.resource == this.resource);

				GameObject detailGO = UnityEngine.Object.Instantiate(worldResource.gameObject);
				detailGO.transform.parent = targetTile.GetTilePatch().patchDetailsParent.transform;
				Vector3 posOffset = Vector3.zero;
				if (worldResource.randomXZPos)
				{
					Vector2 rnd = UnityEngine.Random.insideUnitCircle * 0.5F;

					posOffset.x += rnd.x;
					posOffset.z += rnd.y;
				}

				if (worldResource.testHeight)
				{
					posOffset = new Vector3(posOffset.x, targetTile.GetHeight(posOffset, worldResource.forceSetCollidersForHeightTests) + posOffset.y, posOffset.z);
				}
				else if (worldResource.placeOnSwampHeight)
				{
					posOffset = new Vector3(posOffset.x, (targetTile.plane.generatorInfo.swampHeight + targetTile.plane.generatorInfo.swampWaterHeightOffset) + posOffset.y, posOffset.z);
				}

				if (worldResource.randomYRot)
				{
					detailGO.transform.localRotation = Quaternion.Euler(worldResource.transform.localRotation.eulerAngles.x, UnityEngine.Random.Range(0, 360), worldResource.transform.localRotation.eulerAngles.z);
				}

				detailGO.transform.localPosition = new Vector3(targetTile.LocalX, 0, targetTile.LocalY) + posOffset;
				detailGO.name = worldResource.name;
				targetTile.GetTilePatch().meshHolder.Refresh = true;
				WorldGlobal.mapControl.RefreshPatchesGO(false);

			}
		}
		FinishApplying();
		yield break;
	}


	public override void Remove(WorldTileData targetTile)
	{
		targetTile.resource = WorldTileResources.NONE;
	}

	#region Save\Load

	public override string Save()
	{
		string save = resource.ToString();

		return save;
	}

	public override void Load(WorldTileData targetTile, List<string> saveData)
	{
		resource = (WorldTileResources)System.Enum.Parse(typeof(WorldTileResources), saveData[0]);
		targetTile.resource = resource;
		AddItself(targetTile);
		added = true;
	}

	#endregion


	public override bool AppliedEffectInfo()
	{
		if (added)
		{
			effectDescription.key = "effectCreateResource";
			effectDescription.args.Clear();
			effectDescription.args.Add(resource.ToString());

			return true;
		}
		return false;
	}

	public override MultiKeyContainer DefaultEffectInfo()
	{
		effectDescription.key = "effectCreateResource";
		effectDescription.args.Clear();
		effectDescription.args.Add(resource.ToString());

		return effectDescription;
	}
}
