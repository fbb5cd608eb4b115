/*
 * Holds the result of finishing a quest: status and card values from before and after, rewards
 * grouped by source, drops, opened buildings and achievements. Param extends the deck list result.
 * It turns the raw boostType, campaignBoostKey and restBonusAdditionalPercentage ints into boost
 * checks for experience, money and soul. The static URL picks the completion endpoint from the
 * coop and crusade flags of CoopManager and InGameManager.
 */
using System;
using System.Collections.Generic;

public class QuestCompleteModel : BaseModel
{
	/// <summary>
	/// Values mirror the raw boostType int. 0 means no item boost. 1 to 3 each boost a single
	/// resource. 4 and 5 count for all three resources in the IsBoosted checks.
	/// </summary>
	public enum ItemBoostTypeIndex
	{
		TYPE_0,
		TYPE_1_EXP,
		TYPE_1_MONEY,
		TYPE_1_SOUL,
		TYPE_2,
		TYPE_3
	}

	/// <summary>
	/// Only 0, 1 and 6 are named; any other campaignBoostKey still casts to this type but matches
	/// no named case.
	/// </summary>
	public enum CampaignBoosTypeIndex
	{
		NONE,
		TYPE1,
		TYPE6 = 6
	}

	/// <summary>
	/// Numbered from 1, like the present type codes up to Sum, but Elite here is 12 rather than
	/// 100.
	/// </summary>
	public enum RewardTypeIndex
	{
		Card = 1,
		Gold,
		Eather,
		Mate,
		Crystal,
		Weapon,
		Building,
		Item,
		Soul,
		Exp,
		Sum,
		Elite
	}

	public QuestCompleteModel.Param result = new QuestCompleteModel.Param();

	[Serializable]
	public class Param : DeckAllListModel.Param
	{
		public int boostType;

		public int campaignBoostKey;

		public bool ballotFlag;

		public int followNum;

		/// <summary>
		/// Any value above 0 sets isRestBonus, which makes all three per-resource boost checks true
		/// whatever the other keys hold.
		/// </summary>
		public int restBonusAdditionalPercentage;

		public QuestCompleteModel.UserStatus userStatus = new QuestCompleteModel.UserStatus();

		public List<QuestCompleteModel.UserCard> userCards = new List<QuestCompleteModel.UserCard>();

		public QuestCompleteModel.ResultReward retRewards = new QuestCompleteModel.ResultReward();

		public List<BuildingCompleteModel.OpenBuilding> openBuildList = new List<BuildingCompleteModel.OpenBuilding>();

		public List<AchievementModel.Param> achievements = new List<AchievementModel.Param>();

		public List<string> messages = new List<string>();

		public bool isRestBonus
		{
			get
			{
				return this.restBonusAdditionalPercentage > 0;
			}
		}

		/// <summary>
		/// Returns the same messages list instance, not a copy.
		/// </summary>
		public List<string> endingDialogs
		{
			get
			{
				return this.messages;
			}
		}

		public QuestCompleteModel.ItemBoostTypeIndex ItemBoostType
		{
			get
			{
				return (QuestCompleteModel.ItemBoostTypeIndex)this.boostType;
			}
			set
			{
				this.boostType = (int)value;
			}
		}

		/// <summary>
		/// Any positive boostType counts, even one beyond the named values; zero or a negative
		/// value does not.
		/// </summary>
		public bool IsItemBoosted()
		{
			return 0 < this.boostType;
		}

		public QuestCompleteModel.CampaignBoosTypeIndex CampaignBoostType
		{
			get
			{
				return (QuestCompleteModel.CampaignBoosTypeIndex)this.campaignBoostKey;
			}
			set
			{
				this.campaignBoostKey = (int)value;
			}
		}

		/// <summary>
		/// True for any nonzero key, even one with no named case. Key 3 makes this true, yet it
		/// adds nothing to the per-resource checks.
		/// </summary>
		public bool IsCampaignBoosted()
		{
			return 0 != this.campaignBoostKey;
		}

		public bool IsCampaignBoosted(QuestCompleteModel.CampaignBoosTypeIndex index)
		{
			return (int)index == this.campaignBoostKey;
		}

		/// <summary>
		/// Leaves out the rest bonus, unlike IsBoostedExp, IsBoostedMoney and IsBoostedSoul. A rest
		/// bonus alone therefore gives false here.
		/// </summary>
		public bool IsBoosted()
		{
			return this.IsItemBoosted() || this.IsCampaignBoosted();
		}

