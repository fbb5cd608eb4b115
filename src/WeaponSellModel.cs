/// <summary>
/// Reply to a weapon sale: the player's gold and the whole weapon stock after it.
/// </summary>
public class WeaponSellModel : WeaponEnhanceModel
{
	public static new string URL = "ajax/weapon/sell";
}
