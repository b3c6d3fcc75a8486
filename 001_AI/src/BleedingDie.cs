/*
 * Pairs a damage die with a bleeding duration, zero by default.
 */
using System;

[Serializable]
public class BleedingDie
{
	public DamageDie damageDie;

	public int duration;

	public BleedingDie()
	{
		duration = 0;
	}
}
