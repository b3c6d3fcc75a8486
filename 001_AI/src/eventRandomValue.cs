/// <summary>
/// A value rolled from min to max (max left out, as UnityEngine.Random.Range does for ints).
/// </summary>
[System.ComponentModel.DesignerCategoryAttribute("code")]
[System.SerializableAttribute()]
public partial class eventRandomValue {
    
    private int minField;
    
    private int maxField;
    
    /// <remarks/>
    public int min {
        get {
            return this.minField;
        }
        set {
            this.minField = value;
        }
    }
    
    /// <remarks/>
    public int max {
        get {
            return this.maxField;
        }
        set {
            this.maxField = value;
        }
    }
}
