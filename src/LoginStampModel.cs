using System.Collections.Generic;

/// <summary>
/// The login stamp calendar: a reward for each day and how many days are stamped.
/// </summary>
public class LoginStampModel : BaseModel
{
	[System.Serializable]
	public class LoginStampInfo
	{
		/// <summary>
		/// Same numbering as the other reward types (QuestCompleteModel.RewardTypeIndex).
		/// </summary>
		public enum TypeIndex
		{
			Card		= 1,
			Gold		= 2,
			Crystal		= 5,
			Weapon		= 6,
			Building	= 7,
			Item		= 8,
			Soul		= 9,
		}

		/// <summary>何日目か</summary>
		public int number;
		public int bonusType;
		/// <summary>報酬数</summary>
		public int num;
		public int iId;
		public int cId;
		public int cRarity;
		public int wId;
		public int wRarity;
		public string buildingModelId = string.Empty;

		public TypeIndex BonusType { get { return (TypeIndex)bonusType; } }
		public int Num { get { return num; } }
	}

	[System.Serializable]
	public class Param
	{
		public List<LoginStampInfo> loginStampList = new List<LoginStampInfo>();
		/// <summary>押されたスタンプの数 (今日の分を含む)</summary>
		public int totalStampCount;
	}

	public Param result = new Param();

	public static string URL = "ajax/loginstamp/info";
}
