/// <summary>
/// Ids of the spells that the AI's decision graph looks for among its enemies' enchantments,
/// compared as (int) with spell.id; the values must match the ids of the spell data.
/// </summary>
public enum SpellEnumerator
{
	BlackMurdoch,
	BlackWind,
	CloakOfFear,
	DestructionAegis,
	DivineConduit,
	EarthLore,
	Gravity,
	InfuseSun,
	ManaShield,
	NaturesCurse,
	NormalMagic,
	TimeStop,
	Upheaval,
	Vortex,
	WarpCreature,
	WarpItem,
	WarpNode
}
