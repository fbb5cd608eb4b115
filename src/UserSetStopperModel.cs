/// <summary>
/// Response model for the set stopper endpoint. success is an int.
/// </summary>
public class UserSetStopperModel : BaseModel {
	public UserSetStopperModel.Param result = new UserSetStopperModel.Param();
	
	public class Param {
		public int success;
	}
	
	public static string URL = "ajax/user/setstopper";
}
