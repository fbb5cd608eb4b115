using System.Collections.Generic;

/// <summary>
/// Reply to the favourite update: the whole weapon stock after the change.
/// </summary>
public class WeaponUpdateFavoriteModel : BaseModel
{
	public class Param
	{
		public List<WeaponModel.Param> weapons = new List<WeaponModel.Param>();
	}

	public Param result = new Param();

	public static string URL = "ajax/weapon/updatefavorite";
}
