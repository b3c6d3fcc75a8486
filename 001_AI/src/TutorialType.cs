/// <summary>
/// Tutorial hints. Each name is the PlayerPrefs key that says whether the hint is still to be
/// shown and the stem of its localization keys ("Tutorial_" + name).
/// </summary>
public enum TutorialType
{
	Start,
	Camera_Movement,
	Menus,
	Selecting,
	Unit_Selected,
	Splitting_Units,
	Feature_Interact,
	Combat_Mode_Choice,
	End_Turn,
	City_Screen,
	Magic_Panel,
	Wizardry_Tab,
	Enchantments_Tab,
	Alchemy_Tab,
	Research
}
