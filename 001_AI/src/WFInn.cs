/*
 * Keeps a stock of heroes, mercenaries and items and hands it to the tavern screen when a player's
 * army visits. Stock is filled on Awake. Whenever stockRefeshMaxDelay counts down to zero, the
 * stock is cleared and refilled and the countdown is reset to 15 turns.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class WFInn : WorldFeature
{
	public override void Awake()
	{
		base.Awake();
		this.Resupply();
	}

	public override void OnTurnEnd()
	{
		this.stockRefeshMaxDelay -= 1f;
		if (this.stockRefeshMaxDelay <= 0f)
		{
			this.ClearAll();
			this.Resupply();
			this.stockRefeshMaxDelay = 15f;
		}
	}

	public void Resupply()
	{
		// There are two passes, and each has a 15% chance of a hero and a 40% chance of a
		// mercenary (Range(0,100) yields 0 to 99). Every pass also adds one item, so each resupply
		// adds exactly two items.
		for (int i = 0; i < 2; i++)
		{
			if (UnityEngine.Random.Range(0, 100) < 15)
			{
				this.AddNewHero();
			}
			if (UnityEngine.Random.Range(0, 100) < 40)
			{
				this.AddNewMercenary();
			}
			this.AddNewItem();
		}
	}

	public void AddNewHero()
	{
		WorldUnitTemplate randomHeroNoType = WorldGlobal.heroesManager.GetRandomHeroNoType(-1, -1);
		if (randomHeroNoType != null)
		{
			this.heroes.Add(randomHeroNoType);
		}
	}

	public void AddNewMercenary()
	{
		WorldUnitTemplate worldUnitTemplate = WorldGlobal.heroesManager.GetRandomMercenary();
		if (worldUnitTemplate != null)
		{
			this.mercenaries.Add(worldUnitTemplate);
		}
	}

	public void AddNewItem()
	{
		this.items.Add(ItemManager.CreateRandomItem(WorldItemType.RPG_INN, -1));
	}

	public void ClearAll()
	{
		// Heroes are passed back to the heroes manager by id before the list is cleared.
		foreach (WorldUnitTemplate worldUnitTemplate in this.heroes)
		{
			WorldGlobal.heroesManager.RestoreHero(worldUnitTemplate.id);
		}
		this.heroes.Clear();
		this.mercenaries.Clear();
		this.items.Clear();
	}

	public override IEnumerator InteractWith(WorldArmyData army2)
	{
		// Only player-controlled armies open the tavern; the client fields record who is shopping.
		if (army2.faction.isControledByPlayer)
		{
			this.currentClient = (army2.faction as WorldSorcererLord);
			this.currentClientArmy = army2;
			WorldGUI.tavern.PrepareTavern(army2, this);
		}
		yield break;
	}

	public override void SpawnCustomReward()
	{
		SpecialFeatureReward specialReward = WorldGUI.featureInfo.SpawnSpecialReward();
		specialReward.text = Localization.Localize("fi_WFInnReward");
	}

	[ContextMenu("Restock")]
	public void Restock()
	{
		this.ClearAll();
		this.AddNewItem();
		this.AddNewItem();
		this.AddNewMercenary();
		this.AddNewHero();
	}

	public float stockRefeshMaxDelay;

	public WorldSorcererLord currentClient;

	public WorldArmyData currentClientArmy;

	public List<WorldUnitTemplate> heroes = new List<WorldUnitTemplate>();

	public List<WorldUnitTemplate> mercenaries = new List<WorldUnitTemplate>();

	public List<Item> items = new List<Item>();
}
