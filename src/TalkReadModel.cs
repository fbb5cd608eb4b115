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

	public class RequestSendForm
	{
		public int qid;
        public int baType;
        public int hard;
    }
}
