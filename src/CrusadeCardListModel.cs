using System.Collections.Generic;

/// <summary>
/// The player's crusade cards, party and weapons, and whether the party can be edited now.
/// </summary>
public class CrusadeCardListModel : BaseModel
{
	public class Param
	{
		public List<CrusadeCardModel> crusadeCards = new List<CrusadeCardModel>();
		public List<CrusadeDeckModel> deck = new List<CrusadeDeckModel>();
		public List<CrusadeWeaponModel> crusadeWeapons = new List<CrusadeWeaponModel>();
		/// <summary>1: 編成できる</summary>
		public int isOpenInGame;
	}

	public Param result = new Param();

	public static string URL = "ajax/crusade/cardlist";
}
