/// <summary>
/// Serves two roles. With fromPicker set, it is a picker entry: clicking it passes its colour to
/// the picker's choose swatch and hides the picker. Without it, it is the slot's swatch: clicking
/// it opens the picker, and on enable it takes the slot's colour. SetColor updates the sprite and,
/// when a slot is set, also writes lordParams.color.
/// </summary>
public class LordsChooserColorChoose : UnityEngine.MonoBehaviour
{
    public UISprite color;
    public UISprite frame;
    public UnityEngine.Color32 colorValue;
    public bool selected;
    public bool fromPicker;
    public LordsChooserColorPicker picker;
    public LordsChooserSlot slot;
    private void Awake()
    {
        if (this.fromPicker)
        {
            this.SetColor(this.colorValue);
        }
    }
    private void OnEnable()
    {
        if (this.slot != null)
        {
            this.SetColor(this.slot.lordParams.color);
        }
    }
    private void SetColor(UnityEngine.Color32 colorValue)
    {
        this.colorValue = colorValue;
        this.color.color = colorValue;
        if (this.slot != null)
        {
            this.slot.lordParams.color = colorValue;
        }
    }

    private void OnClick()
    {
        if (fromPicker)
        {
            this.picker.choose.SetColor(this.colorValue);
            this.picker.Hide();
        } else
        {
            this.picker.Show();
        }
    }
}
