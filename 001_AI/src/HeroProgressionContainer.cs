/*
 * Plain data holder for a level number and two integer lists tied to level-ups.
 */
using System.Collections.Generic;

public class HeroProgressionContainer
{
	public int level = 0;
	public List<int> levelUpSpells = new List<int>();
	public List<int> levelUpAbilities = new List<int>();

	public HeroProgressionContainer()
	{
	}
}
