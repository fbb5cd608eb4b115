/*
 * Models the password-check endpoint: the password that is sent and bCorrect in the response.
 */
using UnityEngine;

public class UserCheckPasswordModel : BaseModel
{
	public static string URL = "ajax/user/checkpassword";

	public class Param
	{
		public bool bCorrect;
	}


	//実データ
	public Param result = new Param();
}

public class UserCheckPasswordSendParam
{
	public string password = string.Empty;
}
