/*
 * Eye button for visible enemy armies. Apply marks the armies of every faction except the
 * guardians and the current faction as hot. It appends those on tiles visible to the current
 * player, sorts them by plane type and then by unit count (largest first), and starts the glow.
 * Each click centers the map on the next army that is still hot and lowers the counter. Clear
 * empties the list.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class WorldGUIHotArmiesButton : MonoBehaviour {
	public UISprite eye;
	public UISprite frame;
	public UILabel counter;

	List<WorldArmyData> hotArmies = new List<WorldArmyData>();

	int aC = 0;
	bool glow = false;
	float alfa = 0f;
	bool firstClick = true;

	void Start()
	{
		counter.text = string.Empty;
		eye.spriteName = "eye_inactive";
		frame.enabled = false;
	}
	void OnClick()
	{
		SelectNext();
		firstClick = false;
		counter.text = aC.ToString();
		if(aC > 0){
			eye.spriteName = "eye";
		}
		else{
			eye.spriteName = "eye_inactive";
		}
	}
	public void Apply(){
		foreach(var faction in WorldTurnManager.factions){
			if(faction == WorldGlobal.guardiansFaction || faction == WorldTurnManager.currentFaction) continue;
			faction.armies.ForEach(a => a.hotOrNot = true);
		}
		aC = 0;
		foreach(var faction in WorldTurnManager.factions){
			if(faction == WorldGlobal.guardiansFaction || faction == WorldTurnManager.currentFaction) continue;
			int prevC = hotArmies.Count;
		   	this.hotArmies.AddRange(faction.armies.Where(a=>a.Tile.IsVisibleByCurrentPlayer));
			// aC grows by the number of armies this faction added.
			aC += hotArmies.Count - prevC;
		}
		hotArmies = hotArmies.OrderBy(a => a.Tile.plane.type).ThenByDescending(a => a.units.Count).ToList();
		glow = true;
		firstClick = true;
		counter.text = aC.ToString();	
		alfa = 0f;
	}
	void Update()
	{
		if(aC > 0 && glow){
			frame.enabled = true;
			// Alpha follows |sin(alfa)| with alfa in seconds, so it peaks near 1.57 s and 4.71 s
			// and fades to zero at 3.14 s. The glow stops after 2π, about 6.28 s.
			frame.color = new Color(1, 1, 1, Mathf.Abs(Mathf.Sin(alfa)));
			frame.spriteName = "eye_alarm";
		}
		else if(firstClick){
			frame.enabled = true;
			frame.color = Color.white;
			frame.spriteName = "eye_alarm_ambiance";
		}
		else{
			frame.enabled = false;
		}
		if(alfa < Mathf.PI * 2){
			alfa += Time.deltaTime;
		}
		else{
			glow = false;
		}
	}
	void SelectNext()
	{
		// Finds the first army in sorted order that is still hot and still in its faction.
		// Clearing hotOrNot means each army is visited once per Apply.
		var target = hotArmies.Find(a => a.hotOrNot && a.IsStillInFaction);
		if(target != null) {
			WorldGlobal.mapControl.CenterAt(target.Tile, false);
			target.hotOrNot = false;
			aC--;
		}
	}
	void OnHover(bool over)
	{
		if(over){
			eye.spriteName = "eye_hover";
		}
		else if(aC > 0){
			eye.spriteName = "eye";
		}
		else{
			eye.spriteName = "eye_inactive";
		}
	}

	public void Clear()
	{
		hotArmies.Clear();
	}
}
