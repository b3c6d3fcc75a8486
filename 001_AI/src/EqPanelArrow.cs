/*
 * Pages the roster's equipment item grid by moving the last offset two forward or two back and
 * refilling it.
 */
using UnityEngine;

public class EqPanelArrow: MonoBehaviour
{
    public bool next = false;
	void OnClick() {
		if (next) {
			WorldGUI.armiesRoster.eqPanel.FillItems(WorldGUI.armiesRoster.eqPanel.lastOffset + 2);
		}else {
			WorldGUI.armiesRoster.eqPanel.FillItems(WorldGUI.armiesRoster.eqPanel.lastOffset - 2);
		}
	}
}
