using System.Xml.Serialization;

[System.Serializable]
[System.ComponentModel.DesignerCategoryAttribute("code")]
[System.Diagnostics.DebuggerStepThroughAttribute]
[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
[XmlTypeAttribute(AnonymousType = true)]
public class GeneralSpellOverloadEffect {
	[XmlElementAttribute("DamageBoost", typeof(OverloadDamageBoost))]
	[XmlElementAttribute("AoEBoost", typeof(OverloadAoEBoost))]
	[XmlElementAttribute("DispelInfusion", typeof(DispelInfusion))]
	[XmlElementAttribute("DurationBoost", typeof(OverloadDurationBoost))]
	[XmlElementAttribute("LevelBoost", typeof(OverloadLevelBoost))]
	[XmlElementAttribute("HarderToResist", typeof(OverloadHarderToResistBoost))]
	public spellOverload Item;
	
	public override string ToString(){
		
		if(Item.GetType()==typeof(OverloadDamageBoost)){
			DamageDie[] dieArray=(Item as OverloadDamageBoost).damageDies;
			string diceString=string.Empty;
			foreach(var dice in dieArray){
				diceString+=dice.count+"d"+dice.dieType+" "+Localization.Localize(dice.damageType.ToString());
			}
			return string.Format(Localization.Localize("spellDescription_infusionEffect_damageBoost"),diceString);
		}else if(Item.GetType()==typeof(OverloadDurationBoost)){
			return string.Format(Localization.Localize("spellDescription_infusionEffect_durationBoost"),(Item as OverloadDurationBoost).power);
		}else if(Item.GetType()==typeof(OverloadHarderToResistBoost)){
			return string.Format(Localization.Localize("spellDescription_infusionEffect_harderToResist"),(Item as OverloadHarderToResistBoost).power);
		}else if(Item.GetType()==typeof(DispelInfusion)){
			return Localization.Localize("spellDescription_infusionEffect_dispel");
		}
		return "unknown!";
	}
}
