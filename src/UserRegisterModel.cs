/// <summary>
/// Response model for account creation. Param extends the deck list data with the new user's id, a
/// uh string, profile, status, added parameters and guild bonuses. Every nested object starts
/// non-null.
/// </summary>
public class UserRegisterModel : BaseModel
{
	public class Param : DeckAllListModel.Param{
		public int userId;
		public string uh = string.Empty;
		public UserInfoModel.Param userInfo = new UserInfoModel.Param();
		public UserStatusModel.Param userStatus = new UserStatusModel.Param();
		public UserStatusModel.AddParameter addParameter = new UserStatusModel.AddParameter();
		public UserStatusModel.GuildAddParam guildAddParam = new UserStatusModel.GuildAddParam();
		public UserStatusModel.GuildAddQuestBonus guildAddQuestBonus = new UserStatusModel.GuildAddQuestBonus();
	}

	public UserRegisterModel.Param result = new UserRegisterModel.Param();
	
	public static string URL = "ajax/regist/create";
}
