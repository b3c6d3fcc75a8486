using System.Linq;
using UnityEngine;

/// <summary>
/// The army panel's ability buttons (found a city, build a road, a node's siphon, corrupt and
/// purify a tile): ArmyInfo shows button i for the unit's ability i.
/// </summary>
public static partial class Scenes
{
	/// <summary>
	/// A button per strategic ability that ArmyInfo handles (ids 0-4), named ArmyInfoAbilityButton:
	/// its icon sprite child (found by name), a collider, the tutorial's handler, and the two scripts
	/// that the button switches with its state.
	/// </summary>
	static ArmyInfoAbilityButton[] AbilityButtons(SceneLoader s, GameObject armyPanel)
	{
		return Enumerable.Range(0, 5).Select(i =>
		{
			GameObject go = s.Child(armyPanel, "ArmyInfoAbilityButton", typeof(ArmyInfoAbilityButton), typeof(BoxCollider), typeof(NGUIUtils), typeof(ButtonClicker),
				typeof(ArmyInfo).Assembly.GetType("TutorialOverlayHandler"));
			ArmyInfoAbilityButton button = go.GetComponent<ArmyInfoAbilityButton>();
			button.icon = s.Child(go, "icon", typeof(UISprite)).GetComponent<UISprite>();
			button.nguiUtils = go.GetComponent<NGUIUtils>();
			button.buttonClicker = go.GetComponent<ButtonClicker>();
			return button;
		}).ToArray();
	}
}
