/*
 * Grants research to the sorcerer lord whose army stands on the tower and keeps the tower in that
 * lord's ivoryTowers list. Research equals the army's unit count times researchPerUnit: for
 * example, 4 units at 5 each gives 20. Inform applies changes at once when state is true;
 * otherwise it defers to OnTurnEnd through markForCheck, or releases the tower when no army is
 * present.
 */
using System.Collections.Generic;
using UnityEngine;

public class WFIvoryTower : WorldFeature
{
	public override void OnTurnEnd()
	{
		base.OnTurnEnd();
		if (this.markForCheck)
		{
			if (this.tile.army != null && this.tile.army.faction.IsSorcerer)
			{
				if (this.receiver != null)
				{
					// The old lord's list loses the tower before the new lord's list gains it, so
					// the tower is registered with one receiver at a time.
					this.research = 0;
					this.receiver.ivoryTowers.Remove(this);
					this.receiver = (this.tile.army.faction as WorldSorcererLord);
					this.research = this.tile.army.units.Count * this.researchPerUnit;
					this.receiver.ivoryTowers.Add(this);
				}
				else
				{
					this.receiver = (this.tile.army.faction as WorldSorcererLord);
					this.research = this.tile.army.units.Count * this.researchPerUnit;
					this.receiver.ivoryTowers.Add(this);
				}
			}
			else if (this.receiver != null)
			{
				this.research = 0;
				this.receiver.ivoryTowers.Remove(this);
				this.receiver = null;
			}
		}
	}

	public override void Inform(bool state = false)
	{
		if (state)
		{
			if (this.tile.army != null && this.tile.army.faction.IsSorcerer)
			{
				if (this.receiver != null)
				{
					this.research = 0;
					this.receiver.ivoryTowers.Remove(this);
					this.receiver = (this.tile.army.faction as WorldSorcererLord);
					this.research = this.tile.army.units.Count * this.researchPerUnit;
					this.receiver.ivoryTowers.Add(this);
				}
				else
				{
					this.receiver = (this.tile.army.faction as WorldSorcererLord);
					this.research = this.tile.army.units.Count * this.researchPerUnit;
					this.receiver.ivoryTowers.Add(this);
				}
			}
			else if (this.receiver != null)
			{
				this.research = 0;
				this.receiver.ivoryTowers.Remove(this);
				this.receiver = null;
				this.markForCheck = true;
			}
		}
		else if (this.tile.army != null)
		{
			this.markForCheck = true;
		}
		else if (this.receiver != null)
		{
			this.research = 0;
			this.receiver.ivoryTowers.Remove(this);
			this.receiver = null;
		}
	}

	public override void SpawnCustomReward()
	{
		SpecialFeatureReward specialReward = WorldGUI.featureInfo.SpawnSpecialReward();
		specialReward.text = string.Format(Localization.Localize("fi_WFIvoryTowerReward"), this.researchPerUnit);
	}

	public int research;

	public int researchPerUnit;

	private bool markForCheck;

	private WorldSorcererLord receiver;
}
