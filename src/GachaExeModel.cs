using System.Collections.Generic;

/// <summary>
/// Result of a character gacha: the cards drawn in order, the new units and stock, and the runes
/// given instead of cards already held.
/// </summary>
public class GachaExeModel : BaseModel
{
	/// <summary>
	/// One draw, in draw order. iId names the rune given instead when the card was already held.
	/// </summary>
	[System.Serializable]
	public class OrderItem
	{
		public int cId;
		public int iId;
		public CardModel.Param card;
	}

	/// <summary>
	/// A rune given instead of a card already held.
	/// </summary>
	[System.Serializable]
	public class PresentItem
	{
		public int iId;
		public int rar;
	}

	[System.Serializable]
	public class Param : DeckAllListModel.Param
	{
		/// <summary>残りクリスタル</summary>
		public int crystal;
		public int presentNum;
		public List<CardModel.Param> userCards = new List<CardModel.Param>();
		public List<WeaponModel.Param> userWeapons = new List<WeaponModel.Param>();
		/// <summary>新しく仲間になったユニット</summary>
		public List<UnitModel.Param> units = new List<UnitModel.Param>();
		public List<OrderItem> order = new List<OrderItem>();
		public List<PresentItem> presentItems = new List<PresentItem>();
	}

	public Param result = new Param();

	public static string URL = "ajax/gacha/exe";
	public static string MAP_URL = "ajax/gacha/mapexe";
	public static string TUTORIAL_REPULL_URL = "ajax/gacha/tutorialrepull";
}
