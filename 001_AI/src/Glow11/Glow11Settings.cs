using UnityEngine;

namespace Glow11
{
    /// <summary>
    /// Glow11: Blend mode. Please refer to the documentation for each setting.
    /// </summary>
    /// <namespace>Glow11</namespace>
    public enum BlendMode 
    {
        /// <summary>
        /// Adding w/ saturation.
        /// </summary>
        Additive = 0,

        /// <summary>
        /// Old Glow behaviour.
        /// </summary>
        Screen = 1,
    }
	
    /// <summary>
    /// Glow11: Resolution. Please refer to the documentation for each setting.
    /// </summary>
    /// <namespace>Glow11</namespace>
    public enum Resolution 
    {
        /// <summary>
        /// Resolution: Full.
        /// </summary>
        Full = 1,
		
        /// <summary>
        /// Resolution: Half.
        /// </summary>
        Half = 2,
		
        /// <summary>
        /// Resolution: Quarter.
        /// </summary>
        Quarter = 4,
    }

    /// <summary>
    /// Glow11: Blur mode. Please refer to the documentation for each setting.
    /// </summary>
    /// <namespace>Glow11</namespace>
    public enum BlurMode
    {
        /// <summary>
        /// Blur algorithm: Diagonal Downsample.
        /// </summary>
        Default = 0,
		
        /// <summary>
        /// Blur algorithm: Separable Gaussian Blur.
        /// </summary>
        Advanced = 5,
		
        /// <summary>
        /// Blur algorithm: Natural cubic spline. 
        /// </summary>
        HighQuality = 10,

        /// <summary>
        /// Blur algorithm: Unity's Blur.
        /// </summary>
        UnityBlur = 100,
    }

    /// <summary>
    /// Glow11: Downsample Texture Resolution. Please refer to the documentation for each setting.
    /// </summary>
    /// <namespace>Glow11</namespace>
    public enum DownsampleResolution
    {
        /// <summary>
        /// Downsample Resolution: Half.
        /// </summary>
        Half = 2,
		
        /// <summary>
        /// Downsample Resolution: Quarter.
        /// </summary>
        Quarter = 4,
    }

    /// <summary>
    /// Glow11 Downsample Blend mode. Please refer to the documentation for each setting.
    /// </summary>
    public enum DownsampleBlendMode {
        /// <summary>
        /// Adding w/ saturation.
        /// </summary>
        Additive = 0,

        /// <summary>
        /// Old Glow behaviour.
        /// </summary>
        Screen = 1,

        /// <summary>
        /// For Down Sample Only. 
        /// Setting this to this mode will use the maximum value of the RGB color channels for glowing.
        /// This is equivalent to Screen blend mode on the first pass.
        /// This mode can only be used when downsampling.
        /// </summary>
        Max = 100
    }
}
