using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// The planes tab of the new game menus: one PlanesChooserChooseButton per plane (ticked planes are
/// generated, each with its map type and land coverage), the size and wrapping of the planes, and
/// the number of opponents that the chosen planes leave room for.
/// </summary>
public class PlanesChooserPanel : MainGUIGenericPanel
{
	public List<PlanesChooserChooseButton> planeButtons = new List<PlanesChooserChooseButton>();

	public int planeWidth = 64;
	public int planeHeight = 64;
	public PlaneWrapMode wrapMode = PlaneWrapMode.LEFT_RIGHT;

	/// <summary>
	/// Lords (the player included) that one plane has room for.
	/// </summary>
	public int lordsPerPlane = 4;

	/// <summary>
	/// Shows the opponents limit; may be left empty.
	/// </summary>
	public UILabel maxOppsLabel;

	/// <summary>
	/// Opponents that the chosen planes leave room for (set by RefreshMaxOpps).
	/// </summary>
	public int maxOpponents;

	/// <summary>
	/// The ticked plane buttons, in the panel's order.
	/// </summary>
	public List<PlanesChooserChooseButton> SelectedPlanes
	{
		get
		{
			return planeButtons.Where(b => b != null && b.selected).ToList();
		}
	}

	/// <summary>
	/// Generation parameters of the ticked planes: type, map type and land coverage from each
	/// button, the panel's size and wrapping, and a fresh seed each.
	/// </summary>
	public List<NewPlaneParams> GetPlanesParams()
	{
		List<NewPlaneParams> result = new List<NewPlaneParams>();
		foreach (PlanesChooserChooseButton button in SelectedPlanes)
		{
			NewPlaneParams p = new NewPlaneParams();
			p.type = button.planeType;
			p.width = planeWidth;
			p.height = planeHeight;
			p.landC = button.GetLandCoverage();
			p.genType = button.GetMapGenerationType();
			p.wrapMode = wrapMode;
			p.seed = Random.Range(0, int.MaxValue);
			result.Add(p);
		}
		return result;
	}

	/// <summary>
	/// Recounts the opponents the ticked planes leave room for, shows the number, and closes the
	/// lords chooser's enabled slots beyond it (the first slot, the player's, always stays).
	/// </summary>
	public void RefreshMaxOpps()
	{
		int lords = SelectedPlanes.Count * lordsPerPlane;
		LordsChooserPanel lordsChooser = MainGUI.me != null ? MainGUI.me.lordsChooserPanel : null;
		if (lordsChooser != null && lordsChooser.slots != null)
		{
			lords = Mathf.Min(lords, lordsChooser.slots.Count);
		}
		maxOpponents = Mathf.Max(0, lords - 1);
		if (maxOppsLabel != null)
		{
			maxOppsLabel.text = maxOpponents.ToString();
		}
		if (lordsChooser == null || lordsChooser.slots == null)
		{
			return;
		}
		int allowed = Mathf.Max(1, lords);
		for (int i = allowed; i < lordsChooser.slots.Count; i++)
		{
			LordsChooserSlot slot = lordsChooser.slots[i];
			if (slot != null && slot.SlotEnabled)
			{
				slot.SetEnable(false);
			}
		}
	}
}
