using System.Collections.Generic;

/// <summary>
/// Reply to a weapon enhance: the player's gold and the whole weapon stock after it.
/// </summary>
public class WeaponEnhanceModel : BaseModel
{
	public class Param
	{
		public int gold;
		public List<WeaponModel.Param> weapons = new List<WeaponModel.Param>();
	}

	public Param result = new Param();

	public static string URL = "ajax/weapon/enhance";
}
