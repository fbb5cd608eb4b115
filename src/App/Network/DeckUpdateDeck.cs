using System.Collections.Generic;

namespace App.Network
{
	/// <summary>
	/// Reply to a deck update: the player's cards and decks as they now are.
	/// </summary>
	public class DeckUpdateDeck : BaseModel
	{
		public Param result = new Param();
		[System.Serializable]
		public class Param
		{
			public List<CardModel.Param> cards = new List<CardModel.Param>();
			public List<DeckModel.Param> decks = new List<DeckModel.Param>();
		}
		public static string URL = "ajax/deck/updatedeck";
	}
}
