using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using System.Xml.Serialization;

[Serializable]
[System.ComponentModel.DesignerCategoryAttribute("code")]
[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
[System.Diagnostics.DebuggerStepThroughAttribute]
[XmlIncludeAttribute(typeof(StrategicSpell))][XmlIncludeAttribute(typeof(TacticalSpell))]
public class GeneralSpell{
	[XmlIgnoreAttribute]
	public bool isNew = true;
	
	[XmlIgnoreAttribute]
	public int DC;
	
	public int id;
	
	public string spellName;
	
	[XmlElementAttribute("spellCircles",typeof(SpellCircle))]
	public SpellCircle[] spellCircles;
	
	[XmlElementAttribute("descriptors")]
	public descriptorType[] descriptors;
	
	public int tier;

	public int dcBonus;
	[System.Xml.Serialization.XmlIgnoreAttribute]
	public bool dcBonusSpecified;
	
	//Research cost
	public int manaResearchCost;
	
	//upkeep cost
	public int manaUpkeepCost ;
	[System.Xml.Serialization.XmlIgnoreAttribute]
	public bool manaUpkeepCostSpecified;
	
	//Casting cost
	public int manaCastCost;
	[XmlIgnoreAttribute]
	public int totalCastCost;
	[XmlIgnoreAttribute]
	public int currentCastCost;
	[XmlIgnoreAttribute]
	public int currentResearchCost;
	
	//Casting cost modifier, used when a spell is overloaded
	public int increaseManaCost ;
	[System.Xml.Serialization.XmlIgnoreAttribute]
	public bool increaseManaCostSpecified;
	public float increaseManaCostMultiplier ;
	[System.Xml.Serialization.XmlIgnoreAttribute]
	public bool increaseManaCostMultiplierSpecified;
	
	[XmlIgnoreAttribute]
	public int spellDC;
	[XmlIgnoreAttribute]
	public int modifiedCastingCost;

	[XmlElementAttribute("overloadEffect")]
	public GeneralSpellOverloadEffect[] overloadEffect;
	[XmlIgnoreAttribute]
	public int overloadCount;
	
	//Whether the spell allows saving throw or not
	[XmlElementAttribute("allowsSavingThrow")]
	public bool allowsSavingThrow;
	
	[XmlIgnoreAttribute]
	public bool isBeingCast;
	
	//Saving throw types
	[XmlElementAttribute("savingThrowTypes")]
	public SavingThrowEnum savingThrowTypes;
	[System.Xml.Serialization.XmlIgnoreAttribute]
	public bool savingThrowTypesSpecified;
	
	//Whether the spell allows spell resistance save or not
	[XmlElementAttribute("allowsSpellResistance")]
	public bool allowsSpellResistance;
	
	[System.ComponentModel.DefaultValueAttribute(0)]
	[XmlElementAttribute("duration")]
	public int duration ;
	[System.Xml.Serialization.XmlElementAttribute("infinite")]
	public bool infinite;
	[System.Xml.Serialization.XmlIgnoreAttribute]
	public bool infiniteSpecified;
	
	[XmlIgnoreAttribute]
	public bool killMe;
	
	public int spellVisualID;
	
	public string icon;
	
	public int customAtlasNumber;
	
	public VisualType spellVisualType;
	
	[XmlIgnoreAttribute]
	public bool visualApplied;
	
	[XmlElementAttribute("abilityRestriction",typeof(abilityRestriction))]
	public abilityRestriction[] abilityRestriction;
	[XmlElementAttribute("creatureTypeRestrictions",typeof(creatureTypeRestriction))]
	public creatureTypeRestriction[] creatureTypeRestrictions;
	
	public bool hidden ;
	[System.Xml.Serialization.XmlIgnoreAttribute]
	public bool hiddenSpecified;
	
	[XmlIgnoreAttribute]
	public bool isDisabled;
	
	public float meleeEffectiveness ;
	[System.Xml.Serialization.XmlIgnoreAttribute]
	public bool meleeEffectivenessSpecified;
	public float rangedEffectiveness ;
	[System.Xml.Serialization.XmlIgnoreAttribute]
	public bool rangedEffectivenessSpecified;
	public float tankEffectiveness ;
	[System.Xml.Serialization.XmlIgnoreAttribute]
	public bool tankEffectivenessSpecified;
	public float supportEffectiveness ;
	[System.Xml.Serialization.XmlIgnoreAttribute]
	public bool supportEffectivenessSpecified;
	public float character ;
	[System.Xml.Serialization.XmlIgnoreAttribute]
	public bool characterSpecified;
	
	public bool useCharges ;
	[System.Xml.Serialization.XmlIgnoreAttribute]
	public bool useChargesSpecified;
	public int charges ;
	[System.Xml.Serialization.XmlIgnoreAttribute]
	public bool chargesSpecified;
	
	[XmlIgnoreAttribute]
	[NonSerialized]
	public List<SpellEffect> effects;
	
	[XmlIgnoreAttribute]
	public int currentCharges;
	
	[XmlIgnoreAttribute]
	public float totalDamage;
	
	
	public GeneralSpell(){
		this.tier = 1;
		this.manaResearchCost = 10;
		this.manaCastCost = 1;
		this.allowsSavingThrow = false;
		this.allowsSpellResistance = false;
		this.duration = 0;
		this.spellVisualID = 213;
		this.icon = "Fireball";
		this.customAtlasNumber = -1;
	}
	
	public virtual void RemoveSpell(BattleTile tile, bool forceCE = false){
		
	}
	
	public int ManaResearchCost
	{
		get{
			WorldSorcererLord world=WorldTurnManager.currentFaction as WorldSorcererLord;
			float modifier = 1.0f;
			if(descriptors.Contains(descriptorType.Summon) && world!=null && world.disciplines.Contains(DisciplineEnum.Summoner)){
				modifier -= Constants.DisciplineConsts.disciplineSummonerDiscount;
			}
			if(descriptors.Contains(descriptorType.MindAffecting) && world!=null && world.disciplines.Contains(DisciplineEnum.Hypnotist)){
				modifier -= Constants.DisciplineConsts.disciplineHypnotistDiscount;
			}
			if(descriptors.Contains(descriptorType.Enchant) && world!=null && world.disciplines.Contains(DisciplineEnum.Enchanter)){
				modifier -= Constants.DisciplineConsts.disciplineEnchanterDiscount;
			}
			if(world!=null){
				foreach(SpellCircle spellCircle in spellCircles){
					if(world.masteries[(int)spellCircle]){
						modifier-=0.15f;
					}
				}
			}
			
			int increasedManaCost = 0;
			
			if(increaseManaCost > 0){ 
				increasedManaCost = increaseManaCost * overloadCount;
			}
			
			return (int)((manaResearchCost + increasedManaCost) * modifier);
		}
	}
	
	public string CastSpellInfo(){
		string spellInfo = Localization.instance.Get(spellName) + "\n";
		
		List<MultiKeyContainer> stuff = new List<MultiKeyContainer>();
		foreach(SpellEffect effect in effects){
			if(effect.AppliedEffectInfo()){
				stuff.Add(effect.effectDescription);
			}
		}
		if(!infinite){
			spellInfo += "\n Duration: " + duration + "\n";
		}
		foreach(var s in stuff){		
			spellInfo+= "\n" + string.Format(Localization.instance.Get(s.key), s.args.Cast<object>().ToArray()); 
		}
	
		return spellInfo;	
	}
	
	public string DefaultSpellInfo(){
		string spellInfo=Localization.instance.Get(spellName);
		spellInfo+="\n"+Localization.Localize("spell"+spellName+"desc");
		List<MultiKeyContainer> stuff = new List<MultiKeyContainer>();
		foreach(SpellEffect effect in effects){
			stuff.Add(effect.DefaultEffectInfo());
		}
		foreach(var s in stuff){
			spellInfo+= "\n" + string.Format(Localization.instance.Get(s.key), s.args.Cast<object>().ToArray()); 
		}
		return spellInfo;
	}
	
	public string DefaultSpellEffects(){
		string spellInfo = string.Empty;
		
		List<MultiKeyContainer> stuff = new List<MultiKeyContainer>();
		foreach(SpellEffect effect in effects){
			stuff.Add(effect.DefaultEffectInfo());
		}
		foreach(var s in stuff){
			spellInfo+= "\n" + string.Format(Localization.instance.Get(s.key), s.args.Cast<object>().ToArray()); 
		}
		return spellInfo;
	}
	
	public virtual void ResetToOriginalValues(){
	}
	
	public virtual void HandleOverload(){		
		totalCastCost = modifiedCastingCost;
		if(overloadEffect != null && BattleGlobal.abilityCaster == null){
			if(increaseManaCostMultiplierSpecified){
				int additionalManaCost = increaseManaCost;
				for(int i=0;i<overloadCount;i++){
					additionalManaCost = (int)(additionalManaCost*increaseManaCostMultiplier);
					totalCastCost += additionalManaCost;
				}
			}
			else{
				 totalCastCost += (overloadCount * increaseManaCost);
			}
			foreach(GeneralSpellOverloadEffect effect in overloadEffect){
				if(effect.Item.GetType() == typeof(OverloadDamageBoost)){
					DamageDie[] damagePerOverload = ((effect.Item as OverloadDamageBoost).damageDies);
					DamageDie[] overloadDamageDies = new DamageDie[damagePerOverload.Length*overloadCount];
					
					for(int j=0;j<overloadCount*damagePerOverload.Length;){
						foreach(DamageDie die in damagePerOverload){
							overloadDamageDies[j] = die;
							j++;
						}
					}
					foreach(var componentEffect in effects){
						
						if(componentEffect.GetType() == typeof(DamageEffect)){
							if((componentEffect as DamageEffect).defaultDamageDies.Length == 0){
								(componentEffect as DamageEffect).defaultDamageDies = new DamageDie[(componentEffect as DamageEffect).damageDies.Length];
								Array.Copy((componentEffect as DamageEffect).damageDies, (componentEffect as DamageEffect).defaultDamageDies, (componentEffect as DamageEffect).damageDies.Length);
							}
							
							(componentEffect as DamageEffect).damageDies = new DamageDie[(componentEffect as DamageEffect).defaultDamageDies.Length];
							Array.Copy((componentEffect as DamageEffect).defaultDamageDies, (componentEffect as DamageEffect).damageDies, (componentEffect as DamageEffect).defaultDamageDies.Length);
							
							(componentEffect as DamageEffect).damageDies = (componentEffect as DamageEffect).damageDies.Concat(overloadDamageDies).ToArray();
						}
						if(componentEffect.GetType() == typeof(DamageOverTimeEffect)){
							if((componentEffect as DamageOverTimeEffect).defaultDamageDies.Length == 0){
								(componentEffect as DamageOverTimeEffect).defaultDamageDies = new DamageDie[(componentEffect as DamageOverTimeEffect).damageDies.Length];
								Array.Copy((componentEffect as DamageOverTimeEffect).damageDies, (componentEffect as DamageOverTimeEffect).defaultDamageDies, (componentEffect as DamageOverTimeEffect).damageDies.Length);
								
							}
							
							(componentEffect as DamageOverTimeEffect).damageDies = new DamageDie[(componentEffect as DamageOverTimeEffect).defaultDamageDies.Length];
							Array.Copy((componentEffect as DamageOverTimeEffect).defaultDamageDies, (componentEffect as DamageOverTimeEffect).damageDies, (componentEffect as DamageOverTimeEffect).defaultDamageDies.Length);
							
							(componentEffect as DamageOverTimeEffect).damageDies = (componentEffect as DamageOverTimeEffect).damageDies.Concat(overloadDamageDies).ToArray();
						}
						if(componentEffect.GetType() == typeof(OngoingAreaDamageEffect)){
							
							if((componentEffect as OngoingAreaDamageEffect).defaultDamageDies.Length == 0){
								(componentEffect as OngoingAreaDamageEffect).defaultDamageDies = new DamageDie[(componentEffect as OngoingAreaDamageEffect).damageDies.Length];
								Array.Copy((componentEffect as OngoingAreaDamageEffect).damageDies, (componentEffect as OngoingAreaDamageEffect).defaultDamageDies, (componentEffect as OngoingAreaDamageEffect).damageDies.Length);
							}
							
							(componentEffect as OngoingAreaDamageEffect).damageDies = new DamageDie[(componentEffect as OngoingAreaDamageEffect).defaultDamageDies.Length];
							Array.Copy((componentEffect as OngoingAreaDamageEffect).defaultDamageDies, (componentEffect as OngoingAreaDamageEffect).damageDies, (componentEffect as OngoingAreaDamageEffect).defaultDamageDies.Length);
							
							(componentEffect as OngoingAreaDamageEffect).damageDies = (componentEffect as OngoingAreaDamageEffect).damageDies.Concat(overloadDamageDies).ToArray();
							
						}
					}
				}
				if(effect.Item.GetType() == typeof(OverloadDurationBoost)){
					duration += ((effect.Item as OverloadDurationBoost).power)* overloadCount;
				}
				if(effect.Item.GetType() == typeof(OverloadHarderToResistBoost)){
					spellDC = overloadCount;
				}
			}
		}
	}
	
	public virtual void GetSpellDescription(SpellDescription desc, bool isCasting = false, bool isAbility = false){}
	
	public void FitThreeLabels(UILabel text,UILabel separator,UILabel val){
		float x=text.relativeSize.x*text.transform.localScale.x;
		
		Vector3 position = new Vector3(x, 0.0f, 0.0f);
		
		separator.transform.localPosition = new Vector3(position.x, 0.0f, 0.0f);
		
		position.x += separator.relativeSize.x*separator.transform.localScale.x;
		
		val.transform.localPosition = new Vector3(position.x, 0.0f, 0.0f);
	}
	
	public string GetSavingEffects(){
		string savingEffects=string.Empty;
		bool dmg=false;
		if(effects.Count==1 && effects[0].savedBehaviour==SavingThrowEffect.Negate){
			return Localization.Localize("spellDescription_negate");
		}else{
		
			foreach(var effect in effects){
				Type t=effect.GetType();
				if(t==typeof(DamageEffect) || t==typeof(DamageOverTimeEffect) || t==typeof(OngoingAreaDamageEffect)){
					if(dmg==false && effect.savedBehaviour==SavingThrowEffect.HalfDamage){
						dmg=true;
						savingEffects+=Localization.Localize("spellDescription_halfDamage");
						continue;
					}else continue;
				}else savingEffects+=effect.GetSavingInfo();
			}
		}
		return savingEffects;
	}
	public virtual void RemoveSpell(WorldTileData tile){
		
	}
	public GeneralSpell Clone(){
		GeneralSpell gs=new GeneralSpell{
			descriptors=this.descriptors,
			manaResearchCost=this.manaResearchCost,
			spellCircles=this.spellCircles,
			id=this.id,
			spellName=this.spellName,
			tier=this.tier,
			icon=this.icon,
			customAtlasNumber=this.customAtlasNumber,
			character=this.character
		};
		return gs;
	
	}
	
	public int ModifiedResearchCost
		
	{
		get{
			WorldSorcererLord world=WorldTurnManager.currentFaction as WorldSorcererLord;
			float modifier = 1.0f;
			if(world==null){
				return this.manaResearchCost;
			}
			if(descriptors.Contains(descriptorType.Summon) && world.disciplines.Contains(DisciplineEnum.Summoner)){
				modifier -= Constants.DisciplineConsts.disciplineSummonerDiscount;
			}
			if(descriptors.Contains(descriptorType.MindAffecting) && world.disciplines.Contains(DisciplineEnum.Hypnotist)){
				modifier -= Constants.DisciplineConsts.disciplineHypnotistDiscount;
			}
			if(descriptors.Contains(descriptorType.Enchant) && world.disciplines.Contains(DisciplineEnum.Enchanter)){
				modifier -= Constants.DisciplineConsts.disciplineEnchanterDiscount;
			}
					
			foreach(SpellCircle spellCircle in this.spellCircles){
				if(world.masteries[(int)spellCircle]){
					modifier -= 0.15f;
				}
			}
			if(this.id==389){
				int result=this.manaResearchCost;
				List<int> spelIds=new List<int>();
				spelIds.AddRange(world.strategicSpellbook.Keys);
				spelIds.AddRange(world.tacticalSpellbook.Keys);
				spelIds=spelIds.Distinct().ToList();
				foreach(int i in spelIds){
					if(i==this.id){
						continue;
					}
					if(world.strategicSpellbook.ContainsKey(i)){
						result-=world.strategicSpellbook[i].ModifiedResearchCost/2;
					}else{
						result-=world.tacticalSpellbook[i].ModifiedResearchCost/2;
					}
				}
				return Math.Max(1000,result);
			}
			return (int)(this.manaResearchCost * modifier);
		}
	}
	public string SpellTooltip(){
		string result=string.Empty;
		result+=Localization.Localize(this.spellName);
		result+="\n"+string.Format(Localization.Localize("spellTooltip_tier"),D20Utils.GetRomanTier(tier));
		bool str=false,tct=false;
		if(SpellManager.tacticalSpellDictionary.ContainsKey(this.id)){
			tct=true;
		}
		if(SpellManager.strategicSpellDictionary.ContainsKey(this.id)){
			str=true;
		}
		if(tct&&str){
			result+="\n"+Localization.Localize("spellTooltip_strategic")+"/"+Localization.Localize("spellTooltip_tactical");
		}else if(tct){
			result+="\n"+Localization.Localize("spellTooltip_tactical");
		}else if(str){
			result+="\n"+Localization.Localize("spellTooltip_strategic");
		}
		if(this is StrategicSpell){
			result+="\n"+string.Format(Localization.Localize("spellTooltip_cost"),(this as StrategicSpell).ModifiedCastingCost.ToString());
		}else if(this is TacticalSpell){
			result+="\n"+string.Format(Localization.Localize("spellTooltip_cost"),(this as TacticalSpell).ModifiedCastingCost.ToString());
		}
		foreach(var effect in this.effects){
			result+="\n"+effect.DefaultEffectInfo();
		}
		return result;
	}
}
