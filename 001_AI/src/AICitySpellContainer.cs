/*
 * Pairs a city with a strategic spell and a score, adding bonusPoints only when the spell's
 * character sign and the bonus sign agree with whether the current faction captured the city.
 */
using UnityEngine;

public class AICitySpellContainer
{
	public AICitySpellContainer(WFCity target, StrategicSpell targetSpell, float targetPoints, float bonusPoints = 0f)
	{
		this.city = target;
		this.spell = targetSpell;
		this.points = targetPoints;
		// For example, points 10, character 1 and bonus 5 on a city the current faction captured
		// gives 15; the same on another faction's city stays 10.
		if (this.spell.character > 0f && bonusPoints > 0f)
		{
			if (target.CapturedBy == (WorldTurnManager.currentFaction as WorldSorcererLord))
			{
				this.points += bonusPoints;
			}
		}
		else if (this.spell.character < 0f && bonusPoints < 0f && target.CapturedBy != (WorldTurnManager.currentFaction as WorldSorcererLord))
		{
			this.points += bonusPoints;
		}
	}

	public WFCity city;

	public StrategicSpell spell;

	public float points;
}
