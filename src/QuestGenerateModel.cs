using System.Collections.Generic;

/// <summary>
/// A quest generated for play: its stages and enemies, the enemy parameters, the action skills
/// used in it, the handicap, and what the HUD shows (objective, tips, continue cost).
/// </summary>
public class QuestGenerateModel : BaseModel
{
	/// <summary>
	/// The request path. The files name it both URL and addres.
	/// </summary>
	public static string URL = "ajax/quest/generate";
	public static string addres = URL;

	/// <summary>
	/// A fresh token naming one quest play; complete and retire send it back.
	/// </summary>
	public static string CreateQuestToken()
	{
		return System.Guid.NewGuid().ToString( "N" );
	}

	public class RequestSendForm
	{
		/// <summary>クエストトークン</summary>
		public string qt = string.Empty;
		/// <summary>クエストID</summary>
		public int qid;
		/// <summary>デッキ番号</summary>
		public int did;
		/// <summary>助っ人のユーザーID, カードID, 武器ID (0: なし)</summary>
		public int fid;
		public int fcid;
		public int fwid;
		/// <summary>1: ハード</summary>
		public int hard;
	}

	/// <summary>
	/// ハンデキャップ. A starting HP or SP below 0 is not overwritten.
	/// </summary>
	[System.Serializable]
	public class Handicap
	{
		public int initHp = -1;
		public int initSp = -1;
		/// <summary>変身数加算</summary>
		public int addSpr;
		/// <summary>1: そのカテゴリのスキルを使えない</summary>
		public int banHeal;
		public int banNearAttack;
		public int banFarAttack;
		public int banReinforcement;

		public bool IsHandicapHP { get { return initHp >= 0; } }
		public bool IsHandicapSP { get { return initSp >= 0; } }
		public int InitHP { get { return initHp; } }
		public int InitSP { get { return initSp; } }
		public int AddSPR { get { return addSpr; } }
		public bool IsBanOnHeal { get { return banHeal != 0; } }
		public bool IsBanOnNearAttack { get { return banNearAttack != 0; } }
		public bool IsBanOnFarAttack { get { return banFarAttack != 0; } }
		public bool IsBanOnReinforcement { get { return banReinforcement != 0; } }

		public bool IsHandicap
		{
			get { return IsHandicapHP || IsHandicapSP || addSpr != 0 || IsBanOnHeal || IsBanOnNearAttack || IsBanOnFarAttack || IsBanOnReinforcement; }
		}
	}

	/// <summary>
	/// An action skill used in the quest, with the effects its touch actions show.
	/// </summary>
	[System.Serializable]
	public class ActionSkill
	{
		public int skillId;
		public List<int> touchEffectIds = new List<int>();

		public List<int> GetTouchEffectIds()
		{
			return touchEffectIds;
		}
	}

	[System.Serializable]
	public class Stage
	{
		/// <summary>
		/// An enemy placed on the stage: where and when it appears and what it drops.
		/// </summary>
		[System.Serializable]
		public class Enemy
		{
			public int id;
			public int spawnId;
			public int group;
			/// <summary>EnemyParam の smonId</summary>
			public int smonId;
			public int appear;
			/// <summary>1: ボス</summary>
			public int boss;
			public int clusterId;
			/// <summary>StageEnemyParamTable.StageParam</summary>
			public int stageParam;
			public int val1;
			public int val2;
			public int dropId;
			public int dropNum;
			public int cardId;
			public int cardNum;
			public int weaponId;
			public int ornamentId;
			public int itemId;

			public bool IsBoss() { return boss != 0; }
		}

		/// <summary>
		/// The parameters of a kind of enemy in this quest.
		/// </summary>
		[System.Serializable]
		public class EnemyParam
		{
			public XorInt smonId = 0;
			public XorInt monsterId = 0;
			public XorInt hp = 0;
			public XorInt atk = 0;
			public XorInt def = 0;
			public XorInt hit = 0;
			public XorInt agi = 0;
			public XorInt level = 0;
			public XorInt weaponId = 0;
			public XorInt gold = 0;
			public XorInt exp = 0;
			public float scale = 1.0f;
			public float range;
			/// <summary>AI番号 (負: AIなし)</summary>
			public int ai = -1;
			public int hpBarNum = 1;
			public int scoreKey1;
			public int scoreVal1;
			public int scoreVal1_2;
		}

		/// <summary>
		/// A gimmick placed on the stage (StageData.PlacementObject.id) with its parameters and
		/// drops.
		/// </summary>
		[System.Serializable]
		public class PlacementObject
		{
			public int id;
			public int atk;
			public int def;
			public int hp;
			public int atkId;
			public int di;
			public int lv;
			public int dropValue1;
			public int gold;
			public int exp;
			public int dropId;
			public int dropNum;
			public int cardId;
			public int cardNum;
			public int weaponId;
			public int ornamentId;
			public int itemId;
		}

		public int stageId;
		/// <summary>床の攻撃</summary>
		public int atkId;
		public List<Enemy> enemies = new List<Enemy>();
		/// <summary>このステージの敵のパラメータ (Enemy.smonId で引く)</summary>
		public List<EnemyParam> enemyParams = new List<EnemyParam>();
		public List<PlacementObject> placementObjects = new List<PlacementObject>();
	}

	[System.Serializable]
	public class Tips
	{
		public int startId;
		public int startTipsIndex;
		public int endId;
		public int endTipsIndex;
	}

	[System.Serializable]
	public class ContinueCost
	{
		/// <summary>1人復活させるクリスタル数</summary>
		public int one;
	}

	[System.Serializable]
	public class Param
	{
		/// <summary>クエストトークン</summary>
		public string qt = string.Empty;
		/// <summary>抽選されたクエスト目的 (空: クリア条件を出す)</summary>
		public string lotObjective = string.Empty;
		/// <summary>タイムアタックの制限時間 (秒, 0: タイムアタックでない)</summary>
		public float timeAttackTime;
		public Tips tips = new Tips();
		public ContinueCost continueCostList = new ContinueCost();
		/// <summary>null: ハンデなし</summary>
		public Handicap handicap;
		public List<ActionSkill> actionSkills = new List<ActionSkill>();
		public List<Stage> stages = new List<Stage>();
	}

	public Param result = new Param();
}
