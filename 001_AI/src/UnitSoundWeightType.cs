/// <summary>
/// How heavy a unit sounds; appended to the walk, hit and death sound names.
/// </summary>
public enum UnitSoundWeightType
{
}
