using System;
using System.CodeDom.Compiler;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml;
using System.Xml.Serialization;
using System.Diagnostics;
using UnityEngine;

[DebuggerStepThrough()]
[DesignerCategory("code")]
[Serializable]
[GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
public class StrategicAbility: GeneralAbility
{
	[NonSerializedAttribute()]
	[XmlElement("PurifyTileAbility", typeof(PurifyTileAbilityEffect))]
	[XmlElement("Reflect", typeof(ReflectDamageEffect))]
	[XmlElement("Summoning", typeof(SummoningEffect))]
	[XmlElement("BuildSiphon", typeof(BuildSiphonEffect))]
	[XmlElement("BuildRoad", typeof(BuildRoadEffect))]
	[XmlElement("Immobilize", typeof(ImmobilizeEffect))]
	[XmlElement("HypnoticFlame", typeof(HypnoticFlameEffect))]
	[XmlElement("FoundCity", typeof(FoundCityEffect))]
	[XmlElement("DisableAbility", typeof(DisableAbilityEffect))]
	[XmlElement("DamageOverTime", typeof(DamageOverTimeEffect))]
	[XmlElement("DamageMultiplier", typeof(DamageMultiplierEffect))]
	[XmlElement("DamageBonus", typeof(DamageBonusEffect))]
	[XmlElement("Damage", typeof(DamageEffect))]
	[XmlElement("CorruptTileAbility", typeof(CorruptTileAbilityEffect))]
	[XmlElement("OngoingDamage", typeof(OngoingAreaDamageEffect))]
	[XmlElement("MovementPointsMultiplier", typeof(MovementPointsMultiplierEffect))]
	[XmlElement("Confusion", typeof(ConfusionEffect))]
	[XmlElement("BuffAttributes", typeof(BuffAttributesEffect))]
	[XmlElement("CharmPerson", typeof(CharmPersonEffect))]
	public SpellEffect[] Items;
	
	public StrategicAbility()
	{
		
	}
	
	public IEnumerator Cast(WorldTileData targetTile)
	{
		StrategicAbility temporarySpell = this.Clone();
		foreach (SpellEffect ef in effects)
		{
			WorldArmyManager.Me.StartCoroutine(ef.Apply(targetTile));
		}
		WorldGlobal.abilityCaster = null;
		yield break;
	}
	
	public StrategicAbility Clone()
	{
		return new StrategicAbility {
			effects = new List<SpellEffect>(this.effects),
			allowsSavingThrow = this.allowsSavingThrow,
			castOnSelf = this.castOnSelf,
			castCost = this.castCost,
			descriptors = this.descriptors,
			duration = this.duration,
			icon = this.icon,
			customAtlasNumber = this.customAtlasNumber,
			manaUpkeepCost = this.manaUpkeepCost,
			savingThrowTypes = this.savingThrowTypes,
			name = this.name,
			spellVisualID = this.spellVisualID,
			spellVisualType = this.spellVisualType,
			ID = this.ID
		};
	}
}
