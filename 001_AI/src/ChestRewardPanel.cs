/*
 * Fills and shows the battle chest-reward window. PrepareWindow adds up gold from rewards flagged
 * toReceive and spawns one scroll icon per such scroll reward under spellsGrid. It then shows or
 * hides the gold and scroll rows and asks both grids to reposition. Each call adds the panel to
 * BattleGUI.me.activeGUIWindow, and CloseWindow deactivates it and removes one entry.
 */
using System.Collections.Generic;
using UnityEngine;

public class ChestRewardPanel : GenericGUIWindow {

	public UISprite gold;
	public UISprite scroll;
	public UILabel goldLabel;
	public int goldAmount;
	public UIGrid rewardsGrid;
	public UIGrid spellsGrid;

	public GameObject scrollTemplate;

	private bool isScroll;

	/// <summary>
	/// Scroll icons made by the previous PrepareWindow call; they are destroyed at the start of the
	/// next call so old icons never stay in spellsGrid.
	/// </summary>
	private List<GameObject> scrollsToClear = new List<GameObject>();

	public void PrepareWindow(List<BCChestReward> rewards){
		goldAmount = 0;
		isScroll = false;

		foreach(var obj in scrollsToClear){
			Destroy(obj);
		}
		scrollsToClear.Clear();
		
		BattleGUI.me.activeGUIWindow.Add(this);

		foreach(var rew in rewards){
			if (rew.toReceive){
				// Drop types other than gold and scroll are ignored. Example: toReceive gold
				// rewards of 50 and 25 give goldAmount 75.
				if (rew.dropType == ChestRewardEnum.gold){
					goldAmount += rew.rewardValue;	
				}else{
					if (rew.dropType == ChestRewardEnum.scroll){
						var obj = (GameObject) Instantiate(scrollTemplate);
						// rewardValue is used as the key into SpellManager.tacticalSpellDictionary
						// to pick the icon.
						IconsManager.SetIcon(SpellManager.tacticalSpellDictionary[rew.rewardValue], obj.GetComponent<UISprite>());
						scrollsToClear.Add(obj);
						obj.transform.parent = spellsGrid.transform;
						obj.transform.localScale = new Vector3(64,64,1);
					}
				}
			}
		}

		// The sprite's parent is the whole row, so a zero total hides the row rather than just the
		// icon.
		if (goldAmount ==0){
			gold.gameObject.transform.parent.gameObject.SetActive(false);
		}else{
			gold.gameObject.transform.parent.gameObject.SetActive(true);
			goldLabel.text = goldAmount.ToString();
		}

		if (scrollsToClear.Count==0){
			scroll.gameObject.transform.parent.gameObject.SetActive(false);
		}else{
			scroll.gameObject.transform.parent.gameObject.SetActive(true);
		}
	
		rewardsGrid.repositionNow = true;
		spellsGrid.repositionNow = true;
	}

	public override void CloseWindow ()
	{
		this.gameObject.SetActive(false);
		BattleGUI.me.activeGUIWindow.Remove(this);
	}
}
