using System.Xml.Serialization;

using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using System.Xml.Serialization;
using System.Xml;
using System.Xml.Schema;
using System.ComponentModel;
using UnityEngine;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;


[System.Serializable]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
[System.ComponentModel.DesignerCategoryAttribute("code")]
public class TornadoEffect : SpellEffect {
    [System.ComponentModel.DefaultValueAttribute(false)]
    public bool perFigure;
    
    [System.Xml.Serialization.XmlElementAttribute("damageDies")]
    public DamageDie[] damageDies;
    
    public int minMovement;
    
    public int maxMovement;
    
    private SSOTornado tornado;
    
    private bool movedThisTurn;
    
    public TornadoEffect() {
        this.perFigure = false;
    }
    
    public override System.Collections.IEnumerator Apply(WorldTileData targetTile) {
        if (!added) {
            this.AddItself(targetTile);
            tornado = Object.Instantiate(SpellManager.Me.specialObjects.Find(a => a.type == SSOEnum.TORNADO)) as SSOTornado;

            tornado.tile = targetTile;
            tornado.tile.ssoNotifier += OnTileArmyEnter;
            tornado.transform.parent = targetTile.GetTilePatch().patchDetailsParent.transform;
            Vector3 posOffset = Vector3.zero;
            posOffset = new Vector3(posOffset.x, targetTile.GetHeight(posOffset, true) + posOffset.y, posOffset.z);
            tornado.transform.localPosition = new Vector3(targetTile.LocalX, 0, targetTile.LocalY) + posOffset;
        }
        if (added) {
            SpellManager.Me.StartCoroutine(MoveTornado());
        }
        yield break;
    }
    public override System.Collections.IEnumerator OnTurnStart(WorldTileData tile) {
        movedThisTurn = false;

        if(tornado.tile.army != null)
            yield return SpellManager.Me.StartCoroutine(Damage(tornado.tile.army));

        yield return SpellManager.Me.StartCoroutine(MoveTornado());
    }

    public System.Collections.IEnumerator MoveTornado() {
        movedThisTurn = true;
        tornado.tile.ssoNotifier -= OnTileArmyEnter;
        for(int i = 0; i < Random.Range(minMovement, maxMovement) + 1; i++)
            yield return SpellManager.Me.StartCoroutine(MoveStep());
        tornado.tile.ssoNotifier += OnTileArmyEnter;
        yield break;
    }

    public System.Collections.IEnumerator MoveStep() {
        switch (Random.Range(0, 4)) {
            case 0:
                if (tornado.tile.up.GetTilePatch() == tornado.tile.GetTilePatch()) {
                    yield return SpellManager.Me.StartCoroutine(MoveObject(tornado.tile, tornado.tile.up, 1));
                    RefreshTornadoParent(tornado.tile.up);
                }
                else {
                    yield return SpellManager.Me.StartCoroutine(MoveStep());
                    yield break;
                }
                break;
            case 1:
                if (tornado.tile.right.GetTilePatch() == tornado.tile.GetTilePatch()) {
                    yield return SpellManager.Me.StartCoroutine(MoveObject(tornado.tile, tornado.tile.right, 1));
                    RefreshTornadoParent(tornado.tile.right);
                }
                else {
                    yield return SpellManager.Me.StartCoroutine(MoveStep());
                    yield break;
                }
                break;
            case 2:
                if (tornado.tile.down.GetTilePatch() == tornado.tile.GetTilePatch()) {
                    yield return SpellManager.Me.StartCoroutine(MoveObject(tornado.tile, tornado.tile.down, 1));
                    RefreshTornadoParent(tornado.tile.down);
                }
                else {
                    yield return SpellManager.Me.StartCoroutine(MoveStep());
                    yield break;
                }
                break;
            case 3:
                if (tornado.tile.left.GetTilePatch() == tornado.tile.GetTilePatch()) {
                    yield return SpellManager.Me.StartCoroutine(MoveObject(tornado.tile, tornado.tile.left, 1));
                    RefreshTornadoParent(tornado.tile.left);
                }
                else {
                    yield return SpellManager.Me.StartCoroutine(MoveStep());
                    yield break;
                }
                break;
        }
        if (tornado.tile.army != null)
            yield return SpellManager.Me.StartCoroutine(Damage(tornado.tile.army));
    }

    private System.Collections.IEnumerator MoveObject(WorldTileData source, WorldTileData target, float overTime) {
        float startTime = Time.time;
        while(Time.time < startTime + overTime) {
            if(source.tileGO == null || target.tileGO == null)
                tornado.transform.position = Vector3.Lerp(source.Position, target.Position, (Time.time - startTime) / overTime);
            else
                tornado.transform.position = Vector3.Lerp(source.tileGO.transform.position, target.tileGO.transform.position, (Time.time - startTime) / overTime);
            yield return null;
        }
        if (target.tileGO != null)
            tornado.transform.position = target.tileGO.transform.position;
    }
    public void RefreshTornadoParent(WorldTileData target) {
        if (tornado.tile.GetTilePatch() != target.GetTilePatch()) {
            tornado.transform.parent = target.GetTilePatch().patchDetailsParent.transform;
            Vector3 posOffset = Vector3.zero;
            posOffset = new Vector3(posOffset.x, target.GetHeight(posOffset, true) + posOffset.y, posOffset.z);
            tornado.transform.localPosition = new Vector3(target.LocalX, 0, target.LocalY) + posOffset;
        }

        StrategicSpell s = (strategicSpellParent.container as GlobalTileEnchantmentContainer).managedSpells[tornado.tile];
        (strategicSpellParent.container as GlobalTileEnchantmentContainer).managedSpells.Remove(tornado.tile);
        tornado.tile = target;
        (strategicSpellParent.container as GlobalTileEnchantmentContainer).managedSpells.Add(tornado.tile, s);
    }

