// Stands in for Gamelogic Grids' SpriteCell: a grid cell shown by a SpriteRenderer, with a colour, a frame and a highlight.
using UnityEngine;

namespace Gamelogic.Grids
{
	public class SpriteCell : GLMonoBehaviour, IColorableCell, IGLScriptableObject
	{
		[SerializeField]
		protected Color color;
		[SerializeField]
		protected int frameIndex;
		[SerializeField]
		protected string spriteName;
		[SerializeField]
		protected bool highlightOn;

		public virtual Color Color
		{
			get { return color; }
			set
			{
				color = value;
				__UpdatePresentation(true);
			}
		}

		/// <summary>The size of the cell's sprite.</summary>
		public virtual Vector2 Dimensions
		{
			get { return GetComponent<SpriteRenderer>().sprite.bounds.size; }
		}

		/// <summary>A plain cell does nothing when clicked; cells that react override this.</summary>
		public virtual void OnClick()
		{
		}

		/// <summary>Shows the cell's colour on its SpriteRenderer.</summary>
		public virtual void __UpdatePresentation(bool forceUpdate)
		{
			SpriteRenderer spriteRenderer = GetComponent<SpriteRenderer>();
			if (spriteRenderer != null)
			{
				spriteRenderer.color = color;
			}
		}
	}
}
