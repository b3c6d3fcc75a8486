/*
 * A diplomacy slider belonging to an AIDiplomacyStats, which links it back through SetParent.
 * Writing Value on a HATE_LIKE or AFRAID_NOT slider also moves the parent's WAR_ALLIANCE slider.
 * The normalized properties clamp the raw value to the base slider range and rescale it.
 */
using System;
using UnityEngine;

public class AIDiplomacySlider : ICloneable {

	public AIDiplomacySliderType type;
	public float value = 0;
	public float progression = 0;
	public float progressionBonus = 0;

	private AIDiplomacyStats parent = null;

	public AIDiplomacySlider() {}

	public AIDiplomacySlider(AIDiplomacySliderType type, float startValue = 0, float progression = 10, float progressionBonus = 0.1f) {
		this.type = type;
		this.value = startValue;
		this.progression = progression;
		this.progressionBonus = progressionBonus;
	}

	public float Value {
		get {
			return this.value;
		}
		set {
			// valueDelta is old minus new, so raising HATE_LIKE from 0 to 10 gives -10 and adds 10
			// times the influence to WAR_ALLIANCE, while raising AFRAID_NOT lowers it. That write
			// uses WAR_ALLIANCE's own setter, which stops there, and parent must already be set.
			float valueDelta = this.value - value;
			if (this.type == AIDiplomacySliderType.HATE_LIKE) {
				this.parent.DiplomacySliders[AIDiplomacySliderType.WAR_ALLIANCE].Value -= valueDelta * AIConstants.Diplomacy.hLWarAllianceInfluence;
			} else if (this.type == AIDiplomacySliderType.AFRAID_NOT) {
				this.parent.DiplomacySliders[AIDiplomacySliderType.WAR_ALLIANCE].Value += valueDelta * AIConstants.Diplomacy.aNWarAllianceInfluence;
			}
			this.value = value;
		}
	}

	public float ClampedValue {
		get {
            return Mathf.Clamp(Value, AIConstants.Other.baseSliderMin, AIConstants.Other.baseSliderMax);
		}
	}

	public float NormalizedValue {
		get {
			return (this.ClampedValue - AIConstants.Other.baseSliderMin) / (AIConstants.Other.baseSliderMax - AIConstants.Other.baseSliderMin);
		}
	}

	public float NormalizedRevertValue {
		get {
			return 1 - ((this.ClampedValue - AIConstants.Other.baseSliderMin) / (AIConstants.Other.baseSliderMax - AIConstants.Other.baseSliderMin));
		}
	}

	public object Clone() {
		return this.MemberwiseClone();
	}

	public void SetParent(AIDiplomacyStats stats) {
		this.parent = stats;
	}

	/// <summary>
	/// With min -1, max 1 and NormalizedValue 0.75, this returns 0.5.
	/// </summary>
	public float GetCustomNormalizationValue(float min, float max, bool reverted) {
		return (reverted ? this.NormalizedRevertValue : this.NormalizedValue) * (max - min) + min;
	}
}
