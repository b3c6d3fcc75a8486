/// <summary>
/// Holds before and after stats for a level-up. The passed old stats are set to oldI in place,
/// while newLevel is a clone of n set to newI. Each gets its special and level-up abilities
/// re-added, and owner keeps n itself.
/// </summary>
public class LvlUpContainer
{
	public D20Stats oldLevel;
	public int oL;
	public D20Stats newLevel;
	public int nL;
	public D20Stats owner;
	public LvlUpContainer(D20Stats old, int oldI, D20Stats n, int newI)
	{
		oldLevel = old;
		oL = oldI;
		oldLevel.SetLevel(oldI, true);
		
		for(int i = 0; i < oldLevel.specialAbilites.Count; i++)
		{
			oldLevel.AddAbility(oldLevel.specialAbilites[i]);
		}
		
		for(int i = 0; i < oldLevel.lvlUpAbilities.Count; i++)
		{
			oldLevel.AddAbility((SpecialAbility)oldLevel.lvlUpAbilities[i]);
		}
		
		newLevel = n.Clone() as D20Stats;
		newLevel.SetLevel(newI, true);
		
		for(int i = 0; i < newLevel.specialAbilites.Count; i++)
		{
			newLevel.AddAbility(newLevel.specialAbilites[i]);
		}
		
		for(int i = 0; i < newLevel.lvlUpAbilities.Count; i++)
		{
			newLevel.AddAbility((SpecialAbility)newLevel.lvlUpAbilities[i]);
		}
		
		nL = newI;
		
		owner = n;
	}
}
