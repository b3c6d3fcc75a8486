/// <summary>
/// One action of a random event. Action 0 carries the effects shown when the event opens; an event
/// with choices has one more action per choice. actionName is the localization key of its
/// button, and aiActionChance the chance in percent that an AI ruler takes it.
/// </summary>
[System.ComponentModel.DesignerCategoryAttribute("code")]
[System.SerializableAttribute()]
public partial class eventAction {
    
    private string actionNameField;
    
    private int aiActionChanceField;
    
    private eventActionActionEffects actionEffectsField;
    
    /// <remarks/>
    public string actionName {
        get {
            return this.actionNameField;
        }
        set {
            this.actionNameField = value;
        }
    }
    
    /// <remarks/>
    public int aiActionChance {
        get {
            return this.aiActionChanceField;
        }
        set {
            this.aiActionChanceField = value;
        }
    }
    
    /// <remarks/>
    public eventActionActionEffects actionEffects {
        get {
            return this.actionEffectsField;
        }
        set {
            this.actionEffectsField = value;
        }
    }
}
