using UnityEngine;

public class TalkReadModel : BaseModel
{
	/// <summary>
	/// The request path for marking a quest talk as read. The field keeps its odd name.
	/// </summary>
	public static string addres = "ajax/quest/talkread";

    [System.Serializable]
	public class Param
	{
		public	UserStatusModel.Param		userStatus;
		public	int							presentNum;
		/// <summary>
		/// The reward is created up front so that it is not null when the response leaves it out.
		/// </summary>
		public	QuestCompleteModel.SubMissionReward.ClearIds.Info	reward = new QuestCompleteModel.SubMissionReward.ClearIds.Info();
	}
	public Param result = new Param();

	/// <summary>
	/// RequestSendForm.baType: which of the quest's talks was read (b = before, a = after the quest).
	/// </summary>
	public enum REQUEST_BA_TYPE_INDEX
	{
		BEFORE_TALK = 0,
		AFTER_TALK = 1,
	}

	/// <summary>
	/// RequestSendForm.hard: the difficulty, 1 = hard as in the other requests.
	/// </summary>
	public enum REQUEST_TALK_TYPE
	{
		NORMAL = 0,
		HARD = 1,
	}

	/// <summary>
	/// Param.reward.rewardType: NONE when reading gave nothing, else a QuestCompleteModel.RewardTypeIndex.
	/// </summary>
	public enum REWARD_TYPE
	{
		NONE = 0,
	}

	public class RequestSendForm
	{
		public int qid;
        public int baType;
        public int hard;
    }
}
