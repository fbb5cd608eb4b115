/// <summary>
/// Response model for the parent password reset endpoint. success is an int.
/// </summary>
public class UserResetParentPassModel : BaseModel {
	public UserResetParentPassModel.Param result = new UserResetParentPassModel.Param();
	
	public class Param {
		public int success;
	}
	
	public static string URL = "ajax/user/resetparentpass";
}
