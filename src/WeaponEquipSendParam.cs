/// <summary>
/// The deck unit (ueId) and the weapon (uwId, "0" for none) it now holds.
/// </summary>
public class WeaponEquipSendParam
{
	public string ueId;
	public string uwId;
}
