/*
 * Runs the city screen GUI through one scene instance that it exposes as static references, so
 * other city scripts can call its static methods without holding a reference. Awake publishes the
 * instance and its main panel, and OnDestroy clears them. Refresh redraws the panels,
 * RefreshRaceBasedGUI applies the shown city's race art, and RemoveCoroutine confirms a demolition
 * before carrying it out. The two GetCityGUISpawn overloads build the preview for a list entry or
 * a build queue entry: either a flat sprite or a copy of a 3D model moved onto a GUI layer.
 */
using UnityEngine;
using System.Collections;
using System.Linq;

public class CityGUI : MonoBehaviour
{
	public UIPanel mainPanel;

	/// <summary>
	/// Set in Awake and cleared in OnDestroy. The static methods use it without a null check, so
	/// calling them while it is null throws.
	/// </summary>
	public static CityGUI me;
	public static CityGUIMainPanel main;
	public CityGUIEntriesPanelControl entriesPanelControl;

	public UIAtlas[] factionAtlases;
	public UIAtlas sharedAtlas;

	/// <summary>
	/// These hold the atlas and race index picked by the last RefreshRaceBasedGUI call. The index
	/// keeps the race value even when the atlas fell back to the first one.
	/// </summary>
	public static UIAtlas currentRaceBasedAtlas;
	public static int currentRaceBasedIndex;

	void Awake()
	{
		me = this;
		main = mainPanel.GetComponent<CityGUIMainPanel>();
	}

	void Start()
	{
		RefreshRaceBasedGUI();
	}

	/// <summary>
	/// Resources are recounted first, then the main panel and the entries panel are redrawn. Only
	/// the entries panel receives deep.
	/// </summary>
	public static void Refresh(bool deep = false)
	{
		WorldGlobal.turnMenager.RefreshATSResources(false);

		main.Refresh();
		me.entriesPanelControl.RefreshPanel(deep);
	}

	public static void RefreshRaceBasedGUI()
	{
		// Passing true also collects inactive children, so hidden race widgets are updated as
		// well.
		CityGUIRaceBasedContent[] content = me.transform.GetComponentsInChildren<CityGUIRaceBasedContent>(true);

		// Falls back to the first atlas when the race value has no slot or an empty slot. For
		// example, race value 4 with three atlases uses factionAtlases[0], but the stored index
		// stays 4.
		UIAtlas atlas = me.factionAtlases[0];
		int index = (int)CityGlobal.showedCity.race;

		if(me.factionAtlases.Length > index && me.factionAtlases[index] != null)
		{
			atlas = me.factionAtlases[index];
		}

		CityGUI.currentRaceBasedAtlas = atlas;
		CityGUI.currentRaceBasedIndex = index;

		// Sprite widgets get the race atlas plus the shared atlas; all other widgets get only the
		// race index.
		foreach(CityGUIRaceBasedContent cont in content)
		{
			if(cont.IsSprite)
			{
				cont.Refresh(atlas, me.sharedAtlas);
			}
			else
			{
				cont.Refresh(index);
			}
		}
	}

	public static IEnumerator RemoveCoroutine(MonoBehaviour caller, WFCityBuilding building)
	{
		// Does nothing if another simple window is already open or there is no building.
		if(SimpleWindowsSpawner.showedWindow || building == null)yield break;

		yield return caller.StartCoroutine(SimpleWindowsSpawner.SpawnSimpleWindow(2, SimpleWindowType.YES_NO, Vector2.one/2f, "remove_building"));

		// Only lastAction 0 goes ahead with the removal; any other value leaves the city
		// unchanged.
		if(SimpleWindowsSpawner.lastAction == 0)
		{
			// A building under construction is taken to be the head of the build queue, so the
			// first queue entry is dropped before the building is removed.
			if(building.underConstruction)
			{
				WFCity city = CityGlobal.showedCity;
				city.buildQueue.Remove(city.buildQueue[0]);
				city.RefreshBuildQueue();
			}

			CityGlobal.showedCity.RemoveBuilding(building, true);

			// Refreshes the city state, then refreshes this GUI deeply so the lists drop the
			// removed building.
			CityGlobal.Refresh();
			Refresh(true);
		}
	}

	void OnDestroy()
	{
		me = null;
		main = null;
	}

