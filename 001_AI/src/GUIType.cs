/// <summary>
/// The three in-game GUI roots; the values match the gui indexes of SimpleWindowsSpawner (0 world,
/// 1 battle, 2 city).
/// </summary>
public enum GUIType
{
	WorldGUI,
	BattleGUI,
	CityGUI
}
