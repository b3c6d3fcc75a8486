/*
 * Converts gold into mana crystals, or mana into gold, for the player faction using a slider.
 * OnEnable binds the player faction and starts in the mana-to-gold direction. It calls Refresh to
 * choose the conversion rate before PrepareAlchemy sets the frames, icons and labels. AlchemyBar
 * turns a slider fraction into the amount paid and the amount received, and AlchemySwitch flips
 * the direction and zeroes the bar. AlchemyTransmutation applies the pending amounts to the
 * faction and resets the panel.
 */
using System;
using System.Linq;
using UnityEngine;

public class AlchemyPanel : GenericGUIWindow {
	public WorldSorcererLord lord;

	public int alchemyLeftAmount = 0;
	public int alchemyRightAmount = 0;

	public UILabel alchemyLeftLabel;
	public UILabel alchemyLeftAmountLabel;

	public UILabel alchemyRightLabel;
	public UILabel alchemyRightAmountLabel;

	public UISprite alchemyGoldIcon;
	public UISprite alchemyManaIcon;

	public UISprite alchemyLeftFrame;
	public UISprite alchemyRightFrame;

	public UISprite smallAlchemyLeftIcon;
	public UISprite smallAlchemyRightIcon;

	private Vector3 alchemGoldPos;
	private Vector3 alchemyManaPos;

	private Vector3 smallAlchemyGoldPos;
	private Vector3 smallAlchemyManaPos;

	public UISlider alchemySlider;

	/// <summary>
	/// True means gold is spent for mana; OnEnable sets it to false each time the panel is enabled,
	/// so the serialized default is replaced.
	/// </summary>
	public Boolean goldToMana=true;
	/// <summary>
	/// Divisor from the amount paid to the amount received; Refresh sets it to 1 for Alchemist
	/// lords and to 2 otherwise.
	/// </summary>
	private float alchemyMultiplier=0.5f;

	private void OnEnable() {
		this.lord=WorldGlobal.currentPlayerFaction;
		goldToMana=false;
		Refresh();
		PrepareAlchemy();
	}

	/// <summary>
	/// Moves the amounts last computed by AlchemyBar between the two stocks, then zeroes them and
	/// the slider, so a second call moves nothing.
	/// </summary>
	public void AlchemyTransmutation() {
		if (goldToMana) {
			lord.Gold-=alchemyLeftAmount;
			lord.manaCrystals+=alchemyRightAmount;
		} else {
			lord.manaCrystals-=alchemyLeftAmount;
			lord.Gold+=alchemyRightAmount;
		}
		alchemyLeftAmount=0;
		alchemyRightAmount=0;
		alchemySlider.sliderValue=0;

		// The Ascetic cap is applied after the transfer, so any gold from mana that goes above
		// disciplineAsceticLimit is cut off.
		if (lord.disciplines.Contains(DisciplineEnum.Ascetic) && lord.Gold>Constants.DisciplineConsts.disciplineAsceticLimit) {
			lord.Gold=Constants.DisciplineConsts.disciplineAsceticLimit;
		}

		WorldGlobal.gui.Refresh();
	}

	private void AlchemyBar(float val) {
		if (goldToMana) {
			alchemyLeftAmount=Mathf.RoundToInt(lord.Gold*val);

			// Lowers the paid amount until it divides evenly by the multiplier. At rate 2, 27 gold
			// at 0.4 rounds to 11, drops to 10 and yields 5 mana. At rate 1 the loop never runs.
			while (alchemyLeftAmount/alchemyMultiplier % 1 != 0) { //Thats quite a cudruk
				alchemyLeftAmount--;
			}

			if (alchemyLeftAmount<=0) {
				alchemyLeftAmount=0;
				alchemySlider.sliderValue=0;
			}

			alchemyLeftAmountLabel.text=alchemyLeftAmount.ToString();
			alchemyRightAmount=(int)(alchemyLeftAmount/alchemyMultiplier);
			alchemyRightAmountLabel.text=alchemyRightAmount.ToString();
		} else {
			alchemyLeftAmount=Mathf.RoundToInt(lord.manaCrystals*val);

			while (alchemyLeftAmount/alchemyMultiplier % 1 != 0) { //Thats quite a cudruk
				alchemyLeftAmount--;
			}

			if (alchemyLeftAmount<=0) {
				alchemyLeftAmount=0;
				alchemySlider.sliderValue=0;
			}

			alchemyLeftAmountLabel.text=alchemyLeftAmount.ToString();
			alchemyRightAmount=(int)(alchemyLeftAmount/alchemyMultiplier);
			alchemyRightAmountLabel.text=alchemyRightAmount.ToString();
		}
	}

