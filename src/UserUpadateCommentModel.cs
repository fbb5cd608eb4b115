/// <summary>
/// Response model for the comment update endpoint. Its Param reuses every UserInfoModel.Param
/// field.
/// </summary>
public class UserUpadateCommentModel : BaseModel {
	public UserUpadateCommentModel.Param result = new UserUpadateCommentModel.Param();

	public class Param : UserInfoModel.Param {
	}
	
	public static string URL = "ajax/user/updatecomment";
}
