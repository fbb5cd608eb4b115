/*
 * Response model for the language-setting endpoint. It reports only a success flag.
 */
using System;

public class UserLanguageModel : BaseModel {
	public UserLanguageModel.Param result = new UserLanguageModel.Param();
	
	[Serializable]
	public class Param {
		public bool success;
	}
	
	public static string URL = "ajax/user/setuserlanguage";
}
