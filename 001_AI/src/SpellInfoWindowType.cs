/// <summary>
/// Window kinds of the spell info panel, passed to SimpleWindowsSpawner.SpawnSimpleWindow as its
/// gui index: the spell info panel lives on the world map, so its windows open in the world GUI
/// (index 0), and the yes/no buttons follow from the keys passed with it.
/// </summary>
public static class SpellInfoWindowType
{
	public const int WT_OKCANCEL = 0;
}
