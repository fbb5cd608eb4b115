using System.Collections.Generic;

/// <summary>
/// The first login of the day: the login bonus, the stamp calendar and campaign bonuses. Each part
/// is null when there is none today.
/// </summary>
public class DailyBonusModel : BaseModel
{
	[System.Serializable]
	public class CampaignBonus
	{
		[System.Serializable]
		public class Bonus
		{
			public string name = string.Empty;
		}

		public string campaignComment = string.Empty;
		public List<Bonus> getCampaignBonus = new List<Bonus>();
	}

	[System.Serializable]
	public class Param
	{
		/// <summary>ログインボーナス (null: なし)</summary>
		public List<LoginStampModel.LoginStampInfo> loginBonus;
		public LoginStampModel.Param loginStamp;
		public CampaignBonus campaignBonus;
		/// <summary>ボーナス受け取り後のプレゼント数</summary>
		public int presentNum;
	}

	public Param result = new Param();

	public static string URL = "ajax/user/dailybonus";
}
