/*
 * Hands out hero templates at random from a pool and tracks which ones are already taken. Start
 * fills the hero pool with HERO and CHAMPION templates from WorldArmyManager's unit templates, and
 * fills a separate mercenary list from the same source. Picking a hero moves its template from
 * heroesTemplates to usedHeroTemplates, and the RestoreHero overloads move it back, so these
 * methods keep each template in one of the two lists. heroProgession is keyed by template id and
 * holds each hero's extra levels and level-up picks. RestoreFromSave and RefreshHeroesManager
 * rebuild the lists and that table from the lords' current heroes.
 */
using System.Collections.Generic;
using System.Linq;
using System;

using UnityEngine;

using Ionic.Zip;

using Newtonsoft.Json;
using JsonFx.Json;

/// <summary>
/// Keeps the pool of heroes still on offer, the heroes already handed out, and each hero's level-up
/// progress keyed by template id.
/// </summary>
public class HeroesManager : MonoBehaviour
{
	/// <summary>
	/// Templates still on offer; this list shrinks as heroes are picked and grows when they are
	/// restored.
	/// </summary>
	private List<WorldUnitTemplate> heroesTemplates = new List<WorldUnitTemplate>();
	/// <summary>
	/// Templates already handed out; RestoreHero only restores templates it finds here.
	/// </summary>
	private List<WorldUnitTemplate> usedHeroTemplates = new List<WorldUnitTemplate> ();

	private List<WorldUnitTemplate> mercenariesTemplates = new List<WorldUnitTemplate>();

	/// <summary>
	/// Keyed by template id; level holds the levels above the template's default level, so a hero
	/// at level 7 with defaultLevel 3 stores 4.
	/// </summary>
	public Dictionary<int,HeroProgressionContainer> heroProgession = new Dictionary<int, HeroProgressionContainer>();

	void Start()
	{
		heroesTemplates = Singleton<WorldArmyManager>.Me.unitsTemplate.Values.Where(h => h.battleStats.type == UnitType.HERO || h.battleStats.type == UnitType.CHAMPION).ToList();

		// Mercenaries are DLC-available UNIT templates outside the UNHALLOWED race with an id
		// below 80.
		mercenariesTemplates = Singleton<WorldArmyManager>.Me.unitsTemplate.Values.Where(h => DLCManager.IsAvailable(h) && (h.battleStats.type == UnitType.UNIT && h.race != FactionRace.UNHALLOWED) && h.id < 80).ToList();
	}

	/// <summary>
	/// Picks a hero of any type and removes it from the pool. An argument of -1 turns that filter
	/// off, and null is returned when the pool or the filtered list is empty.
	/// </summary>
	public WorldUnitTemplate GetRandomHeroNoType(int fame = -1, int gold = -1)
	{
		if(heroesTemplates.Count == 0)
		{
			return null;
		}
		List<WorldUnitTemplate> availableTemplates = new List<WorldUnitTemplate>(heroesTemplates);
		if(fame > -1)
		{
			availableTemplates = heroesTemplates.Where(a =>a.battleStats.fameReq <= fame).ToList();
		}
		if(gold > -1)
		{
			// The hire cost is fameReq * 10 + 100 gold, so a template with fameReq 5 needs at
			// least 150 gold.
			availableTemplates = availableTemplates.Where(a =>a.battleStats.fameReq * 10 + 100 <= gold).ToList();
		}
		if(availableTemplates.Count == 0)
		{
			return null;
		}
		availableTemplates.Shuffle();
		WorldUnitTemplate mTemplate = availableTemplates[0];
		// The picked template moves from the pool to the used list, so it cannot be picked again
		// until it is restored.
		usedHeroTemplates.Add(mTemplate);
		heroesTemplates.Remove(mTemplate);
		return mTemplate;
	}

