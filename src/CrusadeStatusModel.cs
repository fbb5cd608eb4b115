using System;
using System.Collections.Generic;

/// <summary>
/// The crusade event as the player sees it: the event's times and floors, the player's progress,
/// the boss and its parts, the SP regen rates by section and the floor rewards.
/// </summary>
[Serializable]
public class CrusadeStatusModel
{
	[Serializable]
	public class EventInfo
	{
		/// <summary>お知らせ (空: なし)</summary>
		public string infoMessage = string.Empty;
		/// <summary>リセットできるようになる時刻 (UNIX秒)</summary>
		public int resetTime;
		/// <summary>イベント終了時刻 (UNIX秒)</summary>
		public int endTime;

		public TimeSpan RemainingResetTime { get { return GlobalDataManager.UnixEpoch.AddSeconds( resetTime ) - Singleton<GlobalDataManager>.I.m_CurrentTime; } }

		public TimeSpan RemainingEndTime { get { return GlobalDataManager.UnixEpoch.AddSeconds( endTime ) - Singleton<GlobalDataManager>.I.m_CurrentTime; } }

		public bool CanReset { get { return RemainingResetTime <= TimeSpan.Zero; } }

		public bool IsOpenCrusade { get { return RemainingEndTime > TimeSpan.Zero; } }
	}

	[Serializable]
	public class UserStatus
	{
		public int floor;
		public int maxFloor;
		public int point;
		public int maxPoint;
		public int totalPoint;
	}

	[Serializable]
	public class BossMonster
	{
		public string name = string.Empty;
		public int level;
		public int hp;
		public int maxHp;
		/// <summary>ボスと部位</summary>
		public List<CrusadeBosssInfo> infos = new List<CrusadeBosssInfo>();
	}

	/// <summary>
	/// SP regen multiplier of each section.
	/// </summary>
	[Serializable]
	public class SpRegenRate
	{
		public float normal = 1.0f;
		public float hard = 1.0f;
		public float nightmare = 1.0f;
	}

	/// <summary>
	/// The floor each section starts at (1-based).
	/// </summary>
	[Serializable]
	public class EventFloors
	{
		public int hard;
		public int nightmare;
	}

	[Serializable]
	public class Rewards
	{
		public List<CrusadeRewardItem> rewardFloorPresents = new List<CrusadeRewardItem>();
	}

	public int eventId;
	/// <summary>報酬ランキングID (0: なし)</summary>
	public int rankingId;
	public EventInfo eventInfo = new EventInfo();
	public UserStatus userStatus = new UserStatus();
	public BossMonster bossMonster = new BossMonster();
	public SpRegenRate spRegenRate = new SpRegenRate();
	public EventFloors eventFloors = new EventFloors();
	public Rewards rewards = new Rewards();
}
