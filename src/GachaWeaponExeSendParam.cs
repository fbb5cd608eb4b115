/// <summary>
/// Draws the weapon gacha gId.
/// </summary>
public class GachaWeaponExeSendParam
{
	public int gId;
	public int nowCrystal;
}