	public WorldUnitTemplate GetRandomHero(UnitType heroType = UnitType.HERO, int fame = -1, int gold = -1, int featureEXP = -1)
	{
		if(heroesTemplates.Count == 0)
		{
			return null;
		}
		List<WorldUnitTemplate> availableTemplates = new List<WorldUnitTemplate>(heroesTemplates);
		if(fame > -1)
		{
			availableTemplates = heroesTemplates.Where(a =>a.battleStats.fameReq <= fame).ToList();
		}
		// Unlike GetRandomHeroNoType, only templates of the requested type are kept.
		availableTemplates = availableTemplates.Where(a =>a.battleStats.type == heroType).ToList();
		if(gold > -1)
		{
			availableTemplates = availableTemplates.Where(a =>a.battleStats.fameReq * 10 + 100 <= gold).ToList();
		}
		if(featureEXP > -1)
		{
			// featureEXP caps fameReq at floor(featureEXP * 0.004) and also drops fameReq 0. With
			// featureEXP 2500 the cap is 10, so templates with fameReq 1 to 10 remain.
			availableTemplates = availableTemplates.Where(a => a.battleStats.fameReq <= Mathf.FloorToInt((float)featureEXP * 0.004f) && a.battleStats.fameReq > 0).ToList();
		}

		if(availableTemplates.Count == 0)
		{
			return null;
		}
		availableTemplates.Shuffle();
		WorldUnitTemplate mTemplate = availableTemplates[0];
		usedHeroTemplates.Add(mTemplate);
		heroesTemplates.Remove(mTemplate);
		return mTemplate;
	}

	public WorldUnitTemplate GetRandomMercenary()
	{
		if(mercenariesTemplates.Count == 0)
		{
			return null;
		}
		// The mercenary list is shuffled in place and nothing is removed, so the same template can
		// be returned again.
		mercenariesTemplates.Shuffle();
		WorldUnitTemplate mTemplate = mercenariesTemplates[0];
		return mTemplate;
	}

	/// <summary>
	/// Puts the unit's template back into the pool and records its progression under the template
	/// id. It does nothing if the template was never handed out.
	/// </summary>
	public void RestoreHero(WorldUnitData unit)
	{
		WorldUnitTemplate mTemplate = usedHeroTemplates.Find(a =>a.id == unit.template.id);
		if(mTemplate != null)
		{
			Debug.Log("restoring hero");
			usedHeroTemplates.Remove(mTemplate);
			heroesTemplates.Add(mTemplate);
			// A fresh container replaces any earlier entry for this id.
			heroProgession[unit.template.id] = new HeroProgressionContainer();
			heroProgession[unit.template.id].level = unit.stats.level - unit.stats.defaultLevel;
			heroProgession[unit.template.id].levelUpAbilities = unit.stats.lvlUpAbilities;
			heroProgession[unit.template.id].levelUpSpells = unit.stats.lvlUpSpells;
		}
	}
	
	/// <summary>
	/// Returns 1 and sets maxGold to the highest hire cost among heroes the lord can afford with
	/// current fame and gold. It returns 0 with maxGold 0 when the pool is empty, when the lord has
	/// six heroes, or when nothing qualifies. For example, affordable fameReq values of 2 and 7
	/// give costs of 120 and 170, so maxGold is 170.
	/// </summary>
	public int CanAffordAHero(WorldSorcererLord lord, out int maxGold)
	{
		if(heroesTemplates.Count == 0)
		{
			maxGold = 0;
			return 0;
		}
		if(lord.GetHeroes().Count == 6)
		{
			maxGold = 0;
			return 0;
		}
		List<WorldUnitTemplate> availableTemplates = new List<WorldUnitTemplate>(heroesTemplates);
		availableTemplates = heroesTemplates.Where(a =>a.battleStats.fameReq <= lord.Fame).ToList();
		availableTemplates = availableTemplates.Where(a =>a.battleStats.fameReq * 10 + 100 <= lord.Gold).ToList();

		if(availableTemplates.Count == 0)
		{
			maxGold = 0;
			return 0;
		}
		maxGold = availableTemplates.Max(a =>a.battleStats.fameReq * 10 + 100);
		return 1;
	}

	/// <summary>
	/// Moves the template back into the pool without touching heroProgession.
	/// </summary>
	public void RestoreHero(int id)
	{
		WorldUnitTemplate mTemplate = usedHeroTemplates.Find(a =>a.id == id);
		if(mTemplate != null)
		{
			usedHeroTemplates.Remove(mTemplate);
			heroesTemplates.Add(mTemplate);
		}
	}

