/*
 * Relays this renderer's visibility to the CellLogic set by SetParent: hidden when off-screen,
 * manually updated on becoming visible once the world is initialized.
 */
using UnityEngine;
using Gamelogic.Grids;

public class CellController : MonoBehaviour
{

	CellLogic myCell;
	public void SetParent(CellLogic parent)
	{
		myCell = parent;
	}

	void OnBecameInvisible()
	{
		myCell._Hide();
	}

	void OnBecameVisible()
	{
		if (!WorldGlobal.isInitialized)
		{
			return;
		}

		myCell.ManualUpdate();
	}

}
