/*
 * Arrow button that pages the hero buttons forward or back, depending on next.
 */
using UnityEngine;

public class ForgeNextPrevHero : MonoBehaviour {
	public bool next;

	public void OnClick(){
        if(next){
            WorldGUI.equipmentPanel.NextHero();

        }else{
            WorldGUI.equipmentPanel.PreviousHero();
        }

    }
}
