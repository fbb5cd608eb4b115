/// <summary>
/// Request body carrying the password for the parent password reset.
/// </summary>
public class UserResetParentPassSendParam
{
	public string password = string.Empty;
}
