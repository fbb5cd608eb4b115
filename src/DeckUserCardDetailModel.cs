/// <summary>
/// The detail of one user card that the card lists leave out: its text, voice actor, leader skill
/// and the first two action skills. CardModel.Param + CardDetail copies them into the card.
/// </summary>
public class DeckUserCardDetailModel : BaseModel
{
	[System.Serializable]
	public class CardDetail
	{
		/// <summary>説明</summary>
		public string text = string.Empty;
		/// <summary>CV名</summary>
		public string cvName = string.Empty;

		public int lsId = -1;
		public string lsName = string.Empty;
		public string lsDesc = string.Empty;
		public int lsNum1;
		public int lsNum2;
		public int lsNum3;
		public int lsNum4;

		public int asId1 = -1;
		public string asDesc1 = string.Empty;
		public int asSp1;
		public float asRange1;
		public int asCancel1;
		public int asRecast1;
		public int asHitFlg1;

		public int asId2 = -1;
		public string asDesc2 = string.Empty;
		public int asSp2;
		public float asRange2;
		public int asCancel2;
		public int asRecast2;
		public int asHitFlg2;
	}
}
