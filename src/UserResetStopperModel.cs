/// <summary>
/// Response model for the stopper reset endpoint. success is an int.
/// </summary>
public class UserResetStopperModel : BaseModel {
	public UserResetStopperModel.Param result = new UserResetStopperModel.Param();
	
	public class Param {
		public int success;
	}
	
	public static string URL = "ajax/user/resetstopper";
}
