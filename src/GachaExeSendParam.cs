/// <summary>
/// Draws the character gacha id; nowCrystal is the balance the client believes it has.
/// </summary>
public class GachaExeSendParam
{
	public int id;
	public int nowCrystal;
}