		/// <summary>
		/// Checks the rest bonus first, then the item boost, then the campaign boost. Example:
		/// boostType 2 with no campaign key and no rest bonus gives false here, but true from
		/// IsBoostedMoney.
		/// </summary>
		public bool IsBoostedExp()
		{
			if (this.isRestBonus)
			{
				return true;
			}
			switch (this.ItemBoostType)
			{
			case QuestCompleteModel.ItemBoostTypeIndex.TYPE_1_EXP:
			case QuestCompleteModel.ItemBoostTypeIndex.TYPE_2:
			case QuestCompleteModel.ItemBoostTypeIndex.TYPE_3:
				return true;
			}
			switch (this.CampaignBoostType)
			{
			case QuestCompleteModel.CampaignBoosTypeIndex.TYPE1:
			case QuestCompleteModel.CampaignBoosTypeIndex.TYPE6:
				return true;
			}
			return false;
		}

		/// <summary>
		/// Same order as IsBoostedExp, with TYPE_1_MONEY as the single-resource item boost.
		/// </summary>
		public bool IsBoostedMoney()
		{
			if (this.isRestBonus)
			{
				return true;
			}
			switch (this.ItemBoostType)
			{
			case QuestCompleteModel.ItemBoostTypeIndex.TYPE_1_MONEY:
			case QuestCompleteModel.ItemBoostTypeIndex.TYPE_2:
			case QuestCompleteModel.ItemBoostTypeIndex.TYPE_3:
				return true;
			}
			switch (this.CampaignBoostType)
			{
			case QuestCompleteModel.CampaignBoosTypeIndex.TYPE1:
			case QuestCompleteModel.CampaignBoosTypeIndex.TYPE6:
				return true;
			}
			return false;
		}

		/// <summary>
		/// Same order again, with TYPE_1_SOUL as the single-resource item boost.
		/// </summary>
		public bool IsBoostedSoul()
		{
			if (this.isRestBonus)
			{
				return true;
			}
			switch (this.ItemBoostType)
			{
			case QuestCompleteModel.ItemBoostTypeIndex.TYPE_1_SOUL:
			case QuestCompleteModel.ItemBoostTypeIndex.TYPE_2:
			case QuestCompleteModel.ItemBoostTypeIndex.TYPE_3:
				return true;
			}
			switch (this.CampaignBoostType)
			{
			case QuestCompleteModel.CampaignBoosTypeIndex.TYPE1:
			case QuestCompleteModel.CampaignBoosTypeIndex.TYPE6:
				return true;
			}
			return false;
		}
	}

	/// <summary>
	/// ExpInfo, LoveInfo and BpInfo share a prev, next and level layout for the exp, love and bp
	/// values.
	/// </summary>
	[Serializable]
	public class ExpInfo
	{
		public int expPrev;

		public int expNext;

		public int level;
	}

	[Serializable]
	public class LoveInfo
	{
		public int lovePrev;

		public int loveNext;

		public int loveLevel;
	}

	[Serializable]
	public class BpInfo
	{
		public int bpPrev;

		public int bpNext;

		public int bpLevel;

		public string bpName;
	}

	/// <summary>
	/// Holds status snapshots from before and after the quest, plus the exp and bp info lists.
	/// </summary>
	[Serializable]
	public class UserStatus
	{
		public UserStatusModel.Param before = new UserStatusModel.Param();

		public UserStatusModel.Param after = new UserStatusModel.Param();

		public List<QuestCompleteModel.ExpInfo> expInfos = new List<QuestCompleteModel.ExpInfo>();

		public List<QuestCompleteModel.BpInfo> bpInfos = new List<QuestCompleteModel.BpInfo>();
	}

	/// <summary>
	/// Per-card stats from before and after, tied to a card by the ucId string in Info, with exp
	/// and love info lists.
	/// </summary>
	[Serializable]
	public class UserCard
	{
		public class Info
		{
			public int love;

			public int loveLevel;

			public int lovePrev;

			public int loveNext;

			public int level;

			public int exp;

			public int hp;

			public int sp;

			public int atk;

			public int def;

			public int hit;

			public int agi;

			public string ucId = string.Empty;
		}

