using System.Collections.Generic;

/// <summary>
/// Weapon enhance preview: the weapon's stats and enhance cost at each following level.
/// </summary>
public class DeckGetCompoWeaponDataModel : BaseModel
{
	[System.Serializable]
	public class NextLevelParam
	{
		public int level;
		public int atk;
		public int def;
		public int hit;
		public int agi;
		/// <summary>このレベルへの強化費用</summary>
		public int cMoney;
	}

	public class Param
	{
		public List<NextLevelParam> levels = new List<NextLevelParam>();
	}

	public Param result = new Param();

	public static string URL = "ajax/deck/getcompoweapondata";
}
