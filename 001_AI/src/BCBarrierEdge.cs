/*
 * Edge of a barrier that blocks its tile. While enabled, it shows a wall and particle emission and
 * makes the tile's path node unwalkable. It also takes any unit off the tile and raises that
 * unit's HasSpecialMove counter. Disable puts the unit back and lowers the counter again.
 */
using System;
using UnityEngine;

public class BCBarrierEdge : GenericBattleFeature {
  public GameObject wall;
  public ParticleSystem[] particles;

  private BattleUnit disabledUnit;
	/// <summary>
	/// Walkability from before Init, restored by Disable.
	/// </summary>
	private bool originalWalkable;
  private bool enabled;

  public BCBarrierEdge() {
	}

  public override void Init() {
    if (tile.unit != null) {
      this.disabledUnit = tile.unit;
      // The counter is incremented rather than set, so each increment needs exactly one matching
      // decrement in Disable.
      disabledUnit.Stats.localFlags[(int)Flags.HasSpecialMove]++;
      tile.unit = null;
    }
    originalWalkable = tile.graphNode.walkable;
    tile.graphNode.walkable = false;
    this.enabled = true;
    base.Init();
	}

	public override void Disable() {
    // Gated on enabled, so a repeated Disable can't lower the counter twice or overwrite
    // walkability.
    if (disabledUnit != null && enabled) {
      tile.unit = disabledUnit;
      disabledUnit.Stats.localFlags[(int)Flags.HasSpecialMove]--;
      disabledUnit = null;
    }
		if (enabled) {
			enabled = false;
			tile.graphNode.walkable = originalWalkable;
		}
    foreach (var particle in particles) {
      particle.enableEmission = false;
    }
    wall.SetActive(false);
	}

	public override void Enable() {
    if (!enabled) {
      foreach (var particle in particles) {
        particle.enableEmission = true;
      }
      wall.SetActive(true);
      enabled = true;
      // Re-enabling captures whatever unit stands on the tile now.
      if (tile.unit != null) {
        this.disabledUnit = tile.unit;
        disabledUnit.Stats.localFlags[(int)Flags.HasSpecialMove]++;
        tile.unit = null;
      }
		}
	}

	public override void OnUnitSelect() {
    if (enabled) {
      tile.graphNode.walkable = false;
		}
	}
}
