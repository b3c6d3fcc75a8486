public class AIDiplomacyUnitsManagementEntry : AIDiplomacyManagementEntry
{
	public WorldUnitData unitToDismiss;

	public AIDiplomacyUnitsManagementEntry(WorldUnitData unitToDismiss)
	{
		this.unitToDismiss = unitToDismiss;
	}

	/// <summary>
	/// A null unit is ignored; otherwise it is removed with the dismiss cause.
	/// </summary>
	public override void Execute()
	{
		base.Execute();
		if (unitToDismiss != null)
		{
			Singleton<WorldArmyManager>.Me.RemoveUnit(unitToDismiss, UnitRemoveCause.DISSMISS, true);
		}
	}
}
