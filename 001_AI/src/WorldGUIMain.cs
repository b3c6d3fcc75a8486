/*
 * Top HUD showing resource labels, the turn counter, spellcraft counters, and the minimap with its
 * camera-viewport marker. Awake publishes the instance in me. Init must run before any refresh,
 * because it stores the player faction that RefreshUpperBar reads and picks the food or
 * negative-energy counter by race. SetMiniMap sizes the minimap to the plane's aspect ratio, and
 * RefreshCameraIcon then places the marker inside that area.
 */
using UnityEngine;
using System;


public class WorldGUIMain : MonoBehaviour {

	public UILabel goldLabel;
	public UILabel foodLabel;
	public UILabel manaLabel;
	public UILabel neLabel;

	public UILabel turnCounterLabel;

	public GameObject goldGO;
	public GameObject foodGO;
	public GameObject manaGO;
	public GameObject neGO;

	public UIGrid grid;

	public static WorldGUIMain me;

	public UITexture miniMap;
	public UITexture exploredMap;
	public UITexture citiesMap;
	public UITexture riversMap;
	public WorldSorcererLord player;

	public HUDText worldMainHUDText;
	public UILabel remainingSpellcraftLabel;
	public UILabel remainingSpellcraftItemsLabel;

	public Transform cameraIcon;

	void Awake()
	{
		me = this;
	}
	public void Init(){
		player = WorldGlobal.currentPlayerFaction;
		// UNHALLOWED factions show negative energy in place of food. The grid then re-lays out the
		// visible counters.
		if(player.race == FactionRace.UNHALLOWED){
			foodGO.SetActive(false);
			neGO.SetActive(true);
		}
		else{
			foodGO.SetActive(true);
			neGO.SetActive(false);
		}
		grid.Reposition();
	}
	public void Refresh()
	{
		if(!WorldTurnManager.currentFaction.isControledByPlayer) return;
		remainingSpellcraftLabel.text = WorldGlobal.currentPlayerFaction.remainingSpellcraftSpells.ToString();
		remainingSpellcraftItemsLabel.text = WorldGlobal.currentPlayerFaction.remainingSpellcraftItems.ToString();
		
		RefreshUpperBar();
	}

	public void SetMiniMap(WorldPlaneData plane, WorldSorcererLord lord){
		miniMap.mainTexture = plane.miniMap[0];
		riversMap.mainTexture = plane.miniMap[1];
		citiesMap.mainTexture = plane.miniMap[2];
		// The explored layer is kept per lord and per plane.
		exploredMap.mainTexture = lord.exploredMiniMap[plane.id];
		// The minimap area is a 400 by 200 box (2:1). A plane with aspect 2 fills it, aspect 1
		// gives 200 by 200, and aspect 4 gives 400 by 100.
		float aspect = (float)plane.width / (float)plane.height;
		((BoxCollider)miniMap.GetComponent<Collider>()).size = new Vector3(Mathf.Clamp(aspect / 2.0f, 0, 1.0f), Mathf.Clamp(1.0f / aspect * 2.0f, 0, 1.0f), 0.5f);
		float maxX = 400.0f * Mathf.Clamp(aspect / 2.0f, 0, 1.0f);
		float maxY = 200.0f * Mathf.Clamp(1.0f / aspect * 2.0f, 0, 1.0f);
		int pos = 0;
		// Places nine marker copies in a 3×3 grid, offset by one map width or height. The child
		// index is (i+1)*3+(j+1), so child 4 is the center and cameraIcon needs at least nine
		// children. Copies are shown only along the axes the plane wraps on, so the marker
		// reappears across the edge.
		for(int i = -1; i < 2; i++){
			for(int j = -1; j < 2; j++){
				Transform child = cameraIcon.GetChild(pos++);
				child.localPosition = new Vector3(maxX * i, maxY * j, 0);
				if((plane.WrapMode == PlaneWrapMode.NONE && i == 0 && j == 0) ||
					(plane.WrapMode == PlaneWrapMode.LEFT_RIGHT && j == 0) ||
					(plane.WrapMode == PlaneWrapMode.TOP_BOTTOM && i == 0) ||
					plane.WrapMode == PlaneWrapMode.BOTH){
					child.GetComponent<UISprite>().enabled = true;
				}
				else{
					child.GetComponent<UISprite>().enabled = false;
				}
			}
		}
		// NGUI clipRange holds the center and then the size, so the panel clips to exactly the map
		// area.
		UIPanel panel = cameraIcon.parent.parent.GetComponent<UIPanel>();
		Vector4 clip = panel.clipRange;
		clip.z = maxX;
		clip.w = maxY;
		panel.clipRange = clip;
	}
	public void RefreshUpperBar()
	{
		if(!WorldTurnManager.currentFaction.isControledByPlayer) return;
		if (WorldGUI.infoMessagesManager.waitMode)	return;

		// Each label reads "value (signed diff)". A negative diff is wrapped in NGUI
		// [FF0000]...[-] color tags so it shows in red.
		if(player.GoldDiff >= 0){
			goldLabel.text = Math.Round(player.Gold, 2).ToString() + " (" + Utils.SignAndRoundedValue(player.GoldDiff, 2) + ")";
		}
		else{
			goldLabel.text = Math.Round(player.Gold, 2).ToString() + "[FF0000]"+" (" + Utils.SignAndRoundedValue(player.GoldDiff, 2) + ")[-]";
		}
		if(player.FoodDiff >= 0){
			// The food shown is clamped to the range 0 to MaxFoodStorage before rounding.
			foodLabel.text = Math.Round(Mathf.Clamp(player.Food, 0, player.MaxFoodStorage), 2).ToString() + " (" + Utils.SignAndRoundedValue(player.FoodDiff, 2) + ")";
		}
		else{
			foodLabel.text = Math.Round(Mathf.Clamp(player.Food, 0, player.MaxFoodStorage), 2).ToString() + "[FF0000] (" + Utils.SignAndRoundedValue(player.FoodDiff, 2) + ")[-]";
		}
		if(player.ManaDiff >= 0)
		{
			manaLabel.text = Mathf.RoundToInt(player.manaCrystals).ToString() + " (" + Utils.SignAndRoundedValue(player.ManaDiff, 2) + ")";
		}
		else
		{
			manaLabel.text = Mathf.RoundToInt(player.manaCrystals).ToString() + "[FF0000] (" + Utils.SignAndRoundedValue(player.ManaDiff, 2) + ")[-]";
		}

		if(player.NegativeEnergyDiff >= 0)
		{
			neLabel.text = player.NegativeEnergy.ToString("F0") + " (" + Utils.SignAndRoundedValueFood(player.NegativeEnergyDiff) + ")";
		}
		else
		{
			neLabel.text = player.NegativeEnergy.ToString("F0") + "[FF0000] (" + Utils.SignAndRoundedValueFood(player.NegativeEnergyDiff) + ")[-]";
		}
		turnCounterLabel.text = string.Format(Localization.Localize("turn"), WorldTurnManager.turnCounter.ToString());
	}

	public void RefreshCameraIcon(Vector2 pos){
		WorldPlaneData plane = WorldMapControl.controledPlane;
		float aspect = (float)plane.width / (float)plane.height;
		// pos is measured from the map's center. With aspect 2, pos (0.75, 0.5) puts the marker at
		// (100, 0).
		cameraIcon.transform.localPosition = new Vector3((pos.x - 0.5f) * 400.0f * Mathf.Clamp(aspect / 2.0f, 0, 1.0f), (pos.y - 0.5f) * 200.0f * Mathf.Clamp(1.0f / aspect * 2.0f, 0, 1.0f), 0);
	}
}