	/// <summary>
	/// Picks a branch by the entry's exact runtime type, so subclasses of the listed entry types
	/// are not matched and fall through to the final cast. An entry that is not a CityGUIQueueEntry
	/// then throws InvalidCastException. A null entry gives the city-wide housing or trade goods
	/// sprite.
	/// </summary>
	public static GameObject GetCityGUISpawn(CityGUIListEntry lentry, Transform parent)
	{
		if(lentry == null)
		{
			GameObject fakeObj = (GameObject)GameObject.Instantiate(main.productionSpriteTemplate);
			fakeObj.transform.parent = parent;
			fakeObj.transform.localPosition = main.productionSpriteTemplate.transform.localPosition;
			fakeObj.transform.localScale = main.productionSpriteTemplate.transform.localScale;

			UISprite sprite = fakeObj.GetComponent<UISprite>();

			sprite.spriteName = CityGlobal.showedCity.housing ? CityGlobal.showedCity.race.ToString()+"_housing" : "bld_TradeGoods";

			return fakeObj;
		}
		else if(lentry.GetType() == typeof(CityGUIBuildingEntry) || lentry.GetType() == typeof(CityGUICurrentBuildingEntry))
		{
			WFCityBuildingTemplate template = null;

			if(lentry.GetType() == typeof(CityGUIBuildingEntry))
			{
				CityGUIBuildingEntry bentry = (CityGUIBuildingEntry)lentry;

				if(bentry.housing || bentry.tradeGoods)
				{
					GameObject fakeObj = (GameObject)GameObject.Instantiate(main.productionSpriteTemplate);
					fakeObj.transform.parent = parent;
					fakeObj.transform.localPosition = main.productionSpriteTemplate.transform.localPosition;
					fakeObj.transform.localScale = main.productionSpriteTemplate.transform.localScale;

					UISprite sprite = fakeObj.GetComponent<UISprite>();

					sprite.spriteName = bentry.housing ? CityGlobal.showedCity.race.ToString()+"_housing" : "bld_TradeGoods";

					return fakeObj;
				}
				template = bentry.Template;
			}
			else
			{
				CityGUICurrentBuildingEntry bentry = (CityGUICurrentBuildingEntry)lentry;

				template = bentry.building.template;
			}

			// Building models come from a prefab looked up by spawnId. If there is no prefab, the
			// method returns null.
			GameObject spawn = Singleton<WorldFeaturesManager>.Me.GetBuildingGUISpawn(template.spawnId);

			if(spawn != null)
			{
				GameObject obj = (GameObject)GameObject.Instantiate(spawn);
				obj.transform.parent = parent;
				obj.transform.localScale = spawn.transform.localScale;
				obj.transform.localRotation = spawn.transform.localRotation;
				obj.transform.localPosition = new Vector3(0, 0, -100);
				
				// The copy moves to the GUI layer. Particle renderers and lights are switched off,
				// including those on inactive children, so the preview shows only the model.
				UnitPanel.SetLayer(obj, LayerMask.NameToLayer("GUI"));

				obj.transform.GetComponentsInChildren<ParticleRenderer>(true).ToList().ForEach(delegate(ParticleRenderer r) {
					r.GetComponent<Renderer>().enabled = false;
				});

				obj.transform.GetComponentsInChildren<ParticleSystem>(true).ToList().ForEach(delegate(ParticleSystem r) {
					r.GetComponent<Renderer>().enabled = false;
				});

				obj.transform.GetComponentsInChildren<Light>(true).ToList().ForEach(delegate(Light l) {
					l.enabled = false;
				});

				return obj;
			}

			return null;
		}
		else if(lentry.GetType() == typeof(CityGUIUnitEntry))
		{
			CityGUIUnitEntry uentry = (CityGUIUnitEntry)lentry;

			Vector3 spawnScale;
			GameObject obj = (GameObject)GameObject.Instantiate(uentry.template.spawn.GetWorldSpawn(out spawnScale));
			obj.transform.parent = parent;
			// Units are scaled up from their world size, by 120 for DRACONIANS and 140 for other
			// races, and turned 190 degrees about Y.
			obj.transform.localScale = spawnScale * (uentry.template.race == FactionRace.DRACONIANS ? 120f : 140f);
			obj.transform.localRotation = Quaternion.Euler(0, 190, 0);
			obj.transform.localPosition = new Vector3(0, 0, -100);

			UnitPanel.SetLayer(obj, LayerMask.NameToLayer("GUI"));

			obj.transform.GetComponentsInChildren<ParticleRenderer>(true).ToList().ForEach(delegate(ParticleRenderer r) {
				r.GetComponent<Renderer>().enabled = false;
			});

			obj.transform.GetComponentsInChildren<ParticleSystem>(true).ToList().ForEach(delegate(ParticleSystem r) {
				r.GetComponent<Renderer>().enabled = false;
			});

			return obj;
		}

		return GetCityGUISpawn(((CityGUIQueueEntry)lentry).qentry, parent);
	}

