/*
 * Lord template button in the creator's grid. At Start it shows its template id as the sprite
 * name. It removes itself when an enabled chooser slot already uses that template, unless the
 * creator's lordParams holds it. A click clears every frame and highlights its own, then refreshes
 * the creator. The custom button first replaces lordParams.template with an empty template of 12
 * zero tiers.
 */
using UnityEngine;
using System.Linq;

public class LordCreatorSelectTemplateButton : MonoBehaviour
{
	public SorcererLordTemplate template;
	public bool customTemplate;

	private UISprite icon;
	public UISprite frame;

	private void Awake ()
	{
		icon = transform.FindChild ("Icon").GetComponent<UISprite> ();
	}

	private void Start()
	{
		if(!customTemplate)
			icon.spriteName = template.id.ToString();
		if (!customTemplate && MainGUI.me.lordCreator.lordParams.template != template && MainGUI.me.lordsChooserPanel.slots.Count (s => s.SlotEnabled && s.lordParams.template == template) > 0) {
			// The grid is repositioned at once so that no gap is left behind.
			DestroyImmediate(gameObject);
			MainGUI.me.lordCreator.lordsGrid.Reposition();
		}
	}

	private void OnClick ()
	{
		Select();

		if (!customTemplate) {
			MainGUI.me.lordCreator.Refresh(template, true);
		} else {
			MainGUI.me.lordCreator.lordParams.template = new SorcererLordTemplate ();
			MainGUI.me.lordCreator.lordParams.template.disciplines = new System.Collections.Generic.List<DisciplineEnum>();
			MainGUI.me.lordCreator.lordParams.template.tiers = new int[12];
			MainGUI.me.lordCreator.Refresh(MainGUI.me.lordCreator.lordParams.template, true);
		}
	}

	public void Select ()
	{
		foreach (var lordButton in MainGUI.me.lordCreator.templateButtons) {
			lordButton.Deselect();
		}
		MainGUI.me.lordCreator.customButton.Deselect ();
		if (frame != null)
			frame.spriteName = "race_frame_active";
	}

	public void Deselect ()
	{
		if (frame != null)
			frame.spriteName = "race_frame";
	}

	private void OnTooltip (bool show)
	{
		if (show) {
			if (template != null) {
				// A button without a template object shows the custom description.
				UITooltip.ShowText (Localization.Localize ("mm" + template.id + "_desc"));
			} else {
				UITooltip.ShowText (Localization.Localize ("mmCustom_desc"));
			}
		} else {
			UITooltip.ShowText (null);
		}
	}
}
