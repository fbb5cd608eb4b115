/*
 * Holds only the relative endpoint path for the Facebook login call.
 */
using UnityEngine;

public class UserFacebookLoginModel : BaseModel
{
	public static string URL = "ajax/user/facebooklogin";
}
