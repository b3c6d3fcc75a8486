/// <summary>
/// Which share of the lord's power a magic slider sets.
/// </summary>
public enum GUIMagicSliderTypesEnum
{
}
