/// <summary>
/// Reply to giving up (or failing) a quest: the player's status afterwards.
/// </summary>
public class QuestRetireModel : BaseModel
{
	public class Param
	{
		public UserStatusModel.Param userStatus = new UserStatusModel.Param();
	}

	public Param result = new Param();

	public static string URL = "ajax/quest/retire";
}
