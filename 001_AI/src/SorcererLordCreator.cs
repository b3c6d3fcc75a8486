/*
 * Holds a shared static table of costs for each discipline.
 */
using System.Collections.Generic;

public class SorcererLordCreator
{
	public static Dictionary<DisciplineEnum, int> disciplinesWithCosts;
    
    private void Awake()
    {
    }
}
