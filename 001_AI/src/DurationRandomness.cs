/// <summary>
/// An event's duration as read from the events file: one of the elements chanceToEnd (an int, the
/// chance in percent that the event ends each turn), randomNumberOfTurns (an eventRandomValue) or
/// xTurns (an int). Item holds the value and ItemElementName tells which element it came from.
/// </summary>
[System.ComponentModel.DesignerCategoryAttribute("code")]
[System.SerializableAttribute()]
public partial class DurationRandomness {
    
    private object itemField;
    
    private ItemChoiceType itemElementNameField;
    
    /// <remarks/>
    [System.Xml.Serialization.XmlElementAttribute("chanceToEnd", typeof(int))]
    [System.Xml.Serialization.XmlElementAttribute("randomNumberOfTurns", typeof(eventRandomValue))]
    [System.Xml.Serialization.XmlElementAttribute("xTurns", typeof(int))]
    [System.Xml.Serialization.XmlChoiceIdentifierAttribute("ItemElementName")]
    public object Item {
        get {
            return this.itemField;
        }
        set {
            this.itemField = value;
        }
    }
    
    /// <remarks/>
    [System.Xml.Serialization.XmlIgnoreAttribute()]
    public ItemChoiceType ItemElementName {
        get {
            return this.itemElementNameField;
        }
        set {
            this.itemElementNameField = value;
        }
    }
}
