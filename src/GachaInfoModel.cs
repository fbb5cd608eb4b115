using System.Collections.Generic;

/// <summary>
/// The character gacha list, with the badge counts for the menu.
/// </summary>
public class GachaInfoModel : BaseModel
{
	public class Param
	{
		public List<GachaMaster> gachaMasterList = new List<GachaMaster>();
		public UserStatusModel.BadgeParam badgeStatus = new UserStatusModel.BadgeParam();
	}

	public Param result = new Param();

	public static string URL = "ajax/gacha/info";
}
