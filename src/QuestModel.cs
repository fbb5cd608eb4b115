using System.Collections.Generic;
using System.Linq;

/// <summary>
/// One quest of an area or event: where it is, how far the player got, its sub missions,
/// restrictions and helpers.
/// </summary>
public class QuestModel : BaseModel
{
	[System.Serializable]
	public class Param
	{
		/// <summary>
		/// クエストの進行状況. A lower value is less far along.
		/// </summary>
		public enum Status
		{
			/// <summary>表示されない</summary>
			Undisplayed		= 0,
			/// <summary>未挑戦</summary>
			New				= 1,
			/// <summary>挑戦したが未クリア</summary>
			NotCleared		= 2,
			/// <summary>クリアしたがサブミッションが残っている</summary>
			ClearedHalfway	= 3,
			/// <summary>サブミッションまでクリア</summary>
			Cleared			= 4,
		}

		public enum EventCode
		{
			None			= 0,
			/// <summary>助っ人選択時に親密度ボイスを鳴らす</summary>
			FriendshipVoice	= 1,
		}

		/// <summary>
		/// サブミッション
		/// </summary>
		public class SubMission
		{
			public string name;
			public bool IsCleared;

			public SubMission( string name, bool isCleared )
			{
				this.name = name ?? string.Empty;
				this.IsCleared = isCleared;
			}
		}

		/// <summary>
		/// 出発制限. Each limit of 0 or less is not applied.
		/// </summary>
		[System.Serializable]
		public class Restrict
		{
			/// <summary>制限の説明</summary>
			public string text = string.Empty;
			/// <summary>パーティのコスト上限</summary>
			public int maxCost;
			/// <summary>レアリティ上限</summary>
			public int maxRarity;
			/// <summary>パーティの人数上限</summary>
			public int maxUnitNum;

			/// <summary>
			/// True when the deck's party breaks a limit and may not set out.
			/// </summary>
			public bool IsDeckRestricted( DeckModel.Param deck )
			{
				List<UnitModel.Param> units = deck.HandUnits;
				if ( maxUnitNum > 0 && units.Count > maxUnitNum )
				{
					return true;
				}
				if ( maxCost > 0 && units.Sum( u => u.Card != null ? u.Card.cost : 0 ) > maxCost )
				{
					return true;
				}
				if ( maxRarity > 0 && units.Any( u => u.Card != null && u.Card.rarity > maxRarity ) )
				{
					return true;
				}
				return false;
			}
		}

		public int questId;
		public string name = string.Empty;
		public int locationId;
		/// <summary>出現条件になるクエスト (0: なし)</summary>
		public int appear;
		/// <summary>進行条件</summary>
		public string clearRequirement = string.Empty;
		public int questStatus;
		/// <summary>null: 制限なし</summary>
		public Restrict restrict;

		public string sm1Name = string.Empty;
		public string sm2Name = string.Empty;
		public string sm3Name = string.Empty;
		public int sm1Clear;
		public int sm2Clear;
		public int sm3Clear;

		/// <summary>クエスト前会話を読んだ回数</summary>
		public int beforeRead;
		/// <summary>クエスト後会話を読んだ回数</summary>
		public int afterRead;
		public string afterTalkEventName = string.Empty;

		public int eventCode;
		/// <summary>コープ種別 (0: コープなし, 2: ギルドコープ)</summary>
		public int multiFlag;
		public int epicFlag;
		/// <summary>1: エリア最後のクエスト</summary>
		public int areaEndFlag;
		/// <summary>1: 助っ人なしで出発できる</summary>
		public int noHelperFlag;
		/// <summary>1: 4スター計画の投票対象</summary>
		public int fourStarProjectFlag;

		/// <summary>このクエスト専用の助っ人 (空: サーバーの助っ人)</summary>
		public List<HelperInfo> npc = new List<HelperInfo>();
		/// <summary>イベントに登場するユニット</summary>
		public List<HelperInfo> eventNpc = new List<HelperInfo>();

		public Status QuestStatus { get { return (Status)questStatus; } }

		public bool IsCleared { get { return QuestStatus >= Status.ClearedHalfway; } }

		/// <summary>
		/// Cleared, and the talk after the quest (if it has one) read.
		/// </summary>
		public bool IsComplete { get { return IsCleared && ( string.IsNullOrEmpty( afterTalkEventName ) || afterRead > 0 ); } }

		public List<SubMission> SubMissions
		{
			get
			{
				return new List<SubMission>
				{
					new SubMission( sm1Name, sm1Clear != 0 ),
					new SubMission( sm2Name, sm2Clear != 0 ),
					new SubMission( sm3Name, sm3Clear != 0 ),
				};
			}
		}

		public bool IsSubMissionComplete { get { return sm1Clear != 0 && sm2Clear != 0 && sm3Clear != 0; } }

		public bool IsEpic { get { return epicFlag != 0; } }

		public bool IsShowCoop { get { return multiFlag != 0; } }

		public bool AreaEndFlag { get { return areaEndFlag != 0; } }

		public bool IsEnableNoHelper { get { return noHelperFlag != 0; } }

		public bool IsEnableToVoteFourStarProject() { return fourStarProjectFlag != 0; }
	}
}
