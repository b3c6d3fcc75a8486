using UnityEngine;

namespace Gamelogic.Grids
{
	/// <summary>
	/// An <see cref="ICell"/> that has a color.
	/// </summary>
	public interface IColorableCell: ICell
	{
		/// <summary>
		/// The color can be set, so a cell can be recolored in place.
		/// </summary>
		Color Color {get; set;} 
	}
}
