using System;
using System.Xml.Serialization;

[Serializable]
[XmlIncludeAttribute(typeof(OverloadDurationBoost))]
[XmlIncludeAttribute(typeof(OverloadLevelBoost))]
[XmlIncludeAttribute(typeof(OverloadHarderToResistBoost))]
[XmlIncludeAttribute(typeof(OverloadDamageBoost))]
[XmlIncludeAttribute(typeof(OverloadAoEBoost))]
[XmlIncludeAttribute(typeof(DispelInfusion))]
[System.Diagnostics.DebuggerStepThroughAttribute]
[System.ComponentModel.DesignerCategoryAttribute("code")]
[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
public class spellOverload
{
    [System.Xml.Serialization.XmlAttributeAttribute()]
    [System.ComponentModel.DefaultValueAttribute("nope")]
    public string id;
    public spellOverload()
    {
        this.id = "nope";
    }
}
