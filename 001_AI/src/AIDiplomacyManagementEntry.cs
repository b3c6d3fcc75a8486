/// <summary>
/// Base step whose empty Execute both shown subclasses override and call first.
/// </summary>
public class AIDiplomacyManagementEntry
{
	public virtual void Execute()
	{
	}
}
