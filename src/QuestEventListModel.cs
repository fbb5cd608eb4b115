using System.Collections.Generic;

/// <summary>
/// The event locations open now and their quests.
/// </summary>
public class QuestEventListModel : BaseModel
{
	[System.Serializable]
	public class Param
	{
		public List<LocationEventModel.Param> events = new List<LocationEventModel.Param>();
		public List<QuestModel.Param> quests = new List<QuestModel.Param>();
	}

	public Param result = new Param();

	public static string URL = "ajax/quest/eventlist";
}
