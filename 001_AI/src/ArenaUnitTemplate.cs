/*
 * One unit type offered in the arena picker for one side. A click queues another copy of it, up to
 * 16 queued units per side. Copies of the same template share one ArenaSelectedUnit portrait. The
 * portrait is created from selectedUnitTemplate on the first copy and reused afterwards.
 */
using UnityEngine;

public class ArenaUnitTemplate : MonoBehaviour
{
	public UISprite icon;
    public UISprite plus;
	public WorldUnitTemplate template;
	public UILabel nameLabel;
    public bool isPlayer = true;
    
	void OnClick()
	{
        if (isPlayer)
        {
            // The cap counts queued entries, not portraits. With 16 entries already queued,
            // further clicks do nothing.
            if (ArenaPanel.unitsToCreate1.Count < 16)
            {
                // The portrait is matched by template reference. Clicking the same unit three
                // times gives one portrait with counter 3 and three list entries.
                ArenaSelectedUnit create = MainGUI.me.armiesSelection.leftSelectedPortraits.Find(a => a.template == template);

                if (create == null)
                {
                    // A new portrait is parented under this side's grid and given a unit scale. It
                    // gets the localized name "unit_" plus the template id and the template's
                    // icon. It is also wired to drag with this side's clipper.
                    create = Instantiate(MainGUI.me.armiesSelection.selectedUnitTemplate) as ArenaSelectedUnit;
                    create.transform.parent = MainGUI.me.armiesSelection.leftSelectedGrid.transform;
                    create.transform.localScale = Vector3.one;
                    create.template = template;
                    create.nameLabel.text = Localization.Localize("unit_" + template.id);
                    create.isPlayer = true;

                    IconsManager.SetIcon(template, create.icon);

                    create.gameObject.GetComponent<UIDragPanelContents>().draggablePanel = MainGUI.me.armiesSelection.leftClipper;

                    MainGUI.me.armiesSelection.leftSelectedPortraits.Add(create);
                }

                // CounterUp appends the template to the side's list, so the list and the
                // portrait's counter grow together.
                create.CounterUp();
                MainGUI.me.armiesSelection.leftSelectedGrid.repositionNow = true;
            }
        }
        else
        {
            if (ArenaPanel.unitsToCreate2.Count < 16)
            {
                // The right-side branch does not assign create.isPlayer, so the portrait keeps the
                // value it had on selectedUnitTemplate.
                ArenaSelectedUnit create = MainGUI.me.armiesSelection.rightSelectedPortraits.Find(a => a.template == template);

                if (create == null)
                {
                    create = Instantiate(MainGUI.me.armiesSelection.selectedUnitTemplate) as ArenaSelectedUnit;
                    create.transform.parent = MainGUI.me.armiesSelection.rightSelectedGrid.transform;
                    create.transform.localScale = Vector3.one;
                    create.template = template;
                    create.nameLabel.text = Localization.Localize("unit_" + template.id);

                    IconsManager.SetIcon(template, create.icon);

                    create.gameObject.GetComponent<UIDragPanelContents>().draggablePanel = MainGUI.me.armiesSelection.rightClipper;

                    MainGUI.me.armiesSelection.rightSelectedPortraits.Add(create);
                }

                create.CounterUp();
                MainGUI.me.armiesSelection.rightSelectedGrid.repositionNow = true;
            }
        }
	}
}