    public System.Collections.IEnumerator Damage(WorldArmyData army) {
        for (int i = army.units.Count; i > 0; i--)
        {
            WorldUnitData targetUnit = army.units[i - 1];
            SpellResolutionInformation sri = this.strategicSpellParent.PrepareSpellInformation();
            SpellResolutionResults resResults = D20SpellEngine.ResolveSpell(targetUnit.stats, sri);
            if (SpellManager.CheckResolution(targetUnit, resResults, this.savedBehaviour))
            {
                AttackResults atkResult = D20SpellEngine.CalculateSpellDamage(targetUnit.stats, SpellManager.DieConverter(this.damageDies), resResults);
                targetUnit.stats.WorldSpellDamage(atkResult);
                if (targetUnit.stats.hitPoints <= 0)
                    Singleton<WorldArmyManager>.Me.RemoveUnit(targetUnit, UnitRemoveCause.DAMAGE, true);
            }
        }
        yield break;
    }

    public void OnTileArmyEnter(WorldArmyData army) {
        SpellManager.Me.StartCoroutine(Damage(army));
    }

    public override void Remove(WorldTileData targetTile) {
        Debug.Log("removing");
        tornado.tile.ssoNotifier -= OnTileArmyEnter;
        float maxLifetime = 0f;
        foreach (var particle in tornado.particles) {
            particle.enableEmission = false;
            maxLifetime = Mathf.Max(maxLifetime, particle.startLifetime);
        }
        Object.Destroy(tornado.gameObject, maxLifetime);
    }

    public override string Save()
    {
        string build = movedThisTurn + " " + damageDies.Length + " " + tornado.tile.x + " " + tornado.tile.y + " " + tornado.tile.plane.id + " ";

        for (int i = 0; i < damageDies.Length; i++)
            build += damageDies[i].count + " " + damageDies[i].dieType + " " + (int)damageDies[i].damageType + " ";

        return build;
    }

    public override void Load(WorldTileData targetTile, List<string> saveData)
    {
        movedThisTurn = Convert.ToBoolean(saveData[0]);
        damageDies = new DamageDie[Convert.ToInt32(saveData[1])];
        AddItself(targetTile);
        for (int i = 0; i < damageDies.Length; i++)
        {
            DamageDie dd = new DamageDie();
            dd.count = Convert.ToInt32(saveData[5 + 3 * i]);
            dd.dieType = Convert.ToInt32(saveData[6 + 3 * i]);
            dd.damageType = (DamageType)Enum.Parse(typeof(DamageType), saveData[7 + 3 * i]);
            damageDies[i] = dd;
        }

        tornado = Object.Instantiate(SpellManager.Me.specialObjects.Find(a => a.type == SSOEnum.TORNADO)) as SSOTornado;
        tornado.tile = WorldUniverse.planes[Convert.ToInt32(saveData[4])].tiles[Convert.ToInt32(saveData[2]), Convert.ToInt32(saveData[3])];
        tornado.tile.ssoNotifier += OnTileArmyEnter;
        tornado.transform.parent = targetTile.GetTilePatch().patchDetailsParent.transform;
        Vector3 posOffset = Vector3.zero;
        posOffset = new Vector3(posOffset.x, tornado.tile.GetHeight(posOffset, true) + posOffset.y, posOffset.z);
        tornado.transform.localPosition = new Vector3(tornado.tile.LocalX, 0, tornado.tile.LocalY) + posOffset;

        if (!movedThisTurn)
            SpellManager.Me.StartCoroutine(MoveTornado());
    }

    public override bool AppliedEffectInfo()
    {
        if (this.added)
        {
            effectDescription.key = "effectTornado";
            effectDescription.args.Clear();
            foreach (DamageDie dd in damageDies)
                effectDescription.args.Add(dd.count + "d" + dd.dieType + " " + Localization.instance.Get(dd.damageType.ToString()));
            effectDescription.args.Add(minMovement + " - " + maxMovement);
            return true;
        }
        return false;
    }

    public override MultiKeyContainer DefaultEffectInfo()
    {
        effectDescription.key = "effectTornado";
        effectDescription.args.Clear();
        foreach (DamageDie dd in damageDies)
            effectDescription.args.Add(dd.count + "d" + dd.dieType + " " + Localization.instance.Get(dd.damageType.ToString()));
        effectDescription.args.Add(minMovement + " - " + maxMovement);
        return effectDescription;
    }
}
