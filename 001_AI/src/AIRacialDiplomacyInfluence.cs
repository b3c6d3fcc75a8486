/// <summary>
/// How much a pair of races moves one diplomacy slider of the first race's lord.
/// </summary>
public class AIRacialDiplomacyInfluence
{
	public AIDiplomacySliderType diplomacySlider;
	public float value;
}
