using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml;
using System.Xml.Serialization;
using System.Diagnostics;
using UnityEngine;

[XmlIncludeAttribute(typeof(StrategicAbility))]
[XmlIncludeAttribute(typeof(TacticalAbility))]
[DebuggerStepThrough()]
[DesignerCategory("code")]
[Serializable]
[GeneratedCodeAttribute("xsd", "2.0.50727.3038")]

public abstract class GeneralAbility
{
	public string name;
	public int ID;
	
	[XmlElement("descriptors")]
	public descriptorType[] descriptors;
	
	[DefaultValueAttribute(false)]
	public bool payInCash;
	[DefaultValueAttribute(false)]
	public bool castOnSelf;
	
	public int manaUpkeepCost;
	public int castCost;
	
	public bool allowsSavingThrow;
	public SavingThrowEnum savingThrowTypes;
	public bool allowsSpellResistance;
	
	public int duration;
	[DefaultValueAttribute(false)]
	public bool infinite;
	
	public int spellVisualID;
	public string icon;
	public int customAtlasNumber;
	public VisualType spellVisualType;
	[NonSerializedAttribute()]
	public List<SpellEffect> effects;
	
	public GeneralAbility()
	{
		this.payInCash = false;
		this.castOnSelf = false;
		this.infinite = false;
		this.customAtlasNumber = -1;
	}
}
