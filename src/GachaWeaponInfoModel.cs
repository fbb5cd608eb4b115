using System.Collections.Generic;

/// <summary>
/// The weapon gacha list.
/// </summary>
public class GachaWeaponInfoModel : BaseModel
{
	public class Param
	{
		/// <summary>
		/// A weapon gacha: like a character gacha, but advertising weapons.
		/// </summary>
		[System.Serializable]
		public class Info : GachaMaster
		{
			[System.Serializable]
			public class WeaponAd
			{
				public int wId;
			}

			public List<WeaponAd> weaponAds = new List<WeaponAd>();
		}

		public List<Info> gachaMasterList = new List<Info>();
	}

	public Param result = new Param();

	public static string URL = "ajax/gacha/weaponinfo";
}
