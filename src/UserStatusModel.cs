/*
 * Models the user status data: level, experience, currencies, BP, guild membership, rest bonus and
 * time-limited boosts. Param derives display values from raw server fields, such as experience and
 * BP progress ratios, job unlocks and rest bonus counts. The rest bonus values depend on
 * lastUpdate, which is stamped when the object is constructed. BoostDate strings are parsed into
 * DateTime by the BoostEndDate properties. BoostInfo groups five BoostElement instances and can
 * expire them against the current UTC clock. The other classes carry stat bonuses by card, tribe,
 * weapon kind and guild, plus passive skill grants.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

public class UserStatusModel : BaseModel {
	
	[Serializable]
	public class Param {
		
		public int level;
		public int exp;
		public int expPrev;
		public int expNext;
		public int crystal;
		public int money;
		public int guildPoint;
		public int soul;
		public int elitePoint;
		public int eliteRank;
		public int deckNo;
		public int maxCost;
		public int maxWeapon;
		public int maxFollow;
		public int presentNum;
		//末読み通知
		public int noReadNum;
		public int canInviteCount;
		public bool isWeaponSkillOpen;
		public bool isWeaponTradeOpen;
		public bool isCardTradeOpen;
		public int hasTownMission;
		public int hasTownMissionNew;
		public int hasTownMissionClear;
		public int boostType;
		public int boostEffectTime;
		public int boostItemId;
		public BoostDate boostEndDate = new BoostDate();
		/// <summary>
		/// The BoostEndDate property below parses this field's date string. boostEndDate is not
		/// read by anything in this file.
		/// </summary>
		public BoostDate boostEndDateUtc = new BoostDate();

		/** bpまわり */
		public int bp;
		public int bpLevel;
		public int bpPrev;
		public int bpNext;
		public string bpName = string.Empty;

		/** ギルド所属していないかのフラグ */
		public int guildId;

		private const int JOB_NUM_DEFAULT = 7;
		private const int JOB_NUM_ADD_RIDERLANCE = 8;
		public int jobNum = JOB_NUM_DEFAULT;
		/// <summary>
		/// True once jobNum reaches 8. The default of 7 leaves it locked.
		/// </summary>
		public bool IsUnlockedRiderLance { get { return JOB_NUM_ADD_RIDERLANCE <= jobNum; } }
		public int maxTribeId = JOB_NUM_DEFAULT;	// 職業ID の最大値

		//	日付
		public DateTime BoostEndDate 
		{ 
			// First tries a whole-second format, then the same format with six fractional digits.
			// If both fail, including for a null string, it returns DateTime.MinValue.
			// DateTimeStyles.None leaves the result's Kind unspecified.
			get
			{
				DateTime resultDate;
				bool success = DateTime.TryParseExact(
					boostEndDateUtc.date, 
					"yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture, 
					DateTimeStyles.None, 
					out resultDate);
				if (!success) {
					// Unityエディタ内で起こる（クライアント：52dcc7a）
					success = DateTime.TryParseExact(
						boostEndDateUtc.date, 
						"yyyy-MM-dd HH:mm:ss.ffffff", 
						CultureInfo.InvariantCulture, 
						DateTimeStyles.None, 
						out resultDate);
				}
				if (!success) {
					resultDate = DateTime.MinValue;
				}

				return resultDate; 
			} 
		} 
		// SP種別のID上限
		public int GetMaxTribeID{ get{return maxTribeId;} }
		
		/// <summary>
		/// Any positive guildId counts as membership. Zero or negative means no guild.
		/// </summary>
		public bool isJoinGuild { get{ return guildId > 0; } }
		
		public int gold {
			set {money = value;}
			get {return money;}
		}
		
		public int Exp {
			set {exp = value;}
			get {return exp;}
		}

		public int ExpPrev {
			set {expPrev = value;}
			get {return expPrev;}
		}

		public int ExpNext {
			set {expNext = value;}
			get {return expNext;}
		}

		/// <summary>
		/// Both relative values measure from the start of the current level. For example, exp 250,
		/// expPrev 100 and expNext 300 give 150 and 200.
		/// </summary>
		public int RelativeExp {
			get { return Exp - ExpPrev; }
		}

		public int RelativeExpNext {
			get { return ExpNext - ExpPrev; }
		}

		/// <summary>
		/// Continuing the example, 150 / 200 = 0.75. When the level range is zero or negative it
		/// returns 1. The result is not clamped, so exp beyond expNext gives more than 1.
		/// </summary>
		public float ExpProgress01 {
			get {
				return RelativeExpNext > 0 ? (float)RelativeExp/(float)RelativeExpNext : 1.0f;
			}
		}
		public int RelativeBp {
			get { return bp - bpPrev; }
		}

		public int RelativeBpNext {
			get { return bpNext - bpPrev; }
		}

		public float BpProgress01 {
			get {
				// Same rule as ExpProgress01, applied to bp, bpPrev and bpNext.
				return RelativeBpNext > 0 ? (float)RelativeBp/(float)RelativeBpNext : 1.0f;
			}
		}


		//休憩時間
		public int restBonusPoints;
		public int restBonusMaxItem;
		public int restBonusSecondsPerItem;
		public int restBonusCurrentPoints { get {
				// Adds the whole seconds elapsed since lastUpdate, using local DateTime.Now, to
				// the server's point count. For example, 30 points and 90 elapsed seconds give
				// 120.
				int data = (int) ((DateTime.Now.Ticks - lastUpdate) / TimeSpan.TicksPerSecond);
				return restBonusPoints + data;
			}}
		/// <summary>
		/// Points divided by seconds per item, capped at restBonusMaxItem. For example, 150 points
		/// at 60 seconds per item with a cap of 5 gives 2. A per-item time below 1 gives 0,
		/// avoiding division by zero.
		/// </summary>
		public int restBonusCurrentItems {
			get {
				if (restBonusSecondsPerItem < 1) {
					return 0;
				}

				return Mathf.Min(restBonusMaxItem, restBonusCurrentPoints / restBonusSecondsPerItem);
			}
		}
		/// <summary>
		/// For example, 150 points at 60 seconds per item gives 60 - 30 = 30 seconds. It returns 0
		/// when items have reached the cap or when the per-item time is below 1.
		/// </summary>
		public int restBonusSecondsUntilNext {
			get {
				if (restBonusSecondsPerItem < 1) {
					return 0;
				}

				if (restBonusCurrentItems == restBonusMaxItem) {
					return 0;
				}

				return restBonusSecondsPerItem - restBonusCurrentPoints % restBonusSecondsPerItem;
			}
		}
		public Boolean bulkdownload = true; //初ダウンロードのフラグ
		//		サーバーから取得するたびにDateTimeを更新する関係で、インスタンスを保存しておき、次に更新する時に時間を減算しながら使用
		public long lastUpdate = DateTime.Now.Ticks;	// フィールドがnewされた時の時間
		public BoostInfo boostInfo = new BoostInfo();
	}

	[Serializable]
	public class AddParamCard {
		public int cardId;
		public float hpUp;
		public float spUp;
		public float atkUp;
		public float defUp;
		public float hitUp;
		public float agiUp;
	}
	
	[Serializable]
	public class AddParamTribe {
		public int tribeType;
		public float hpUp;
		public float spUp;
		public float atkUp;
		public float defUp;
		public float hitUp;
		public float agiUp;
	}
	
	[Serializable]
	public class AddPassiveSkill {
		public List<int> cardIds;
		public List<int> tribeTypes;
		public List<int> jobTypes;
		public int allFlag;
		public string psName;
		public string psDesc;
		/// <summary>
		/// psId, psNum5 and psNum6 start at -1. The other XorInt fields keep their type's default.
		/// </summary>
		public XorInt psId = new XorInt(-1);
		public XorInt psType;
		public XorInt psNum1;
		public XorInt psNum2;
		public XorInt psNum3;
		public XorInt psNum4;
		public XorInt psNum5 = new XorInt(-1);
		public XorInt psNum6 = new XorInt(-1);
	}
	
	[Serializable]
	public class AddParameter {
		public Int32 costUp;
		public Int32 weaponUp;
		public Int32 followUp;
		public Int32 loveUp;
		/** 剣 */
		public float swordHpUp;
		public float swordSpUp;
		public float swordAtkUp;
		public float swordDefUp;
		public float swordHitUp;
		public float swordAgiUp;
		/** 鎚 */
		public float gloveHpUp;
		public float gloveSpUp;
		public float gloveAtkUp;
		public float gloveDefUp;
		public float gloveHitUp;
		public float gloveAgiUp;
		/** 槍 */
		public float spearHpUp;
		public float spearSpUp;
		public float spearAtkUp;
		public float spearDefUp;
		public float spearHitUp;
		public float spearAgiUp;
		/** 斧 */
		public float axeHpUp;
		public float axeSpUp;
		public float axeAtkUp;
		public float axeDefUp;
		public float axeHitUp;
		public float axeAgiUp;
		/** 弓 */
		public float bowHpUp;
		public float bowSpUp;
		public float bowAtkUp;
		public float bowDefUp;
		public float bowHitUp;
		public float bowAgiUp;
		/** 魔法書 */
		public float rodHpUp;
		public float rodSpUp;
		public float rodAtkUp;
		public float rodDefUp;
		public float rodHitUp;
		public float rodAgiUp;
		/** 双剣 */
		public float wswordHpUp;
		public float wswordSpUp;
		public float wswordAtkUp;
		public float wswordDefUp;
		public float wswordHitUp;
		public float wswordAgiUp;
		/** ランス */
		public float riderHpUp;
		public float riderSpUp;
		public float riderAtkUp;
		public float riderDefUp;
		public float riderHitUp;
		public float riderAgiUp;
		/** ギルド情報の戦力上昇用 */
		public Int32 addTotalMoneyMax;
		public float funassyiHpUp;
		public float funassyiSpUp;
		public float funassyiAtkUp;
		public float funassyiDefUp;
		public float funassyiHitUp;
		public float funassyiAgiUp;
		//装備スロット追加
		public List<AddParamCard> addExt = new List<AddParamCard>();
		//職業毎
		public List<AddParamTribe> addTribe = new List<AddParamTribe>();
		// スキル情報
		public List<AddPassiveSkill> addPS = new List<AddPassiveSkill>();
	}

	[Serializable]
	public class GuildAddParam {
		public float hp;
		public float sp;
		public float atk;
		public float def;
		public float hit;
		public float agi;
	}
	
	[Serializable]
	public class GuildAddQuestBonus {
		/** ボーナス値 */
		public float bp;
		public float soul;
		public float money;
		public float exp;
		/** 親愛度アップ値 */
		public int love;
	}
	
	[Serializable]
	public class BoostDate {
		public string date;
		public int timezone_type;
		public string timezone;
	}	

	[Serializable]
	public class BoostElement {
		public int boostRatio;
		public string boostEndDate;
		public int boostEffectTime;
		/// <summary>
		/// Same two-format parse as Param.BoostEndDate, applied to boostEndDate. It falls back to
		/// DateTime.MinValue.
		/// </summary>
		public DateTime BoostEndDate 
		{ 
			get
			{
				DateTime resultDate = new DateTime();
				bool success = DateTime.TryParseExact(
					boostEndDate, 
					"yyyy-MM-dd HH:mm:ss", 
					CultureInfo.InvariantCulture, 
					DateTimeStyles.None, 
					out resultDate);
				if (!success) {
					// Unityエディタ内で起こる（クライアント：52dcc7a）
					success = DateTime.TryParseExact(
						boostEndDate, 
						"yyyy-MM-dd HH:mm:ss.ffffff", 
						CultureInfo.InvariantCulture, 
						DateTimeStyles.None, 
						out resultDate);
				}
				if (!success) {
					resultDate = DateTime.MinValue;
				}
				return resultDate;
			}
		}

		/// <summary>
		/// A ratio of 1 or less means no boost, so 1 is used as the inactive value.
		/// </summary>
		public bool IsValid() { return (boostRatio > 1) ? true : false; }
		public bool ValidateWithDateTime() {
			// 経過時間の算出。
			DateTime boostEndPriopertyDate = BoostEndDate;
			// 取得している終了日時(サーバー時間UTC) から現在のクライアント時間(UTC)で求めているので、
			// OSの時刻をいじった、というInchiを生かせないことをご留意ください。
			TimeSpan elapsedTime = new TimeSpan(boostEndPriopertyDate.Ticks - DateTime.UtcNow.Ticks);
			if (elapsedTime.Ticks <= 0) {
				// Once the end has passed, the ratio is reset so that IsValid returns false from
				// then on.
				boostRatio = 1;		// 有効でない値に設定する 
				return false;
			}
			return this.IsValid(); 
		}
	}
	// ブースト関連の落とし穴
	// サーバー時間	       Thu, 02 Oct 2014 03:45:09 +0000
	// ゲーム画面の時間   Thu, 01 Oct 2014 12:45:09 +0000
	// 一見、9時間ずれてるようだが、これはサーバーが日本時間（JST)で動いておりブーストされる項目が開始日時をそのまま出力するため。
	// クライアントにて日時比較をする場合には、変換しなければならない。

	[Serializable]
	public class BoostInfo {
		public BoostElement money = new BoostElement();
		public BoostElement soul = new BoostElement();
		public BoostElement exp = new BoostElement();
		public BoostElement love = new BoostElement();
		public BoostElement rune = new BoostElement();
		public List <int> warningIids = new List<int>();

		public bool IsBoosted()  { 
			return money.IsValid() 
				|| soul.IsValid()
				|| exp.IsValid()
				|| love.IsValid()
				|| rune.IsValid();
		} 

		/// <summary>
		/// Because || short-circuits, elements after the first one returning true are not
		/// evaluated. Their ratios are not reset during that call.
		/// </summary>
		public bool ValidateWithDateTime() {
			return money.ValidateWithDateTime() 
				|| soul.ValidateWithDateTime() 
				|| exp.ValidateWithDateTime() 
				|| love.ValidateWithDateTime() 
				|| rune.ValidateWithDateTime(); 
		}

		/// <summary>
		/// True when the item id appears in warningIids.
		/// </summary>
		public bool IsOverwriteItemId(int iId) {
			return warningIids.Contains(iId);
		}
	}
//	プレゼント一覧アイコン用バッチ処理
	[Serializable]
	public class BadgeParam{
		public AchievementCount achievementCount = new AchievementCount();
		public ChatUnreadCount chatUnreadCount = new ChatUnreadCount();
		public int getAchievementCount{
			get{ return achievementCount.getAllCount (); }
		}
		public int getUnreadCount{
			get{ return chatUnreadCount.getAllCount (); }
		}
	}
	public static string URL = "ajax/user/status";
}
