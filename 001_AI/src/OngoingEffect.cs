using System;
using System.Xml.Serialization;
using System.ComponentModel;
using System.CodeDom.Compiler;
using System.Diagnostics;
using System.Collections;
using UnityEngine;
[Serializable]
[GeneratedCode("xsd", "2.0.50727.3038")]
[DesignerCategory("code")]
[XmlInclude(typeof(HypnoticFlameEffect))]
[DebuggerStepThrough]
public abstract class OngoingEffect : SpellEffect
{
	[XmlIgnore]
	public int duration;
	[XmlIgnore]
	public GameObject visualEffect;
	[XmlIgnore]
	public BattleTile originalTarget;
	[XmlIgnore]
	public DamageDie[] defaultDamageDies;
	[XmlIgnore]
	public DamageDie[] damageDies;
	[XmlIgnore]
	public bool toDelete;
	[XmlIgnore]
	public VisualType vType;
	public override IEnumerator Apply(BattleTile target)
	{
		yield break;
	}
	public abstract IEnumerator ApplyEffect();
}
