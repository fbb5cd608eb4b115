using System.Collections.Generic;

/// <summary>
/// The weapons offered in trade and how many of the player's weapons one of them costs.
/// </summary>
public class WeaponTradeListModel : BaseModel
{
	public class Param
	{
		public List<WeaponModel.Param> weapons = new List<WeaponModel.Param>();
		public int num;
	}

	public Param result = new Param();

	public static string URL = "ajax/weapon/tradelist";
}
