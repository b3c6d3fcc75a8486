/*
 * Plain class in namespace AssemblyCSharp with only an empty constructor.
 */
using UnityEngine;

namespace AssemblyCSharp
{
	public class AbilityTooltip
	{
		public AbilityTooltip ()
		{
		}
	}
}
