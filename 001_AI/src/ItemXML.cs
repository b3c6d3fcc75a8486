using UnityEngine;

[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
[System.SerializableAttribute()]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
[System.Xml.Serialization.XmlRootAttribute(Namespace = "", IsNullable = false)]
public partial class Items
{

    private ItemTemplate[] itemTemplatesField;

    [System.Xml.Serialization.XmlArrayItemAttribute("Item", IsNullable = false)]
    public ItemTemplate[] itemTemplates
    {
        get
        {
            return this.itemTemplatesField;
        }
        set
        {
            this.itemTemplatesField = value;
        }
    }
}

[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
[System.SerializableAttribute()]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
public partial class ItemTemplate
{

    private int itemIDField;

    private int spawnIDField;

    private ItemType typeField;

    private ItemSubType subtypeField;

    private WorldTileResources materialField;

    private string nameField;

    private int enchancementField;

    private ItemSpecialAbility[] specialAbilityField;

    private DLCType dlcField;

    public int itemID
    {
        get
        {
            return this.itemIDField;
        }
        set
        {
            this.itemIDField = value;
        }
    }

    public int spawnID
    {
        get
        {
            return this.spawnIDField;
        }
        set
        {
            this.spawnIDField = value;
        }
    }

    public ItemType type
    {
        get
        {
            return this.typeField;
        }
        set
        {
            this.typeField = value;
        }
    }

    public ItemSubType subtype
    {
        get
        {
            return this.subtypeField;
        }
        set
        {
            this.subtypeField = value;
        }
    }

    public WorldTileResources material
    {
        get
        {
            return this.materialField;
        }
        set
        {
            this.materialField = value;
        }
    }

    public string name
    {
        get
        {
            return this.nameField;
        }
        set
        {
            this.nameField = value;
        }
    }

    public int enchancement
    {
        get
        {
            return this.enchancementField;
        }
        set
        {
            this.enchancementField = value;
        }
    }

    [System.Xml.Serialization.XmlArrayItemAttribute("specialAbilities", IsNullable = false)]
    public ItemSpecialAbility[] specialAbility
    {
        get
        {
            return this.specialAbilityField;
        }
        set
        {
            this.specialAbilityField = value;
        }
    }

    public DLCType dlc
    {
        get
        {
            return this.dlcField;
        }
        set
        {
            this.dlcField = value;
        }
    }
}
