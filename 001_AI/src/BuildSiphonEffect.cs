using System;
using System.CodeDom.Compiler;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml.Serialization;
using System.Diagnostics;
using UnityEngine;

[DebuggerStepThrough()]
[DesignerCategory("code")]
[Serializable]
[GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
public class BuildSiphonEffect: SpellEffect
{
	public BuildSiphonEffect()
	{
		
	}
	
	public override IEnumerator Apply(WorldTileData targetTile)
	{
		if (targetTile.worldFeature == null)
		{
			yield break;
		}
		if (targetTile.worldFeature.GetType() != typeof(WFNode))
		{
			yield break;
		}
		
		(targetTile.worldFeature as WFNode).StartBuildingSiphon(targetTile.army, 5);
		
		yield break;
	}
}
