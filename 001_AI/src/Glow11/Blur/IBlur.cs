/*
 * Internal interface that blurs a render texture into a destination, given settings and a
 * precision flag.
 */
using UnityEngine;

namespace Glow11.Blur 	
{
	// @cond IMPLEMENTATION_DETAIL
	#pragma warning disable 1591

	interface IBlur 
	{
		void BlurAndBlitBuffer (RenderTexture rbuffer, RenderTexture destination, Settings settings, bool highPrecision);
	}

	#pragma warning restore 1591
	// @endcond

}
