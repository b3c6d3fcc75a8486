/*
 * Defines the data an AI lord is configured from. It covers personality sliders with clamping and
 * normalization, starting diplomacy parameters toward specific other lords, and the template that
 * bundles them under an id.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;

[Serializable]
public class AIBaseSlider : ICloneable
{
	public AIBaseSliderType type;
	public float value;
	public float wAMod = 0.0f;

	public AIBaseSlider()
	{

	}

	/// <summary>
	/// A shallow copy is enough because every field is a value type.
	/// </summary>
	public object Clone()
	{
		return this.MemberwiseClone();
	}

	public float ClampedValue
	{
		get
		{
			return Mathf.Clamp(this.value, AIConstants.Other.baseSliderMin, AIConstants.Other.baseSliderMax);
		}
	}

	public float NormalizedValue
	{
		get
		{
			// Maps the clamped value linearly onto 0..1, and NormalizedRevertValue is 1 minus
			// this.
			return (ClampedValue - AIConstants.Other.baseSliderMin) / (AIConstants.Other.baseSliderMax - AIConstants.Other.baseSliderMin);
		}
	}

	public float NormalizedRevertValue
	{
		get
		{
			return 1.0f - (ClampedValue - AIConstants.Other.baseSliderMin) / (AIConstants.Other.baseSliderMax - AIConstants.Other.baseSliderMin);
		}
	}

	/// <summary>
	/// Rescales the normalized value linearly to [min, max]. A normalized 0.25 with 0.7 and 1.3
	/// gives 0.25 × 0.6 + 0.7 = 0.85, while reverted uses 0.75 and gives 1.15.
	/// </summary>
	public float GetCustomNormalizationValue(float min, float max, bool reverted = false)
	{
		return ((reverted ? NormalizedRevertValue : NormalizedValue) * (max - min)) + min;
	}
}

public class AISorcererStatsStartParams
{
	/// <summary>
	/// Matched against the other lord's template id when diplomacy stats are built.
	/// </summary>
	public int otherLord;
	public AIDiplomacySlider hateLike;
	public AIDiplomacySlider warAlliance;
	public float hLWarDefenderMod;
	public float hLWarAttackerMod;
	public float hLWarAllianceAttackerMod;
	public float hLLostBattleMod;
	public float hLBreakeMod;
	public float hLFailureMod;
	public float hLSetTruceMod;
	public float hLSetPeaceMod;
	public float hLSetNonAggresionMod;
	public float hLSetDefAllianceMod;
	public float hLSetAllianceMod;
	public float hLExtortionMod;
	public float hLDiplomacyFailureMod;
	public float tacticalSummonThreshold;
}

[Serializable]
public class AISorcererStatsTemplate
{
	/// <summary>
	/// Start parameters of other lords refer to this id through otherLord.
	/// </summary>
	public int id;
	public List<AIBaseSlider> baseSlidersList;
	public List<AICharacteristic> characteristics;
	public List<AISorcererStatsStartParams> startParams;
	public float hLWarDefenderMod;
	public float hLWarAttackerMod;
	public float hLWarAllianceAttackerMod;
	public float hLLostBattleMod;
	public float hLBreakeMod;
	public float hLFailureMod;
	public float hLSetTruceMod;
	public float hLSetPeaceMod;
	public float hLSetNonAggresionMod;
	public float hLSetDefAllianceMod;
	public float hLSetAllianceMod;
	public float hLExtortionMod;
	public float hLDiplomacyFailureMod;
}
