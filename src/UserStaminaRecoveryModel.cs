/// <summary>
/// Response model for stamina recovery. It returns the updated user status.
/// </summary>
public class UserStaminaRecoveryModel : BaseModel {
	public UserStaminaRecoveryModel.Param result = new UserStaminaRecoveryModel.Param();

	public class Param {
		public UserStatusModel.Param userStatus = new UserStatusModel.Param();
	}
	
	public static string URL = "ajax/user/staminarecovery";
}
