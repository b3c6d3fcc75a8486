/// <summary>
/// Clears the mouse input's tile path when hover begins, if set.
/// </summary>
public class PathClearer : UnityEngine.MonoBehaviour
{
	private void OnHover(bool isOver)
	{
		if (isOver && WorldGlobal.mouseInput.lastTilePathWithCosts != null)
		{
			WorldGlobal.mouseInput.ClearAllTilePath();
		}
	}
}