	/// <summary>
	/// Builds the same previews as the list entry overload, checking null, then housing or trade
	/// goods, then building, then unit. Every result goes on the GUI2 layer instead of GUI. Any
	/// entry without a building is treated as a unit entry.
	/// </summary>
	public static GameObject GetCityGUISpawn(WFCityBuildQueueEntry qentry, Transform parent)
	{
		if(qentry == null)
		{
			GameObject fakeObj = (GameObject)GameObject.Instantiate(main.productionSpriteTemplate);
			fakeObj.transform.parent = parent;
			fakeObj.transform.localPosition = main.productionSpriteTemplate.transform.localPosition;
			fakeObj.transform.localScale = main.productionSpriteTemplate.transform.localScale;
			
			UISprite sprite = fakeObj.GetComponent<UISprite>();
			
			sprite.spriteName = CityGlobal.showedCity.housing ? CityGlobal.showedCity.race.ToString()+"_housing" : "bld_TradeGoods";

			UnitPanel.SetLayer(fakeObj, LayerMask.NameToLayer("GUI2"));
			
			return fakeObj;
		}
		else if(qentry.housing || qentry.tradeGoods)
		{
			GameObject fakeObj = (GameObject)GameObject.Instantiate(main.productionSpriteTemplate);
			fakeObj.transform.parent = parent;
			fakeObj.transform.localPosition = main.productionSpriteTemplate.transform.localPosition;
			fakeObj.transform.localScale = main.productionSpriteTemplate.transform.localScale;

			UISprite sprite = fakeObj.GetComponent<UISprite>();

			sprite.spriteName = qentry.housing ? CityGlobal.showedCity.race.ToString()+"_housing" : "bld_TradeGoods";

			UnitPanel.SetLayer(fakeObj, LayerMask.NameToLayer("GUI2"));
			
			return fakeObj;
		}
		else if(qentry.building != null)
		{
			GameObject spawn = Singleton<WorldFeaturesManager>.Me.GetBuildingGUISpawn(qentry.building.spawnId);

			if(spawn != null)
			{
				GameObject obj = (GameObject)GameObject.Instantiate(spawn);
				obj.transform.parent = parent;
				obj.transform.localScale = spawn.transform.localScale;
				obj.transform.localRotation = spawn.transform.localRotation;
				obj.transform.localPosition = new Vector3(0, 0, -100);
				
				UnitPanel.SetLayer(obj, LayerMask.NameToLayer("GUI2"));

				obj.transform.GetComponentsInChildren<ParticleRenderer>(true).ToList().ForEach(delegate(ParticleRenderer r) {
					r.GetComponent<Renderer>().enabled = false;
				});

				obj.transform.GetComponentsInChildren<ParticleSystem>(true).ToList().ForEach(delegate(ParticleSystem r) {
					r.GetComponent<Renderer>().enabled = false;
				});

				obj.transform.GetComponentsInChildren<Light>(true).ToList().ForEach(delegate(Light l) {
					l.enabled = false;
				});
				
				return obj;
			}

			return null;
		}
		else
		{
			WorldUnitTemplate template = qentry.unit;

			Vector3 spawnScale;
			GameObject obj = (GameObject)GameObject.Instantiate(template.spawn.GetWorldSpawn(out spawnScale));
			obj.transform.parent = parent;
			obj.transform.localScale = spawnScale * (template.race == FactionRace.DRACONIANS ? 120f : 140f);
			obj.transform.localRotation = Quaternion.Euler(0, 190, 0);
			obj.transform.localPosition = new Vector3(0, 0, -100);

			UnitPanel.SetLayer(obj, LayerMask.NameToLayer("GUI2"));

			obj.transform.GetComponentsInChildren<ParticleRenderer>(true).ToList().ForEach(delegate(ParticleRenderer r) {
				r.GetComponent<Renderer>().enabled = false;
			});

			obj.transform.GetComponentsInChildren<ParticleSystem>(true).ToList().ForEach(delegate(ParticleSystem r) {
				r.GetComponent<Renderer>().enabled = false;
			});
			
			return obj;
		}
	}
}
