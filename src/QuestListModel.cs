using System.Collections.Generic;

/// <summary>
/// An area's quests, locations and map gachas, with the helpers offered for them.
/// </summary>
public class QuestListModel : BaseModel
{
	[System.Serializable]
	public class Param
	{
		/// <summary>
		/// エリアマップのイベントバナー
		/// </summary>
		[System.Serializable]
		public class Banner
		{
		}

		/// <summary>
		/// エリアクリア時の会話と仲間になるカード
		/// </summary>
		[System.Serializable]
		public class AreaClear
		{
			public string areaTalkEventName = string.Empty;
			public CardModel.Param card;
		}

		public List<QuestModel.Param> quests = new List<QuestModel.Param>();
		public List<LocationModel.Param> locations = new List<LocationModel.Param>();
		public List<LocationGachaModel.Param> mapGachas = new List<LocationGachaModel.Param>();
		public List<HelperInfo> friends = new List<HelperInfo>();
		/// <summary>null: クリア時の会話なし</summary>
		public AreaClear areaClear;
		/// <summary>1: コープ可能</summary>
		public int coopFlag;

		public bool IsEnableCoop { get { return coopFlag != 0; } }
	}

	public Param result = new Param();

	public static string URL = "ajax/quest/list";
}
