using System.Collections;
using UnityEngine;

[System.Serializable]
[System.ComponentModel.DesignerCategoryAttribute("code")]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
public class TeleportEffect : SpellEffect {

	public override IEnumerator Apply(WorldSorcererLord lord)
    {
		yield return Singleton<SpellManager>.Me.StartCoroutine(Teleporter());
        yield break;
    }

	public IEnumerator Teleporter()
    {
        bool ok = false;
        while (!ok)
        {
            while (WorldGlobal.selectedArmy == null)
            {
                yield return new WaitForSeconds(0.1f);
            }
            SpellManager.lastClickedTile = null;
            SpellManager.waitingForTileClick = true;

            while (SpellManager.lastClickedTile == null)
            {
                yield return new WaitForSeconds(0.1f);
            }
            if (WorldGlobal.selectedArmy != null && WorldGlobal.selectedArmy.Tile.plane == SpellManager.lastClickedTile.plane && SpellManager.lastClickedTile.worldFeature == null && SpellManager.lastClickedTile.army == null)
            {
				WorldGlobal.selectedArmy.UpdateGraphForMe(false);
				if (SpellManager.lastClickedTile.graphNode.walkable)
				{
                    WorldGlobal.selectedArmy.Position = SpellManager.lastClickedTile.Position;
                    WorldGlobal.selectedArmy.Tile.army = null;
                    SpellManager.lastClickedTile.army = WorldGlobal.selectedArmy;
                    Singleton<WorldArmyManager>.Me.RefreshArmiesGOPositions();
                    WorldGlobal.selectedArmy.UpdateArmyHeight(true);
                    ok = true;
                    SpellManager.lastClickedTile = null;
                    SpellManager.waitingForTileClick = false;
                }
            }
        }
        SpellManager.waitingForTileClick = false;
        yield break;
    }

    public override MultiKeyContainer DefaultEffectInfo()
    {
		effectDescription.key = "effectTeleport";
        return effectDescription;   
    }
}
