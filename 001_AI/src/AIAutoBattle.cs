/*
 * Simulates a battle between attacking and defending armies without the tactical map. Each world
 * unit is wrapped in an AIAutoBattleUnit that has its own HP pool. The constructor works out the
 * city and the battle tile, then calls PrepareFight. PrepareFight places the wrappers on the
 * BattleGlobal.autoTiles grid, decides which units take part, and sorts them by initiative.
 * TestFight runs ResolveBattle, a turn loop in which walls, first strike, flight checks and
 * optional spellcasting decide the outcome. The wrapper lists are handed to the result by
 * reference. BattleGlobal.isBattleNow is saved and restored around the loop, and CollectDeadBodies
 * removes the BattleUnit components that preparation added.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class AIAutoBattle {
	/// <summary>
	/// World armies for each side; PrepareArmy builds the wrapper lists below from them, and
	/// PrepareArmy can append a garrison army to the defenders list.
	/// </summary>
	List<WorldArmyData> attackers = new List<WorldArmyData>();
	List<WorldArmyData> defenders = new List<WorldArmyData>();
	/// <summary>
	/// These same list instances are stored in every AIAutoBattleResult, so ChangeAttackers or
	/// ChangeDefenders, which clear and refill them, also change what an earlier result sees.
	/// </summary>
	List<AIAutoBattleUnit> attackersUnits = new List<AIAutoBattleUnit>();
	List<AIAutoBattleUnit> defendersUnits = new List<AIAutoBattleUnit>();
	/// <summary>
	/// Units of both sides, ordered by descending initiative; this order is the acting order inside
	/// each turn of ResolveBattle.
	/// </summary>
	List<AIAutoBattleUnit> allUnits = new List<AIAutoBattleUnit>();
	WorldFaction attackerFaction, defenderFaction;
	WFCity city;
	WorldTileData battleTile;
	/// <summary>
	/// wallsBreached becomes true in ResolveBattle once the wall pool is used up; attackerCanFlee
	/// starts true and is cleared only by the dontRetreat setting; ships switches to naval rules;
	/// air is recomputed by PrepareArmy.
	/// </summary>
	public bool wallsBreached,
				attackerCanFlee,
				defenderCanFlee,
				ships,
				battleFailed,
				air,
				addGarrison;
	public static bool flushChanges = false;

	/// <summary>
	/// The defender army may be null, in which case defendedCity supplies the defending faction and
	/// the battle tile; the attacker army is always dereferenced.
	/// </summary>
	public AIAutoBattle(WorldArmyData attacker, WorldArmyData defender, WFCity defendedCity, bool wallsBreached, bool defenderCanFlee, bool ships, bool addGarrison = false) {
		if(attacker != null)
			attackers.Add(attacker);
		if(defender != null)
			defenders.Add(defender);
		city = defendedCity;
		// With no city passed in, a city standing on the defender's own tile still makes this a
		// city-defence battle.
		if(city == null && defender != null && defender.Tile.worldFeature != null && defender.Tile.worldFeature.IsCity)
			city = (WFCity)defender.Tile.worldFeature;
		this.wallsBreached = wallsBreached;
		this.defenderCanFlee = defenderCanFlee;
		attackerCanFlee = true;
		this.ships = ships;
		this.addGarrison = addGarrison;

		defenderFaction = defender == null ? defendedCity.CapturedBy : defender.faction;
		attackerFaction = attacker.faction;
		if(defender == null)
			battleTile = defendedCity.tile;
		else
			battleTile = defenderFaction == WorldGlobal.guardiansFaction ? defenders[0].Tile.connectedTile : defenders[0].Tile;
		// Preparation runs inside the constructor, so a new instance has already placed units on
		// the auto-battle grid.
		PrepareFight();
	}

	#region Spellcasting
	/// <summary>
	/// Direct casts of the faction; the callers in this class test IsSorcerer before using them.
	/// </summary>
	WorldSorcererLord AttackerSorcerer {
		get { return (WorldSorcererLord)attackerFaction; }
	}
	WorldSorcererLord DefenderSorcerer {
		get { return (WorldSorcererLord)defenderFaction; }
	}
	#endregion

	/// <summary>
	/// True whenever a city was resolved, either passed in or found on the defender's tile.
	/// </summary>
	public bool DefendCityBattle { get { return city != null; } }

	/// <summary>
	/// Builds a battle and resolves it in one call; it returns false with a null result when either
	/// side had no units. The battle object comes back so the caller can later call Reset or
	/// CollectDeadBodies.
	/// </summary>
	public static bool TestFight(WorldArmyData attacker, WorldArmyData defender, WFCity defendedCity, bool wallsBreached, bool defenderCanFlee, bool ships, bool addGarrison, out AIAutoBattleResult result, out AIAutoBattle battle) {
		battle = new AIAutoBattle(attacker, defender, defendedCity, wallsBreached, defenderCanFlee, ships, addGarrison);
		return battle.TestFight(out result);
	}
	/// <summary>
	/// Attackers fill the grid from row 15 toward lower rows and defenders from row 0 upward, with
	/// 15 units per row. For example, the attacker with index 16 lands at x 1, row 14.
	/// </summary>
	void PrepareArmy(List<WorldArmyData> side, List<AIAutoBattleUnit> units, bool isAttacker) {
		units.Clear();
		// Air is true only outside city battles, and only when some attacker or defender army is a
		// flyer.
		air = (!DefendCityBattle && (attackers.Count(a => a.IsFlyer) > 0 || (defenders.Count > 0 && defenders.Count(a => a.IsFlyer) > 0)));
		int numX = 0;
		int numY = isAttacker ? 15 : 0;
		// The garrison is built only for the defending side, in a city battle with addGarrison,
		// when the battle tile holds a city. It is a temporary army appended to the defenders list
		// itself.
		if(!isAttacker && DefendCityBattle && addGarrison && battleTile.worldFeature != null && battleTile.worldFeature.IsCity) {
			WFCity city = (WFCity)battleTile.worldFeature;
			var gArmy = new WorldArmyData();
			gArmy.faction = defenderFaction;
			gArmy.units = new List<WorldUnitData>();
			RaceParams race = Constants.GetRaceParam(city.race);
			int armyCount = 0;
			if(city.tile.army != null)
				armyCount = city.tile.army.units.Count;
			if(race != null) {
				// One garrison unit per 4000 population, capped at 8 units and at 16 minus the
				// units already in the city's army. For example, population 18000 with 10 units
				// already present gives 4 units.
				for(int i = 0; i < (int)(city.CurrentPopulation / 4000) && i < 8 && i + armyCount < 16; i++) {
					var unit = WorldArmyManager.Me.CreateFakeUnit(race.garnisonUnit, city.tile, defenderFaction);
					if(unit != null) {
						unit.army = gArmy;
						gArmy.units.Add(unit);
					}
				}
				// When the loop produced nothing, for example under 4000 population or a full city
				// army, one garrison unit is still tried as long as race parameters exist.
				if(gArmy.units.Count == 0) {
					var unit = WorldArmyManager.Me.CreateFakeUnit(race.garnisonUnit, city.tile, defenderFaction);
					if(unit != null) {
						unit.army = gArmy;
						gArmy.units.Add(unit);
					}
				}
			}
			if(gArmy.units.Count > 0)
				side.Add(gArmy);
		}
		foreach(var army in side) {
			// True when the army contains at least one unit of SHIP type; it lets ranged units of
			// that army fight in naval battles.
			var ship = army.units.Count > 0 && army.units.Count(u => u.stats.type == UnitType.SHIP) > 0;
			var aFlyer = army.IsFlyer;
			foreach(var unit in army.units) {
				AIAutoBattleUnit autoUnit = new AIAutoBattleUnit();
				autoUnit.army = army;
				autoUnit.unit = unit;
				autoUnit.HP = unit.stats.hitPoints;
				// initHP keeps the starting value; CleanSpellDamage compares the stats' current
				// hit points against it.
				autoUnit.initHP = unit.stats.hitPoints;
				autoUnit.avgDamage = Mathf.RoundToInt(unit.stats.TheNehanFormula);
                autoUnit.attacker = isAttacker;
				// A BattleUnit component is attached to the grid tile's GameObject so that
				// tactical spells can target that tile; CollectDeadBodies later destroys these
				// components.
				autoUnit.bUnit = BattleGlobal.autoTiles[numX, numY].gameObject.AddComponent<BattleUnit>();
                autoUnit.bUnit.worldUnit = autoUnit.unit;
				autoUnit.position = new BattlePosition(autoUnit.bUnit, BattleGlobal.autoTiles[numX, numY], true);
				autoUnit.bUnit.position = autoUnit.position;
				autoUnit.bUnit.position.Tile.unit = autoUnit.bUnit;
				// Records the squad count at the start of this battle.
				autoUnit.unit.stats.startingSquadCount = autoUnit.unit.stats.squadCount;
				numX++;
				if(numX >= 15) {
					numX = 0;
					if(isAttacker)
						numY--;
					else
						numY++;
				}
				units.Add(autoUnit);
				// In naval battles, flying units are always active, and ranged units in an army
				// with ships are active. In an air battle, a flying army contributes only its
				// ship-type units, and non-flying armies contribute nothing. Otherwise only ships,
				// amphibians and water movers are active. Outside naval battles every non-ship
				// unit is active and ships stay idle. Inactive units never act in ResolveBattle.
				if(ships) {
					if(unit.HasFlying) {
						autoUnit.active = true;
					} 
					else if(ship && unit.stats.HasRanged) {
						autoUnit.active = true;
					}
					else if(air && aFlyer) {
						if(unit.stats.type == UnitType.SHIP) {
							autoUnit.active = true;
						}
					} else {
						if(!air) {
							if(unit.stats.type == UnitType.SHIP || unit.movement.type == UnitMovementType.AMPHIBIAN || unit.movement.type == UnitMovementType.WATER)
								autoUnit.active = true;
						}
					}
				} else if(unit.stats.type != UnitType.SHIP) {
					autoUnit.active = true;
				}
			}
		}
	}
	/// <summary>
	/// Merges both sides, rolls initiative, and clears level-up flags. It refills mana for non-hero
	/// units only, so heroes keep their current remainingMana. It marks units listed in the
	/// BattleGlobal escape lists as fleeing.
	/// </summary>
	void PrepareAllUnits() {
		allUnits.Clear();
		allUnits.AddRange(attackersUnits);
		allUnits.AddRange(defendersUnits);
		foreach(var unit in allUnits) {
			unit.SetInitiative();
			unit.unit.stats.levelUp = false;
			if(!unit.unit.stats.IsHero)
				unit.unit.stats.remainingMana = unit.unit.stats.mana;
			if(BattleGlobal.attackersToEscape.Contains(unit.unit) || BattleGlobal.defendersToEscape.Contains(unit.unit))
				unit.flee = true;
		}
		// OrderByDescending is a stable sort, so on equal initiative attackers stay ahead of
		// defenders.
		allUnits = allUnits.OrderByDescending(u => u.initiative).ToList();
	}
	void PrepareFight() {
		battleFailed = false;
		// Runs before PrepareArmy, which indexes BattleGlobal.autoTiles when placing units.
		WorldCombatManager.Me.CreateAutoBattleTiles();
		PrepareArmy(attackers, attackersUnits, true);
		PrepareArmy(defenders, defendersUnits, false);
		PrepareAllUnits();
		// A side with no units, even after any garrison was added, makes TestFight return false
		// without fighting.
		if(attackersUnits.Count == 0 || defendersUnits.Count == 0)
			battleFailed = true;
	}
	
	/// <summary>
	/// Replaces the attacking army and rebuilds the unit lists. Factions, battle tile and
	/// battleFailed are left as they were.
	/// </summary>
	public void ChangeAttackers(WorldArmyData a) {
		attackers.Clear();
		attackers.Add(a);
		PrepareArmy(attackers, attackersUnits, true);
		PrepareAllUnits();
	}
	public void ChangeDefenders(WorldArmyData d) {
		defenders.Clear();
		defenders.Add(d);
		PrepareArmy(defenders, defendersUnits, false);
		PrepareAllUnits();
	}
    /// <summary>
    /// Returns false with a null result when preparation failed. Otherwise it resolves the battle
    /// into a fresh result that shares this battle's lists.
    /// </summary>
    public bool TestFight(out AIAutoBattleResult result, bool spellcasting = false) {
	    if(battleFailed) {
		    result = null;
		    return false;
	    }
		result = new AIAutoBattleResult();
		result.attackers = attackersUnits;
		result.defenders = defendersUnits;
	    result.attackerArmies = attackers;
	    result.defenderArmies = defenders;
        ResolveBattle(result, spellcasting);
		// Any end other than the attackers dying or fleeing counts as an attacker win. For
		// example, a naval battle that stops after two turns with both sides alive is an attacker
		// win.
		if(result.AttackersIsDead || result.AttackerFlee)
			result.attackerWon = false;
		else
			result.attackerWon = true;

		if(ships) {
			int attackerSh = attackers.Sum(a => a.units.Count(u => u.stats.type == UnitType.SHIP));
			int defenderSh = defenders.Sum(a => a.units.Count(u => u.stats.type == UnitType.SHIP));
			bool attackerOther = attackers.Count(a => a.units.Count(u => u.stats.type != UnitType.SHIP) > 0) > 0;
			bool defenderOther = defenders.Count(a => a.units.Count(u => u.stats.type != UnitType.SHIP) > 0) > 0;
			// The boarding chance is the total ship count divided by 20; for example, 3 attacker
			// ships and 2 defender ships give 0.25. The roll needs non-ship units on both sides.
			float boardingChance = (attackerSh + defenderSh) / 20f;
			if(attackerOther && defenderOther && UnityEngine.Random.value < boardingChance)
				result.boarding = true;
			else
				result.boarding = false;
			result.boarding = false;//Temp
		}
	    battleFailed = false;
		return true;
	}
	/// <summary>
	/// Destroys every BattleUnit component on all 16 by 16 auto tiles, whichever index order
	/// PrepareArmy used. Unity's Object.Destroy takes effect at the end of the frame, not
	/// immediately.
	/// </summary>
	public void CollectDeadBodies() {
		for(int y = 0; y < 16; y++) {
			for(int x = 0; x < 16; x++) {
				BattleUnit[] bUnits = BattleGlobal.autoTiles[y, x].GetComponents<BattleUnit>();
				for(int i = bUnits.Length - 1; i >= 0; i--) {
					UnityEngine.Object.Destroy(bUnits[i]);
				}
			}
		}
	}
	/// <summary>
	/// Returns unspent battlemap mana to each sorcerer's crystals. ResolveBattle calls it only when
	/// it drew that mana itself.
	/// </summary>
	public void RestoreAutoMana() {
		if(defenderFaction.IsSorcerer)
			DefenderSorcerer.manaCrystals += DefenderSorcerer.battlemapMana;
		if(attackerFaction.IsSorcerer)
			AttackerSorcerer.manaCrystals += AttackerSorcerer.battlemapMana;
	}
	public void ResolveBattle(AIAutoBattleResult result, bool includeSpells = false) {
		// An AI attacker facing guardians early in the game can win instantly. skip starts true
		// and is cleared for a tile with no feature or with a feature above level 3. It then stays
		// true only if one of the attacker's cities lies within the AI's range.
		if(!attackerFaction.isControledByPlayer && defenderFaction == WorldGlobal.guardiansFaction && WorldTurnManager.turnCounter < AIConstants.CheatConsts.winFeaturesBattlesTurnCount) {
            var tile = battleTile;
            var skip = true;
            if(tile.worldFeature == null || (tile.worldFeature != null &&  tile.worldFeature.Level > 3)){
                skip = false;
            }
            if(skip) {
                skip = false;
                var range = attackerFaction.AIStats.GetWinFeaturesBattlesCityRange();
                
                foreach(var c in attackerFaction.cities) {
                    if(WorldTileData.Distance(c.tile, tile) < range) {
                        skip = true;
                        break;
                    }
                }
            }
            // Every active defender is killed without any attack rolls, and the result is flagged
            // before returning.
            if(skip) {
                foreach(var u in defendersUnits.Where(uu => uu.active)) {
                    u.HP = 0;
                }
                result.dontCheckJustAttack = true;
                return;
            }
        }
        var attackTile = battleTile;
        // An AI sorcerer whose capital is attacked by a neutral-city or roaming faction wins
        // outright: every active attacker drops to 0 HP.
        if(defenderFaction.IsSorcerer && !defenderFaction.isControledByPlayer) {
            if(attackerFaction.isNeutralCityFaction || attackerFaction == WorldGlobal.roamingsFaction) {
                if(attackTile.worldFeature != null && attackTile.worldFeature.IsCity && (defenderFaction as WorldSorcererLord).capital == attackTile.worldFeature) {
                    foreach(var u in attackersUnits.Where(uu => uu.active)) {
                        u.HP = 0;
                    }
                    return;
                }
            }
        }
        // Mana is drawn only when spells are included and no battle is already running; the saved
        // flag decides the matching refund at the end.
        bool wasBattleNow = BattleGlobal.isBattleNow;
        if(!BattleGlobal.isBattleNow && includeSpells) {
			if(attackerFaction.IsSorcerer) {
				if(AttackerSorcerer.banished) {
					AttackerSorcerer.battlemapMana = 0;
				} else {
					// Each sorcerer moves up to MaxBattlemapMana from crystals into battle mana.
					// For example, with a maximum of 50, 30 crystals become 30 battle mana with 0
					// left, and 80 crystals give 50 with 30 left. Banished sorcerers get none.
					if(AttackerSorcerer.manaCrystals >= AttackerSorcerer.MaxBattlemapMana) {
						AttackerSorcerer.battlemapMana = AttackerSorcerer.MaxBattlemapMana;
						AttackerSorcerer.manaCrystals -= AttackerSorcerer.MaxBattlemapMana;
					} else {
						AttackerSorcerer.battlemapMana = AttackerSorcerer.manaCrystals;
						AttackerSorcerer.manaCrystals = 0;
					}
				}
			}
			if(defenderFaction.IsSorcerer) {
				if(DefenderSorcerer.banished) {
					DefenderSorcerer.battlemapMana = 0;
				} else {
					if(DefenderSorcerer.manaCrystals >= DefenderSorcerer.MaxBattlemapMana) {
						DefenderSorcerer.battlemapMana = DefenderSorcerer.MaxBattlemapMana;
						DefenderSorcerer.manaCrystals -= DefenderSorcerer.MaxBattlemapMana;
					} else {
						DefenderSorcerer.battlemapMana = DefenderSorcerer.manaCrystals;
						DefenderSorcerer.manaCrystals = 0;
					}
				}
			}
		}
		// The flag stays set for the whole simulation and is put back to its saved value
		// afterwards.
		BattleGlobal.isBattleNow = true;
		int turn = 0;
		// fleeCou marks a running flight countdown and fleeTurns its remaining turns. wall is the
		// wall's HP pool and wallmelee is the number of turns attacking melee units wait after the
		// breach; -1 means unset.
		int fleeTurns = -1;
		int wall = -1;
		int wallmelee = -1;
		bool fleeCou = false;
		bool siegeOnly = false;
		if(DefendCityBattle && !wallsBreached) {
			// Wall levels other than 0 and 1 leave wall at -1, so there is no wall phase, but
			// wallmelee is still set and attacking melee units still wait.
			switch(city.WallLevel) {
				case 0:
					wall = AIConstants.Other.autoBattleConstants.wallCount * AIConstants.Other.autoBattleConstants.wall0HP;
					break;
				case 1:
					wall = AIConstants.Other.autoBattleConstants.wallCount * AIConstants.Other.autoBattleConstants.wall1HP;
					break;
			}
			wallmelee = AIConstants.Other.autoBattleConstants.afterWallBreachedMeleeFreez;
		}
		if(includeSpells) {
			// Tactical spells are loaded once, before the first turn, for living, non-fleeing,
			// active units.
			foreach(var unit in allUnits.Where(uu => uu.HP > 0 && !uu.flee && uu.active)) {
                unit.castSomething = false;
                unit.unit.stats.LoadTacticalSpells();
            }
		}
		// The mod and add values apply to every strike made by a unit of that side; the defending
		// side always keeps 1 and 0.
		float attackMod = 1, defenseMod = 1;
		int attackAdd = 0, defenseAdd = 0;

		// Guardian, neutral-city or roaming attackers fighting an AI sorcerer have their damage
		// scaled by roamingAttackMod.
		if(attackerFaction == WorldGlobal.guardiansFaction || attackerFaction.isNeutralCityFaction || attackerFaction == WorldGlobal.roamingsFaction) {
			if(defenderFaction.IsSorcerer && !defenderFaction.isControledByPlayer) {
				attackMod = AIConstants.CheatConsts.roamingAttackMod;
			}
		}
		// An AI sorcerer attacking a guardian, neutral-city or roaming side gets a random bonus
		// per squad on each hit.
		if(attackerFaction.IsSorcerer && !attackerFaction.isControledByPlayer) {
			if(defenderFaction == WorldGlobal.guardiansFaction || defenderFaction.isNeutralCityFaction || defenderFaction == WorldGlobal.roamingsFaction) {
				attackAdd = AIConstants.CheatConsts.attackRoamingAddRoll;
			}
		}
		// The dontRetreat setting stops the human side whose turn it is from fleeing.
		if(Settings.dontRetreat && defenderFaction.isControledByPlayer && WorldTurnManager.currentFaction == defenderFaction)
			defenderCanFlee = false;
		if(Settings.dontRetreat && attackerFaction.isControledByPlayer && WorldTurnManager.currentFaction == attackerFaction)
			attackerCanFlee = false;

		do {
			// Each sorcerer may cast one spell per turn, then each caster unit may cast.
			// CleanSpellDamage moves the spell damage from the stats' hit points into the HP
			// pools.
			if(includeSpells) {
				BattleGlobal.abilityCaster = null;
				if(attackerFaction.IsSorcerer && AttackerSorcerer.battlemapMana > 0) {
					if(!Settings.dontUseMana || (Settings.dontUseMana && !attackerFaction.IsCurrentPlayer)) {
						AutoSpellcasting(AttackerSorcerer);
                        this.CleanSpellDamage();
                    }
				}
				if(defenderFaction.IsSorcerer && DefenderSorcerer.battlemapMana > 0) {
					if(!Settings.dontUseMana || (Settings.dontUseMana && !defenderFaction.IsCurrentPlayer)) {
						AutoSpellcasting(DefenderSorcerer);
						this.CleanSpellDamage();
                    }
				}
				foreach(var unit in allUnits.Where(uu => uu.HP > 0 && !uu.flee && uu.active && uu.unit.stats.remainingMana > 0 && uu.unit.stats.loadedTacticalSpells.Count > 0)) {
					this.CleanSpellDamage();
					unit.castSomething = false;
					UnitAutoSpellcasting(unit);
				}
			}
			// The filter is evaluated lazily, so a unit killed earlier in the same turn is skipped
			// when its turn comes.
			foreach(var attackersPool in allUnits.Where(uu => uu.HP > 0 && !uu.flee && uu.active)) {
				var attacker = attackersPool;
                // A unit that cast a damage spell this turn gives up its attack and is reset for
                // the next turn.
                if(attacker.castSomething) {
                    attacker.castSomething = false;
                    continue;
                }
				// Outside naval battles, only ranged units act in turns 0 and 1.
				if(!ships && turn < 2)
					if(!attacker.unit.stats.HasRanged)
						continue;

				// After the wall falls, attacking melee units sit out until the wallmelee
				// countdown reaches zero.
				if(DefendCityBattle && wall <= 0 && attacker.attacker && !attacker.unit.stats.HasRanged && wallmelee > 0)
					continue;
				AIAutoBattleUnit defender = null;
				List<AIAutoBattleUnit> victims = null;
				var thisMod = 1f;
				// While the wall stands, attacking siege units wear down the wall pool, and
				// attacking ranged units shoot defenders with a penalty. Defending ranged units
				// shoot the siege units first. Melee units on either side find no victims.
				if(DefendCityBattle && wall > 0) {
					if(attacker.attacker) {
						if(result.AttackerSiege.Contains(attacker) || (siegeOnly && !attacker.unit.stats.HasRanged)) {
							wall -= attacker.AvgDamage;
							if(wall <= 0)
								wallsBreached = true;
						} else if(attacker.unit.stats.HasRanged) {
							victims = result.AliveDefenders;
							thisMod -= AIConstants.Other.autoBattleConstants.wallAttackerRangedPenalty;
						}
					} else if(!attacker.attacker && attacker.unit.stats.HasRanged) {
						if(result.AttackerHasSiege)
							victims = result.AttackerSiege;
						else
							victims = result.AliveAttackers;
					}
				} else {
					victims = attacker.attacker ? result.AliveDefenders : result.AliveAttackers;
				}
				if(victims != null && victims.Count > 0) {
					// A probe attack keeps only the targets this unit could damage with melee,
					// magical ranged or normal ranged attacks. One of those is then picked at
					// random.
					victims = victims.Where(op =>
						D20CombatEngine.Attack(attacker.unit.stats, op.unit.stats, AttackType.MeleeNormal, false, false, 0,
							false, false, true, attacker.SquadCount, op.SquadCount).totalDamage > 0 ||
						D20CombatEngine.Attack(attacker.unit.stats, op.unit.stats, AttackType.RangedMagical, false, false, 0,
							false, false, true, attacker.SquadCount, op.SquadCount).totalDamage > 0 ||
						D20CombatEngine.Attack(attacker.unit.stats, op.unit.stats, AttackType.RangedNormal, false, false, 7,
							false, false, true, attacker.SquadCount, op.SquadCount).totalDamage > 0).ToList();
					if(victims.Count > 0)
						defender = victims[UnityEngine.Random.Range(0, victims.Count)];
				}
				if(defender != null) {
					// A flying target hit by a unit that cannot reach flyers reduces this unit's
					// damage by the flyer penalty.
					if(defender.unit.HasFlying && !attacker.unit.stats.CanHitFlyingUnits)
						thisMod -= AIConstants.Other.autoBattleConstants.flyerMeleePenalty;
					
					var attackerFirst = attacker.unit.stats.HasAbility(SpecialAbility.FirstStrike);
					var attackerNegateFirst = attacker.unit.stats.HasAbility(SpecialAbility.NegateFirstStrike);
					var defenderFirst = defender.unit.stats.HasAbility(SpecialAbility.FirstStrike);
					var defenderNegateFirst = defender.unit.stats.HasAbility(SpecialAbility.NegateFirstStrike);
					// A side strikes first only if it has first strike and the other side has
					// neither first strike nor its negation. When both have first strike, the
					// normal order applies.
					var attackerMoreFirst = (attackerFirst && !defenderNegateFirst && !defenderFirst);
					var defenderMoreFirst = (defenderFirst && !attackerNegateFirst && !attackerFirst);
					// A flying target hit by a unit that cannot reach flyers takes the thrown and
					// main attacks but does not strike back. Custom is recorded so no counter
					// follows.
					var defenderCantStrickBack = defender.unit.HasFlying && !attacker.unit.CanHitFlyingUnits;
					
					//first throw
					Attack(attacker, defender, true, attacker.SquadCount, defender.SquadCount, (attacker.attacker ? attackMod : defenseMod) * thisMod, attacker.attacker ? attackAdd : defenseAdd, false);
					AttackType atType = AttackType.Custom;
					if(attackerMoreFirst || defenderMoreFirst) {
						if(attackerMoreFirst) {
							// The attacker hits first, and the defender answers only if it
							// survived and the blow was a melee attack.
							atType = Attack(attacker, defender, false, attacker.SquadCount, defender.SquadCount, (attacker.attacker ? attackMod : defenseMod) * thisMod, attacker.attacker ? attackAdd : defenseAdd, false);
							if(defenderCantStrickBack)
								atType = AttackType.Custom;
							if(defender.HP > 0 && atType == AttackType.MeleeNormal)
								Attack(defender, attacker, false, attacker.SquadCount, defender.SquadCount, defender.attacker ? attackMod : defenseMod, defender.attacker ? attackAdd : defenseAdd, true);
						} else {
							// The defender strikes first as a counter, without the attacker's wall
							// or flyer penalty. The attacker swings only if it survived and the
							// defender's blow was melee.
							atType = Attack(defender, attacker, false, attacker.SquadCount, defender.SquadCount, defender.attacker ? attackMod : defenseMod, defender.attacker ? attackAdd : defenseAdd, true);
							if(attacker.HP > 0 && atType == AttackType.MeleeNormal)
								Attack(attacker, defender, false, attacker.SquadCount, defender.SquadCount, (attacker.attacker ? attackMod : defenseMod) * thisMod, attacker.attacker ? attackAdd : defenseAdd, false);
						}
					} else {
						// Squad counts are taken before the exchange, so both swings use the
						// counts from before the main hit.
						var aSq = attacker.SquadCount;
						var dSq = defender.SquadCount;
						atType = Attack(attacker, defender, false, aSq, dSq, (attacker.attacker ? attackMod : defenseMod) * thisMod, attacker.attacker ? attackAdd : defenseAdd, false);
						if(defenderCantStrickBack)
							atType = AttackType.Custom;
						if(atType == AttackType.MeleeNormal) {
							Attack(defender, attacker, false, aSq, dSq, defender.attacker ? attackMod : defenseMod, defender.attacker ? attackAdd : defenseAdd, true);
						}
					}
				}
				// The turn ends early as soon as either side is wiped out.
				if(result.AttackersIsDead || result.DefenderIsDead)
					break;
			}
			if(DefendCityBattle && wall <= 0 && wallmelee > 0)
				wallmelee--;
			if(fleeCou)
				fleeTurns--;
			// At turn 50 the attackers are made to flee. Random.Range with integers excludes its
			// upper bound, so the battle ends 1 to 3 turns later.
			if(turn == 50) {
				fleeCou = true;
				fleeTurns = UnityEngine.Random.Range(1, 4);
				foreach(var attacker in attackersUnits)
					attacker.flee = true;
			}
			
			if(!ships) {
				// From turn 2 onward, and only while no flight is already counting down, the
				// strength checks may start a retreat.
				if(!result.AttackersIsDead && !result.DefenderIsDead && !fleeCou && turn > 1) {
					// Attackers without siege units facing a standing wall retreat when their
					// strength is under three times the defenders'.
					if(attackerCanFlee && DefendCityBattle && wall > 0 && !result.AttackerHasSiege &&
						(result.AttackerStrength(false, true) < result.DefenderStrength(true, false) * 3)) {
						fleeCou = true;
						fleeTurns = UnityEngine.Random.Range(1, 4);
						foreach(var attacker in attackersUnits)
							attacker.flee = true;
					} else if(!DefendCityBattle || (DefendCityBattle && wallsBreached)) {
						// In the open, or after a breach, a side three times weaker flees if
						// allowed. For example, attacker 40 against defender 12 gives 40 > 36, so
						// the defenders flee. Units that already escaped are left alone unless
						// their faction is taking its turn.
						float attS = result.AttackerStrength(true, false);
						float defS = result.DefenderStrength(true, false);
						if(attS > 3 * defS) {
							if(defenderCanFlee) {
								fleeCou = true;
								fleeTurns = UnityEngine.Random.Range(1, 4);
								foreach(var d in defendersUnits) {
									if(defenderFaction != WorldTurnManager.currentFaction && d.unit.escaped)
										continue;
									d.flee = true;
								}
							}
						}
						if(defS > 3 * attS){
							if(attackerCanFlee) {
								fleeCou = true;
								fleeTurns = UnityEngine.Random.Range(1, 4);
								foreach(var d in attackersUnits) {
									if(attackerFaction != WorldTurnManager.currentFaction && d.unit.escaped)
										continue;
									d.flee = true;
								}
							}
						}
					}
				}
			}
			// The battle stops when a flight countdown runs out, and naval battles stop after two
			// turns.
			turn++;
			if(fleeCou && fleeTurns <= 0)
				break;
			if(ships && turn == 2)
				break;
		} while(!result.AttackersIsDead && !result.DefenderIsDead);
		// Unspent mana goes back to crystals, and the battle flag is restored even when an outer
		// battle had it set.
		if(includeSpells && !wasBattleNow)
			RestoreAutoMana();
		BattleGlobal.isBattleNow = wasBattleNow;
	}
	/// <summary>
	/// A thrown pass uses only MeleeThrown. Otherwise normal ranged is preferred over magical
	/// ranged, and melee is used only without either. The returned type is Custom when no attack
	/// applied, and callers use the type to decide on counters.
	/// </summary>
	AttackType Attack(AIAutoBattleUnit attacker, AIAutoBattleUnit defender, bool thrown, int aSQ, int dSQ, float mod, int add, bool counter) {
		AttackType type = AttackType.Custom;
		int dmg = 0;
		if(thrown) {
			if(attacker.unit.stats.HasAttacks(AttackType.MeleeThrown)) {
				dmg += D20CombatEngine.Attack(attacker.unit.stats, defender.unit.stats, AttackType.MeleeThrown, false, false, 7, false, counter, false, aSQ, dSQ).totalDamage;
				type = AttackType.MeleeThrown;
			}
		} else {
			if(attacker.unit.stats.HasAttacks(AttackType.RangedNormal) || attacker.unit.stats.HasAttacks(AttackType.RangedMagical)) {
				if(attacker.unit.stats.HasAttacks(AttackType.RangedNormal)) {
					dmg += D20CombatEngine.Attack(attacker.unit.stats, defender.unit.stats, AttackType.RangedNormal, false, false, 7, false, counter, false, aSQ, dSQ).totalDamage;
					type = AttackType.RangedNormal;
				} else if(attacker.unit.stats.HasAttacks(AttackType.RangedMagical)) {
					dmg += D20CombatEngine.Attack(attacker.unit.stats, defender.unit.stats, AttackType.RangedMagical, false, false, 7, false, counter, false, aSQ, dSQ).totalDamage;
					type = AttackType.RangedMagical;
				}
			} else {
				if(attacker.unit.stats.HasAttacks(AttackType.MeleeNormal)) {
					dmg += D20CombatEngine.Attack(attacker.unit.stats, defender.unit.stats, AttackType.MeleeNormal, false, false, 7, false, counter, false, aSQ, dSQ).totalDamage;
					type = AttackType.MeleeNormal;
				}
			}
		}
		// Damage is round(dmg * mod) plus Random.Range(0, add) times the current squads, and the
		// upper bound is exclusive. For example, dmg 13 with mod 0.75 gives 10, and add 3 with 4
		// squads adds 0, 4 or 8. With add 0 the bonus is 0.
		defender.HP -= (Mathf.RoundToInt(dmg * mod) + UnityEngine.Random.Range(0, add) * attacker.SquadCount);
		return type;
	}
	/// <summary>
	/// Each wrapper resets its own state; the lists and the grid placement are kept.
	/// </summary>
	public void Reset() {
		foreach(var autoUnit in allUnits)
			autoUnit.Reset();
	}

	#region Autospell
	/// <summary>
	/// The roll runs from -100 to 99. With a slider of 30, rolls up to 30 cast a damage spell and
	/// higher rolls an enchantment. With a slider of -40, rolls of -40 or more cast an enchantment.
	/// Custom battles use 0, which is close to even.
	/// </summary>
	public void AutoSpellcasting(WorldSorcererLord lord) {
		int val = UnityEngine.Random.Range(-100, 100);
		float sliderVal = (BattleGlobal.isCustomBattle) ? 0 : lord.AIStats.BaseSliders[AIBaseSliderType.ENCHANTMENTS_INSTANTS].value;
		if(sliderVal < 0) {
			if(val >= sliderVal) {
				EnchantmentSpellcasting(lord);
			} else {
				DamageSpellcasting(lord);
			}
		} else {
			if(val <= sliderVal) {
				DamageSpellcasting(lord);
			} else {
				EnchantmentSpellcasting(lord);
			}
		}
	}
    /// <summary>
    /// A coin flip sets the order, and both kinds of spell are tried. Only a successful damage
    /// spell sets castSomething.
    /// </summary>
    public void UnitAutoSpellcasting(AIAutoBattleUnit u) {
        if(UnityEngine.Random.Range(0, 100) < 50) {
            BattleGlobal.abilityCaster = null;
            UnitEnchantmentSpellcasting(u);
            UnitDamageSpellcasting(u);
        } else {
            BattleGlobal.abilityCaster = null;
            UnitDamageSpellcasting(u);
            UnitEnchantmentSpellcasting(u);
        }
    }
    /// <summary>
    /// Spells lower the stats' hit points, and this moves that loss into the HP pool. For example,
    /// with initHP 20, stats at 14 and HP 30, HP becomes 24 and the stats return to 20. With HP 5
    /// instead, HP becomes -1 and the stats stay at 14.
    /// </summary>
    public void CleanSpellDamage() {
        for(int i = allUnits.Count - 1; i >= 0; i--) {
            var hpd = allUnits[i].initHP - allUnits[i].unit.stats.hitPoints;
            if(allUnits[i].HP - hpd <= 0) {
                allUnits[i].HP -= hpd;
            } else {
                allUnits[i].HP -= hpd;
                allUnits[i].unit.stats.hitPoints = allUnits[i].initHP;
            }
        }
    }

	public void EnchantmentSpellcasting(WorldSorcererLord lord) {
		// Only affordable spells tagged AutoCombat and Enchant are considered.
		List<TacticalSpell> all = lord.tacticalSpellbook.Values.Where(a =>
			a.descriptors.Contains(descriptorType.AutoCombat) && 
			a.descriptors.Contains(descriptorType.Enchant) && 
			a.ModifiedCastingCost <= lord.battlemapMana).ToList();
		bool success = false;
		AIAutoBattleUnit target = null;
		TacticalSpell tSpell = null;
		int failsafe = 0;

        // The failsafe counts steps of both loops together, so at most 50 attempts are made.
        // Targets are copied from all units, including dead and inactive ones.
        while(!success && all.Count > 0 && failsafe < 50) {
			List<AIAutoBattleUnit> targets = new List<AIAutoBattleUnit>(allUnits);
			failsafe++;
			all.Shuffle();
			tSpell = all[0];
			while(!success && failsafe < 50 && targets.Count > 0) {
				targets.Shuffle();
				target = targets[0];
				targets.RemoveAt(0);
				if(target.unit.template.AITypes.Contains(AIUnitType.RANGED) || target.unit.template.AITypes.Contains(AIUnitType.SIEGE)) {
					// The character value decides who may be targeted: 0 or below for enemies, 0
					// or above for the caster's own units, so 0 allows both. The spell's
					// effectiveness for the target's role must be at least 0.5.
					if(tSpell.rangedEffectiveness >= 0.5f && ((tSpell.character <= 0 && target.army.faction != lord) || (tSpell.character >= 0 && target.army.faction == lord))){
						success = true;
						break;
					}
				} else if(target.unit.template.AITypes.Contains(AIUnitType.MELEE)) {
					if(tSpell.meleeEffectiveness >= 0.5f && ((tSpell.character <= 0 && target.army.faction != lord) || (tSpell.character >= 0 && target.army.faction == lord))) {
						success = true;
						break;
					}
				} else if(target.unit.template.AITypes.Contains(AIUnitType.CITIES) || target.unit.template.AITypes.Contains(AIUnitType.ROADS)) {
					if(tSpell.supportEffectiveness >= 0.5f && ((tSpell.character <= 0 && target.army.faction != lord) || (tSpell.character >= 0 && target.army.faction == lord))) {
						success = true;
						break;
					}
				}
				failsafe++;
			}
			failsafe++;
		}
		if(success)
			tSpell.AutoCast(target.bUnit.position.Tile, lord);
	}

	/// <summary>
	/// A target is accepted when the estimated spell damage is positive on an enemy or negative on
	/// one of the caster's own units.
	/// </summary>
	public void DamageSpellcasting(WorldSorcererLord lord) {
		List<TacticalSpell> all = lord.tacticalSpellbook.Values.Where(a =>
			a.descriptors.Contains(descriptorType.AutoCombat) &&
			a.descriptors.Contains(descriptorType.Damage) &&
			a.ModifiedCastingCost <= lord.battlemapMana).ToList();
		bool success = false;
		AIAutoBattleUnit target = null;
		TacticalSpell tSpell = null;
		int failsafe = 0;
		while(!success && all.Count > 0 && failsafe < 50) {
			List<AIAutoBattleUnit> targets = new List<AIAutoBattleUnit>(allUnits);
			failsafe++;
			all.Shuffle();
			tSpell = all[0];
			while(!success && failsafe < 50 && targets.Count > 0) {
				targets.Shuffle();
				target = targets[0];
				targets.RemoveAt(0);
				float val = BattleAI.GetSpellDamageAgainstTarget(target.unit.stats, tSpell);
				if(val > 0 && target.army.faction != lord)
					success = true;
				if(val < 0 && target.army.faction == lord)
					success = true;
				failsafe++;
			}
			failsafe++;
		}
		if(success) {
			tSpell.AutoCast(target.bUnit.position.Tile, lord);
		} 
	}
    /// <summary>
    /// Same search as the lord version, but over the unit's loaded spells that exclude Damage and
    /// AIIgnore, with at most 15 outer tries. While casting, the unit's BattleUnit is set as
    /// abilityCaster and no lord is passed; the field is cleared afterwards.
    /// </summary>
    public void UnitEnchantmentSpellcasting(AIAutoBattleUnit unit) {
        BattleGlobal.abilityCaster = null;
        List<TacticalSpell> all = unit.unit.stats.loadedTacticalSpells.Where(a =>
            a.ModifiedCastingCost <= unit.unit.stats.remainingMana &&
            !a.descriptors.Contains(descriptorType.Damage) &&
            !a.descriptors.Contains(descriptorType.AIIgnore) &&
            a.descriptors.Contains(descriptorType.AutoCombat)).ToList();
        WorldFaction faction = unit.unit.army.faction;
        all.Shuffle();
        bool success = false;
        AIAutoBattleUnit target = null;
        TacticalSpell tSpell = null;
        int failsafe = 0;
        while(!success && all.Count > 0 && failsafe < 15) {
            List<AIAutoBattleUnit> targets = new List<AIAutoBattleUnit>(allUnits);
            failsafe++;
            all.Shuffle();
            tSpell = all[0];
            while(!success && failsafe < 50 && targets.Count > 0) {
                targets.Shuffle();
                target = targets[0];
                targets.RemoveAt(0);
                if(target.unit.template.AITypes.Contains(AIUnitType.RANGED) || target.unit.template.AITypes.Contains(AIUnitType.SIEGE)) {
                    if(tSpell.rangedEffectiveness >= 0.5f && ((tSpell.character <= 0 && target.army.faction != faction) || (tSpell.character >= 0 && target.army.faction == faction))) {
                        success = true;
                        break;
                    }
                } else if(target.unit.template.AITypes.Contains(AIUnitType.MELEE)) {
                    if(tSpell.meleeEffectiveness >= 0.5f && ((tSpell.character <= 0 && target.army.faction != faction) || (tSpell.character >= 0 && target.army.faction == faction))) {
                        success = true;
                        break;
                    }
                } else if(target.unit.template.AITypes.Contains(AIUnitType.CITIES) || target.unit.template.AITypes.Contains(AIUnitType.ROADS)) {
                    if(tSpell.supportEffectiveness >= 0.5f && ((tSpell.character <= 0 && target.army.faction != faction) || (tSpell.character >= 0 && target.army.faction == faction))) {
                        success = true;
                        break;
                    }
                }
                failsafe++;
            }
            failsafe++;
        }
        if(success) {
            BattleGlobal.abilityCaster = unit.bUnit;
            tSpell.AutoCast(target.bUnit.position.Tile, null);
        }
        BattleGlobal.abilityCaster = null;
    }
    /// <summary>
    /// Mirrors the lord's damage search using the unit's own mana and loaded spells, skipping
    /// AIIgnore. A successful cast costs the unit its attack this turn through castSomething.
    /// </summary>
    public void UnitDamageSpellcasting(AIAutoBattleUnit unit) {
        BattleGlobal.abilityCaster = null;
        var all = unit.unit.stats.loadedTacticalSpells.Where(a =>
            a.descriptors.Contains(descriptorType.Damage) &&
            !a.descriptors.Contains(descriptorType.AIIgnore) &&
            a.descriptors.Contains(descriptorType.AutoCombat) &&
            !(a.ModifiedCastingCost > unit.unit.stats.remainingMana)).ToList();
        bool success = false;
        AIAutoBattleUnit target = null;
        TacticalSpell tSpell = null;
        WorldFaction faction = unit.unit.army.faction;
        int failsafe = 0;
        while(!success && all.Count > 0 && failsafe < 15) {
            List<AIAutoBattleUnit> targets = new List<AIAutoBattleUnit>(allUnits);
            failsafe++;
            all.Shuffle();
            tSpell = all[0];
            while(!success && failsafe < 50 && targets.Count > 0) {
                targets.Shuffle();
                target = targets[0];
                targets.RemoveAt(0);
                float val = BattleAI.GetSpellDamageAgainstTarget(target.unit.stats, tSpell);
                if(val > 0 && target.army.faction != faction)
                    success = true;
                if(val < 0 && target.army.faction == faction)
                    success = true;
                failsafe++;
            }
            failsafe++;
        }
        if(success) {
            BattleGlobal.abilityCaster = unit.bUnit;
            unit.castSomething = true;
            tSpell.AutoCast(target.bUnit.position.Tile, null);
        }
        BattleGlobal.abilityCaster = null;
    }
	#endregion
}