	public void AlchemySwitch() {
		goldToMana=!goldToMana;
		// Both calls pass 0, so the pending amounts and their labels are cleared for the new
		// direction.
		AlchemyBar(0f);
		if (goldToMana) {
			alchemyLeftFrame.spriteName="ramka_gold";
			alchemyRightFrame.spriteName="ramka_power";

			smallAlchemyLeftIcon.spriteName="gold";
			smallAlchemyRightIcon.spriteName="mana";

			alchemyLeftLabel.key="fi_GoldReward";
			alchemyRightLabel.key="fi_ManaReward";
			alchemyLeftLabel.Localize();
			alchemyRightLabel.Localize();
		} else {
			alchemyLeftFrame.spriteName="ramka_power";
			alchemyRightFrame.spriteName="ramka_gold";

			smallAlchemyLeftIcon.spriteName="mana";
			smallAlchemyRightIcon.spriteName="gold";

			alchemyLeftLabel.key="fi_ManaReward";
			alchemyRightLabel.key="fi_GoldReward";
			alchemyLeftLabel.Localize();
			alchemyRightLabel.Localize();
		}

		AlchemyBar(0f);
		alchemySlider.sliderValue=0;
	}

	/// <summary>
	/// Sets the frames, icons and localized labels to match goldToMana without touching the
	/// amounts; AlchemySwitch makes the same assignments.
	/// </summary>
	public void PrepareAlchemy() {
		alchemySlider.sliderValue=0;
		if (goldToMana) {
			alchemyLeftFrame.spriteName="ramka_gold";
			alchemyRightFrame.spriteName="ramka_power";

			smallAlchemyLeftIcon.spriteName="gold";
			smallAlchemyRightIcon.spriteName="mana";

			alchemyLeftLabel.key="fi_GoldReward";
			alchemyRightLabel.key="fi_ManaReward";
			alchemyLeftLabel.Localize();
			alchemyRightLabel.Localize();
		} else {
			alchemyLeftFrame.spriteName="ramka_power";
			alchemyRightFrame.spriteName="ramka_gold";

			smallAlchemyLeftIcon.spriteName="mana";
			smallAlchemyRightIcon.spriteName="gold";

			alchemyLeftLabel.key="fi_ManaReward";
			alchemyRightLabel.key="fi_GoldReward";

			alchemyLeftLabel.Localize();
			alchemyRightLabel.Localize();
		}
	}

	public void Refresh() {
		alchemyGoldIcon.spriteName="gold";

		if (goldToMana) {
			alchemyLeftLabel.key="fi_GoldReward";
			alchemyLeftLabel.Localize();
		} else {
			alchemyRightLabel.key="fi_GoldReward";
			alchemyRightLabel.Localize();
		}

		smallAlchemyGoldPos=smallAlchemyLeftIcon.transform.position;
		smallAlchemyManaPos=smallAlchemyRightIcon.transform.position;

		// Alchemist halves the price: 10 gold gives 10 mana instead of 5.
		if (lord.disciplines.Contains(DisciplineEnum.Alchemist)) {
			this.alchemyMultiplier=1.0f;
		} else {
			this.alchemyMultiplier=2.0f;
		}
	}
}
