/// <summary>
/// Fills up to ten grid rows, one per active faction, with cities, summed army units, mana, gold
/// and name, hiding rows left over.
/// </summary>
public class GenericReports : UnityEngine.MonoBehaviour
{
	public UIGrid genericGrid;

	private void Awake()
	{
		this.Refresh();
	}

	public void Refresh()
	{
		int num = 0;
		int num2 = 0;
		while (num2 < 10 && num2 < WorldTurnManager.ActiveFactions.Count)
		{
			// Rows are found by child name "0" plus index, so children must be named 00 through
			// 09.
			GenericReportItem component = genericGrid.transform.FindChild("0" + num2).GetComponent<GenericReportItem>();
			component.gameObject.SetActive(true);
			WorldSorcererLord worldSorcererLord = WorldTurnManager.ActiveFactions[num2] as WorldSorcererLord;
			component.cities.text = worldSorcererLord.cities.Count.ToString();
			int num3 = 0;
			foreach (WorldArmyData worldArmyData in worldSorcererLord.armies)
			{
				num3 += worldArmyData.units.Count;
			}
			component.units.text = num3.ToString();
			component.mana.text = worldSorcererLord.manaCrystals.ToString();
			component.gold.text = worldSorcererLord.Gold.ToString();
			component.player.text = worldSorcererLord.ToString();
			num++;
			num2++;
		}
		// Rows from the filled count to nine are hidden; with no factions all ten are.
		for (int i = num; i < 10; i++)
		{
			GenericReportItem component2 = genericGrid.transform.FindChild("0" + i).GetComponent<GenericReportItem>();
			component2.gameObject.SetActive(false);
		}
	}
}
