using System;
using System.Diagnostics;
using System.Xml.Serialization;

[Serializable]
[System.ComponentModel.DesignerCategoryAttribute("code")]
[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
[DebuggerStepThrough]
public class LordLocalFlagSetValueEffect : SpellEffect
{
	public int flagID;
	public int flagValue;
	public bool resetWhenEnds;

	public LordLocalFlagSetValueEffect()
	{
		this.resetWhenEnds = false;
	}
}
