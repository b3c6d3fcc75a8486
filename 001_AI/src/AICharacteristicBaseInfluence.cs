/// <summary>
/// How much a character trait moves one personality slider.
/// </summary>
public class AICharacteristicBaseInfluence
{
	public AIBaseSliderType baseSlider;
	public float value;
}
