/// <summary>
/// Response model for the name update endpoint. It returns deck list data plus refreshed user info.
/// </summary>
public class UserUpdateNameModel : BaseModel {
	public UserUpdateNameModel.Param result = new UserUpdateNameModel.Param();

	public class Param : DeckAllListModel.Param{
		public UserInfoModel.Param userInfo = new UserInfoModel.Param();
	}
	
	public static string URL = "ajax/user/updatename";
}