		public QuestCompleteModel.UserCard.Info before = new QuestCompleteModel.UserCard.Info();

		public QuestCompleteModel.UserCard.Info after = new QuestCompleteModel.UserCard.Info();

		public List<QuestCompleteModel.ExpInfo> expInfos = new List<QuestCompleteModel.ExpInfo>();

		public List<QuestCompleteModel.LoveInfo> loveInfos = new List<QuestCompleteModel.LoveInfo>();
	}

	/// <summary>
	/// Groups rewards by source. Every field starts as a new object, so a fresh instance has no
	/// null reward groups.
	/// </summary>
	[Serializable]
	public class ResultReward
	{
		public QuestCompleteModel.SubMissionReward subMissionRewards = new QuestCompleteModel.SubMissionReward();

		public QuestCompleteModel.RewardInfo questRewards = new QuestCompleteModel.RewardInfo();

		public QuestCompleteModel.RewardInfo areaRewards = new QuestCompleteModel.RewardInfo();

		public QuestCompleteModel.RewardInfo firstMatchingRewards = new QuestCompleteModel.RewardInfo();

		public QuestCompleteModel.RewardInfo subMissionAllClearRewards = new QuestCompleteModel.RewardInfo();

		public QuestCompleteModel.RewardInfo multiplayRewards = new QuestCompleteModel.RewardInfo();

		public QuestCompleteModel.Drop drops = new QuestCompleteModel.Drop();

		public QuestCompleteModel.TimeAttackRewards timeAttackRewards = new QuestCompleteModel.TimeAttackRewards();

		public QuestCompleteModel.GuildRankingReward guildRankingRewards = new QuestCompleteModel.GuildRankingReward();

		public QuestCompleteModel.CrusadeReward crusadeRewards = new QuestCompleteModel.CrusadeReward();

		public QuestCompleteModel.EliteRankingReward eliteRankingRewards = new QuestCompleteModel.EliteRankingReward();
	}

	[Serializable]
	public class RewardInfo
	{
		public List<CardModel.Param> getCards = new List<CardModel.Param>();

		public List<WeaponModel.Param> getWeapons = new List<WeaponModel.Param>();

		public List<BuildingModel.Param> getOrnaments = new List<BuildingModel.Param>();

		public List<ItemModel.Param> getItems = new List<ItemModel.Param>();

		public int getMoney;

		public int getAether;

		public int getCrystal;

		public int getElite;

		/// <summary>
		/// True when any currency amount is positive or any reward list is non-empty; negative
		/// amounts count as nothing. Example: only getElite 5 gives true.
		/// </summary>
		public bool IsValid
		{
			get
			{
				return 0 < this.getMoney || 0 < this.getAether || 0 < this.getCrystal || 0 < this.getElite || 0 < this.getCards.Count || 0 < this.getWeapons.Count || 0 < this.getOrnaments.Count || 0 < this.getItems.Count;
			}
		}
	}

	/// <summary>
	/// Adds the slots of cleared sub-missions on top of the ordinary reward fields.
	/// </summary>
	[Serializable]
	public class SubMissionReward : QuestCompleteModel.RewardInfo
	{
		[Serializable]
		public class ClearIds
		{
			[Serializable]
			public class Info
			{
				/// <summary>
				/// -1 marks an empty slot, and IsValid treats any id of 0 or more as a real entry.
				/// </summary>
				public int id = -1;

				public int rewardType;

				public int rewardId;

				public int rewardNum;

				public int beforeStatus;

				public bool IsValid
				{
					get
					{
						return 0 <= this.id;
					}
				}

				public QuestCompleteModel.RewardTypeIndex RewardType
				{
					get
					{
						return (QuestCompleteModel.RewardTypeIndex)this.rewardType;
					}
					set
					{
						this.rewardType = (int)value;
					}
				}
			}

			public QuestCompleteModel.SubMissionReward.ClearIds.Info idx1 = new QuestCompleteModel.SubMissionReward.ClearIds.Info();

			public QuestCompleteModel.SubMissionReward.ClearIds.Info idx2 = new QuestCompleteModel.SubMissionReward.ClearIds.Info();

			public QuestCompleteModel.SubMissionReward.ClearIds.Info idx3 = new QuestCompleteModel.SubMissionReward.ClearIds.Info();

			public QuestCompleteModel.SubMissionReward.ClearIds.Info idx4 = new QuestCompleteModel.SubMissionReward.ClearIds.Info();
		}

