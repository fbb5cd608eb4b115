/// <summary>
/// Draws the character gacha placed on the area map.
/// </summary>
public class GachaMapExeSendParam
{
	public int locationGachaId;
	public bool isHard;
	public int nowCrystal;
}
