/// <summary>
/// The input field of the city name on the city screen.
/// </summary>
public class CityUIInput : UIInput
{
}
