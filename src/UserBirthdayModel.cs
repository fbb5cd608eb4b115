/*
 * Holds the birthday endpoint's user info response and the year, month and day strings sent to it.
 */
using UnityEngine;

public class UserBirthdayModel : BaseModel
{
	public static string URL = "ajax/user/birthday";

	public class Param : UserInfoModel.Param
	{
	}

	//実データ
	public Param result = new Param();
}


public class UserRegisterBirthdaySendParam
{
	public string year;
	public string month;
	public string day;
}
