/// <summary>
/// Request body carrying the language id to set.
/// </summary>
public class UserLanguageSendParam {
	public int languageId;
}
