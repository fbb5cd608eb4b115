/*
 * Request carries a card's ucId; result holds the card, which starts null, a walkCard entry and an
 * item list that starts empty.
 */
using UnityEngine;
using System.Collections.Generic;

// 進化モデル
public class TownCitizenAwakeModel : BaseModel
{
	public class RequestAwake
	{
		public static string path = "ajax/city/evolution";
		public string ucId;
	}

	public class Param
	{
		public	CardModel.Param				card = null;
		public	TownModel.WalkCardInfo		walkCard;
		public	List<ItemModel.Param>		items	= new List<ItemModel.Param>();
	}
	public Param result = new Param();
}
