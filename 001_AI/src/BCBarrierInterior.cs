/*
 * Interior of a barrier. While enabled it holds any unit off its tile and raises that unit's
 * HasSpecialMove counter, and it marks the path node unwalkable whenever a unit is selected.
 */
using System;

public class BCBarrierInterior : GenericBattleFeature {
  private BattleUnit disabledUnit;
  private bool originalWalkable;
  private bool enabled;

  public BCBarrierInterior() {
  }

  public override void Init() {
    if (tile.unit != null) {
      this.disabledUnit = tile.unit;
      disabledUnit.Stats.localFlags[(int)Flags.HasSpecialMove]++;
      tile.unit = null;
    }
    this.enabled = true;
    base.Init();
  }

  public override void Disable() {
    // A repeat call finds disabledUnit already cleared and leaves the counter alone.
    if (disabledUnit != null) {
      tile.unit = disabledUnit;
      disabledUnit.Stats.localFlags[(int)Flags.HasSpecialMove]--;
      disabledUnit = null;
    }
    enabled = false;
  }

  public override void Enable() {
    // Skipped when already enabled, so one unit is never counted twice.
    if (!enabled) {
      if (tile.unit != null) {
        this.disabledUnit = tile.unit;
        disabledUnit.Stats.localFlags[(int)Flags.HasSpecialMove]++;
        tile.unit = null;
      }
      enabled = true;
    }
  }

  public override void OnUnitSelect() {
    if (enabled) {
      tile.graphNode.walkable = false;
    }
  }
}
