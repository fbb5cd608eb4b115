using System.Collections.Generic;

/// <summary>
/// The player's cards, weapons and decks; replies that change them derive their Param from this
/// one.
/// </summary>
public class DeckAllListModel : BaseModel
{
	[System.Serializable]
	public class Param
	{
		public List<CardModel.Param> cards = new List<CardModel.Param>();
		public List<WeaponModel.Param> weapons = new List<WeaponModel.Param>();
		public List<DeckModel.Param> decks = new List<DeckModel.Param>();
	}
}