	/// <summary>
	/// Unknown ids give level 0 here, and the two getters below give new empty lists, never null.
	/// </summary>
	public int GetLevel(int id)
	{
		if(heroProgession.ContainsKey(id))
		{
			return heroProgession[id].level;
		}
		return 0;
	}

	public List<int> GetLvlUpAbilities(int id)
	{
		if(heroProgession.ContainsKey(id))
		{
			return heroProgession[id].levelUpAbilities;
		}
		return new List<int>();
	}

	public List<int> GetLvlUpSpells(int id)
	{
		if(heroProgession.ContainsKey(id))
		{
			return heroProgession[id].levelUpSpells;
		}
		return new List<int>();
	}

	/// <summary>
	/// Random abilities are rolled only when no progression entry existed yet. Each RandomAbility
	/// in specialAbilites then adds one roll from Constants.GetLvlUpAbilities to lvlUpAbilities, so
	/// two markers give two rolls. Later calls only strip the markers.
	/// </summary>
	public void ManageRandomAbility(D20Stats hero, int id)
	{
		bool isNewContainer = false;
		if(!heroProgession.ContainsKey(id))
		{
			isNewContainer = true;
			heroProgession[id] = new HeroProgressionContainer();
		}

		if(isNewContainer)
		{
			//First time - generate new random ability
			int count = hero.specialAbilites.Where(a => a == SpecialAbility.RandomAbility).Count();
			for(int i = 0;i<count;i++)
			{
				// Expects a non-empty list, because the first element after shuffling is taken.
				List<SpecialAbility> ability = Constants.GetLvlUpAbilities(hero);
				ability.Shuffle();
				hero.lvlUpAbilities.Add((int)ability[0]);
			}
		}

		// All RandomAbility markers are removed whether or not new abilities were rolled.
		while(hero.specialAbilites.Contains(SpecialAbility.RandomAbility))
		{
			hero.specialAbilites.Remove(SpecialAbility.RandomAbility);
		}
		hero.specialAbilitiesArray[172] = 0;
	}

	/// <summary>
	/// Makes sure a progression entry exists, then adds the spell to both the level-up list and the
	/// tactical spell list.
	/// </summary>
	public void AddLvlUpSpell(D20Stats hero, int id, int spell)
	{
		if(!heroProgession.ContainsKey(id))
		{
			heroProgession[id] = new HeroProgressionContainer();
		}
		hero.lvlUpSpells.Add(spell);
		hero.tacticalSpells.Add(spell);
	}

	public int AvailableHeroes
	{
		get
		{
			return heroesTemplates.Count;
		}
	}

	/// <summary>
	/// Marks the template of every hero a lord already owns as used, so those heroes are not handed
	/// out again. It must run after Start, because Start reassigns the whole pool.
	/// </summary>
	public void RestoreFromSave()
	{
		foreach(WorldSorcererLord lord in WorldTurnManager.Sorcerers)
		{
			List<WorldUnitData> heroes = lord.GetHeroes();
			foreach(WorldUnitData unit in heroes)
			{
				WorldUnitData u = unit;
				WorldUnitTemplate mTemplate = heroesTemplates.Find(a =>a.id == u.template.id);
				if(mTemplate != null)
				{
					heroesTemplates.Remove(mTemplate);
					usedHeroTemplates.Add(mTemplate);
				}
			}
		}
	}

	/// <summary>
	/// Creates or updates the progression entry for every lord's hero, copying its spell and
	/// ability lists into new lists.
	/// </summary>
	public void RefreshHeroesManager()
	{
		foreach(WorldSorcererLord lord in WorldTurnManager.Sorcerers)
		{
			List<WorldUnitData> heroes = lord.GetHeroes();
			foreach(WorldUnitData unit in heroes)
			{
				if(!heroProgession.ContainsKey(unit.template.id))
				{
					heroProgession[unit.template.id] = new HeroProgressionContainer();
				}
				heroProgession[unit.template.id].levelUpSpells = new List<int>(unit.stats.lvlUpSpells);
				heroProgession[unit.template.id].levelUpAbilities = new List<int>(unit.stats.lvlUpAbilities);
				heroProgession[unit.template.id].level = unit.stats.level - unit.stats.defaultLevel;
			}
		}
	}
}
