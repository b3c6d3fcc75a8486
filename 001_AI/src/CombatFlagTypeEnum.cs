/// <summary>
/// Battle flags (BattleGlobal.combatFlags) that the spells test by name; the same slots as
/// CombatFlagEnum.
/// </summary>
public enum CombatFlagTypeEnum
{
    AntiMagic = (int)CombatFlagEnum.AntiMagic
}
