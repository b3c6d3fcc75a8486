/// <summary>
/// Holds the five labels that GenericReports fills for one faction's row.
/// </summary>
public class GenericReportItem : UnityEngine.MonoBehaviour
{
	public UILabel cities;
	public UILabel units;
	public UILabel player;
	public UILabel gold;
	public UILabel mana;
}
