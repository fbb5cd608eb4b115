/// <summary>
/// Response model for the password change endpoint. success is an int.
/// </summary>
public class UserSetPasswordModel : BaseModel {
	public UserSetPasswordModel.Param result = new UserSetPasswordModel.Param();

	public class Param {
		public int success;
	}
	
	public static string URL = "ajax/user/setpassword";
}
