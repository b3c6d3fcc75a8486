using UnityEngine;

// Token: 0x02000528 RID: 1320
public class MagicPanelGemGlow : MonoBehaviour
{
	// Token: 0x06002F6A RID: 12138 RVA: 0x0014AC80 File Offset: 0x00149080
	private void OnEnable()
	{
		// Starts from the material's current glow, so re-enabling keeps going from where the
		// shader value is.
		this.glowStrength = this.tex.material.GetFloat("_GlowStrength");
	}

	// Token: 0x06002F6B RID: 12139 RVA: 0x0014ACA4 File Offset: 0x001490A4
	private void Update()
	{
		if (this.rising)
		{
			// Glow changes by step each frame, so its speed depends on frame rate. For example,
			// with step 0.01 at 60 fps it changes by 0.6 per second.
			this.glowStrength += this.step;
			// Direction flips once the value reaches a limit, so it can go past maxGlow or minGlow
			// by up to one step.
			if (this.glowStrength >= this.maxGlow)
			{
				this.rising = false;
			}
		}
		else
		{
			this.glowStrength -= this.step;
			if (this.glowStrength <= this.minGlow)
			{
				this.rising = true;
			}
		}
		this.tex.material.SetFloat("_GlowStrength", this.glowStrength);
	}

	// Token: 0x04002446 RID: 9286
	public UITexture tex;

	// Token: 0x04002447 RID: 9287
	public float glowStrength;

	// Token: 0x04002448 RID: 9288
	public bool rising;

	// Token: 0x04002449 RID: 9289
	public float maxGlow;

	// Token: 0x0400244A RID: 9290
	public float minGlow;

	// Token: 0x0400244B RID: 9291
	public float step;
}
