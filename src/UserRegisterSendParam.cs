/// <summary>
/// Request body for registration. Strings default to empty and languageId defaults to 1.
/// </summary>
public class UserRegisterSendParam
{
	public int region;
	public string d = string.Empty;
	public string fromCode = string.Empty;
	public string fromParam = string.Empty;
	public string fromAffiliate = string.Empty;
	public int languageId = 1;
}