		public QuestCompleteModel.SubMissionReward.ClearIds clearIds = new QuestCompleteModel.SubMissionReward.ClearIds();

		/// <summary>
		/// True once any of the first three slots holds an id; idx4 is not read here.
		/// </summary>
		public bool IsSubMissionClear
		{
			get
			{
				return this.clearIds.idx1.IsValid || this.clearIds.idx2.IsValid || this.clearIds.idx3.IsValid;
			}
		}

		/// <summary>
		/// Depends on idx4 alone; the first three slots do not affect it.
		/// </summary>
		public bool IsSubMissionComplete
		{
			get
			{
				return this.clearIds.idx4.IsValid;
			}
		}
	}

	/// <summary>
	/// Holds ids only, with items and ornaments as ints and cards and weapons as strings, unlike
	/// RewardInfo, which carries full params.
	/// </summary>
	[Serializable]
	public class Drop
	{
		public List<int> getItems = new List<int>();

		public List<string> getCards = new List<string>();

		public List<string> getWeapons = new List<string>();

		public List<int> getOrnaments = new List<int>();
	}

	[Serializable]
	public class TimeAttackRewards
	{
		/// <summary>
		/// Grades rise from G at 0 to SSS at 9. getTimeAttackGrade casts timeAttackGrade directly,
		/// so 7 reads as S and out-of-range values give unnamed enum values.
		/// </summary>
		public enum TimeAttackGrade
		{
			G,
			F,
			E,
			D,
			C,
			B,
			A,
			S,
			SS,
			SSS
		}

		[Serializable]
		public class Rewards
		{
			public int getMoney;

			public int getAether;

			public List<int> getItems = new List<int>();

			public List<string> getCards = new List<string>();

			public List<string> getWeapons = new List<string>();

			public List<int> getOrnaments = new List<int>();
		}

		public int restTime;

		public int timeAttackGrade;

		/// <summary>
		/// Kept as an int, and IsNewRecord also returns it as an int, not a bool.
		/// </summary>
		public int isNewRecord;

		public QuestCompleteModel.TimeAttackRewards.Rewards rewards = new QuestCompleteModel.TimeAttackRewards.Rewards();

		public int getRestTime
		{
			get
			{
				return this.restTime;
			}
		}

		public QuestCompleteModel.TimeAttackRewards.TimeAttackGrade getTimeAttackGrade
		{
			get
			{
				return (QuestCompleteModel.TimeAttackRewards.TimeAttackGrade)this.timeAttackGrade;
			}
		}

		public int IsNewRecord
		{
			get
			{
				return this.isNewRecord;
			}
		}
	}

	[Serializable]
	public class GuildRankingReward
	{
		public int beforePoint;

		public int afterPoint;

		public List<QuestCompleteModel.RewardInfo> totalGuildRankingRewards = new List<QuestCompleteModel.RewardInfo>();

		public List<int> rewardsPoints = new List<int>();

		public GuildRankingListModel.Param.NextTotalReward nextTotalReward = new GuildRankingListModel.Param.NextTotalReward();
	}

	/// <summary>
	/// Tracks point and floor values before and after, with separate reward lists for floors and
	/// for points.
	/// </summary>
	[Serializable]
	public class CrusadeReward
	{
		public int beforePoint;

		public int afterPoint;

		public int beforeFloor;

		public int afterFloor;

		public List<QuestCompleteModel.RewardInfo> floorRewards = new List<QuestCompleteModel.RewardInfo>();

		public List<QuestCompleteModel.RewardInfo> pointRewards = new List<QuestCompleteModel.RewardInfo>();

		public CrusadeRewardItem nextPointReward = new CrusadeRewardItem();
	}

	[Serializable]
	public class EliteRankingReward
	{
		public int beforePoint;

		public int afterPoint;
	}

	/// <summary>
	/// Coop is checked before crusade, so a session flagged as both gets the coop endpoint.
	/// Otherwise the quest endpoint is used. The flags are read again on every access.
	/// </summary>
	public static string URL
	{
		get
		{
			if (Singleton<CoopManager>.I.IsCoop)
			{
				return "ajax/coop/complete";
			}
			if (Singleton<InGameManager>.I.IsCrusade)
			{
				return "ajax/crusade/complete";
			}
			return "ajax/quest/complete";
		}
	}
}
