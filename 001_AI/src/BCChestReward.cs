	/// <summary>
	/// Holds one chest drop. AddRewardToQueue appends it to BattleGlobal.chestRewards, and
	/// ReceiveReward later credits the player faction, cast to WorldSorcererLord, with either gold
	/// or a scroll.
	/// </summary>
	public class BCChestReward
	{
		public ChestRewardEnum dropType;
		public int dropChance;
		public int rewardValue;
		public bool toReceive;

		public void AddRewardToQueue()
		{
			BattleGlobal.chestRewards.Add(this);
		}
			
		public void ReceiveReward()
		{
			switch (dropType)
			{
				case ChestRewardEnum.gold:
					(BattleTurnControl.playerFaction as WorldSorcererLord).Gold += rewardValue;
					break;
				// For scrolls, rewardValue is the dictionary key, and each receipt adds one to
				// that key's count.
				case ChestRewardEnum.scroll:
					if ((BattleTurnControl.playerFaction as WorldSorcererLord).scrolls.ContainsKey(rewardValue))
					{
						(BattleTurnControl.playerFaction as WorldSorcererLord).scrolls[rewardValue]++;
					}
					else
					{
						(BattleTurnControl.playerFaction as WorldSorcererLord).scrolls[rewardValue] = 1;
					}
					break;
			}
		}
	}
