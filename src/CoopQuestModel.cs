/// <summary>
/// 協力プレイの募集のクエスト (BoardMessageModel.Param.questData: the quest of a coop invite
/// message on the board).
/// </summary>
public class CoopQuestModel
{
	[System.Serializable]
	public class Quest
	{
		public int questId;			//!< クエストID
		public string name;			//!< クエスト名
		public int hard;			//!< 1: ハード
	}
}
