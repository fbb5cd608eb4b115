/// <summary>
/// Request body with current, new and confirmation password strings.
/// </summary>
public class UserSetPasswordSendParam
{
	public string password = string.Empty;
	public string newPassword = string.Empty;
	public string confirmPassword = string.Empty;
}
