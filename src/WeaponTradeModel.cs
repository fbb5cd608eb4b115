/// <summary>
/// Reply to a weapon trade: the whole weapon stock after it (the prize in, the materials out).
/// </summary>
public class WeaponTradeModel : WeaponUpdateFavoriteModel
{
	public static new string URL = "ajax/weapon/trade";
}
