/// <summary>
/// Request body carrying the requested new user name.
/// </summary>
public class UserUpdateNameSendParam
{
	public string name = string.Empty;
}
