/// <summary>
/// The weapon (uwId) whose enhance preview is asked for.
/// </summary>
public class DeckGetCompoWeaponDataSendParam
{
	public string uwId;
}
