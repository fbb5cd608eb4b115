/// <summary>
/// Draws the weapon gacha placed on the area map.
/// </summary>
public class GachaMapWeaponExeSendParam
{
	public int locationGachaId;
	public bool isHard;
	public int nowCrystal;
}
