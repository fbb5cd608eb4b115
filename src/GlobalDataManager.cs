/*
 * Keeps game state that must outlive scene changes in one singleton: player, config, account, the
 * current quest and area, read and tutorial flags, and tables loaded from assets. Awake restores
 * the account, config and common save data from SaveData, or rebuilds all of them with
 * CreateSaveData when loading fails, then sets frame rate, sleep mode and default colors. Pausing
 * or quitting registers the town construction notification and writes config and common data back
 * through SaveApplicationData. The Load coroutines fetch binary or JSON assets through
 * ResourceManager and parse them into lookup tables, and most failures send the game to the Fatal
 * out-game scene. m_CurrentTime derives the server clock from the last SetServerTime call plus the
 * local time elapsed since then.
 */
using System;
using System.IO;
using System.Text;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using ExLib;
using ExLib.Serialization;
using App.Network;

/// <summary>
/// 全てのシーンで共通となるデータを管理.
/// シーンが跨がる度に破棄されてはならない情報
/// </summary>
public class GlobalDataManager : Singleton<GlobalDataManager>
{
	/// <summary>
	/// ゲーム上で自然と扱う誤差の目安
	/// </summary>
	public static readonly float Epsilon = 0.00001f;
	
	/// <summary>
	/// 手持ちサイズの最大
	/// </summary>
	public const int HandUnitMaxNum = 4;

	/// <summary>
	/// 新しい勇者のシーボルト
	/// </summary>
	public const int CardId_Hero = 10100000;
	/// <summary>
	/// 新しい戦乙女のエイル
	/// </summary>
	public const int CardId_Heroine = 20600000;
	/// <summary>
	/// ルヴィオラ
	/// </summary>
	public const int CardId_Rival = 10400010;

	/// <summary>
	/// 石の魔王軍フナコシ(武器中)
	/// </summary>
	public const int CardId_Funassyi_globe = 10200920;
	/// <summary>
	/// 石の魔王軍フナコシ(武器外)
	/// </summary>
	public const int CardId_Funassyi_sword = 10100930;

	/// <summary>
	/// ゲーム全体で使用するID
	/// </summary>
	public class UID
	{
		/// <summary>
		/// ユニットID UnitModel.Param.idに代入する用
		/// </summary>
		public ulong m_CardUID;
		/// <summary>
		/// 武器ID
		/// </summary>
		public ulong m_WeaponUID;
		/// <summary>
		/// 建物ID
		/// </summary>
		public ulong m_BuildingUID;
	}
	/// <summary>
	/// Static, so every reference sees one shared set of ids; CreateSaveData replaces it with a
	/// fresh UID whose three fields start at zero.
	/// </summary>
	public static UID m_UID = new UID();

	/// 再起動が必要なフラグ
	public bool NeedReboot = false;
	/// 再取得が必要なフラグ
	public bool m_IsResetUser = false;

	/// <summary>
	/// プレイヤー情報
	/// </summary>
	public PlayerModel.Param m_Player = new PlayerModel.Param();

	/// <summary>
	/// 各種設定データ
	/// </summary>
	public ConfigModel.Param m_Config = new ConfigModel.Param();

	/// <summary>
	/// アセットディレクトリで使用する言語
	/// </summary>
	int m_PlayerLanguageId = 1;
	/// <summary>
	/// Until a player with a positive id exists, the registration-time language is reported
	/// instead, so a caller during sign-up and a caller after login may see different values.
	/// </summary>
	public int PlayerLanguageId
	{
		get
		{
			// No player, no info, or an id of zero or less means there is no account yet, so the
			// value stored under RegisterLanguage is returned.
			if(m_Player == null || m_Player.info == null || m_Player.info.id <= 0) {
				return RegistPlayerLanguageId;
			}
			// Re-reads the stored value on every get, defaulting to 1 when the key is absent, and
			// caches it in the field that the setter compares against.
			return m_PlayerLanguageId = SaveData.GetInt(SaveData.Key.Language, 1);
		}
		set {
			// Writing the same value as the cached one skips both SetInt and the disk Save; the
			// cache is refreshed only by a get or a changing set.
			if(m_PlayerLanguageId != value) {
				m_PlayerLanguageId = value;
				SaveData.SetInt(SaveData.Key.Language, m_PlayerLanguageId);
				SaveData.Save();
			}
		}
	}
	int m_RegistPlayerLanguageId = 1;
	public int RegistPlayerLanguageId
	{
		// Always read from SaveData with a default of 1; the field only caches the last value read
		// or written.
		get { return m_RegistPlayerLanguageId = SaveData.GetInt(SaveData.Key.RegisterLanguage, 1); }
		// Unlike PlayerLanguageId, every set writes and saves, even when the value is unchanged.
		set {
			m_RegistPlayerLanguageId = value;
			SaveData.SetInt(SaveData.Key.RegisterLanguage, m_RegistPlayerLanguageId);
			SaveData.Save();
		}
	}

	/// <summary>
	/// アリーナリセット時間
	/// </summary>
	public AreaResetInfoModel.Param m_AreaResetInfo = new AreaResetInfoModel.Param();

	/// <summary>
	/// 環境設定用
	/// </summary>
	[Serializable]
	public class Environment
	{
		/// <summary>
		/// true なら武器ガチャ時に結果演出を自動で呼ぶ
		/// false は無し
		/// </summary>
		public bool autoOpenWeaponGacha = false;
		/// <summary>
		/// true ならイベントクエストの時に表示をあえて飛ばす
		/// </summary>
		public bool autoOpenEventQuest = false;
		/// <summary>
		/// true なら3x3オートがマップガチャ時に有効になる
		/// </summary>
		public bool autoPullMapGacha = false;

		/// <summary>
		/// オートマップガチャの回数
		/// </summary>
		public int autoPullMapGachaNum = -1;
	
		/// <summary>
		/// true なら武器マップガチャ時に結果演出を自動で呼ぶ
		/// false は無し
		/// </summary>
		public bool autoPullMapWeaponGacha = false;
	
		/// <summary>
		/// true なら城内の戦士長ガチャで結果演出を自動で呼ぶ
		/// false は無し
		/// </summary>
		public bool autoOpenInnLeaderSoul = false;

		/// <summary>
		/// true なら勇者商店を開いた時に自動で呼ぶ
		/// false は無し
		/// </summary>
		public bool autoOpenWeaponShop = false;
	
		/// <summary>
		/// クリスタル購入で結果演出を自動で呼ぶ
		/// </summary>
		public bool autoOpenPurchaseCrystal = false;
	
		/// <summary>
		/// クエストクリアフラグ
		/// </summary>
		public bool isQuestClear = false;
	
		/// <summary>
		/// 勇者商店、強化を開くか取得
		/// </summary>
		public bool autoOpenWeaponShopEnhance = false;
	
		/// <summary>
		/// 勇者商店、進化を開くか取得
		/// </summary>
		public bool autoOpenWeaponShopUpgrade = false;
	
		/// <summary>
		/// 勇者商店、変更を開くか取得
		/// </summary>
		public bool autoOpenWeaponShopChange = false;

		/// <summary>
		/// true なら城内のコープ4ガチャで結果演出を自動で呼ぶ
		/// false は無し
		/// </summary>
		public bool autoOpenCoop4 = false;
	
		/// <summary>
		/// true なら城内のコープ2ガチャで結果演出を自動で呼ぶ
		/// false は無し
		/// </summary>
		public bool autoOpenCoop2 = false;

		/// <summary>
		/// 1P
		/// </summary>
		public bool autoOpenSingle2P = false;
		public int Single2PQuestId = -1;
		public int Single2PLobbyId = 0;
		public int coopDifficulty = 0;
		
		/// <summary>
		/// true なら購入アイテム購入時結果演出を自動で呼ぶ
		/// false は無し
		/// </summary>
		public bool autoOpenPurchaseItem = false;
		
		/// <summary>
		/// 初期装備
		/// </summary>
		public DefaultWeaponModel.Param defaultWeapons = new DefaultWeaponModel.Param();
	}
	/// <summary>
	/// SaveApplicationData writes config and common data but not this object, and CreateSaveData
	/// replaces it with a new one holding default values.
	/// </summary>
	public Environment m_Environment = new Environment();
	
	/// <summary>
	/// アカウント情報
	/// </summary>
	[Serializable]
	public class Account
	{
		/// <summary>
		/// 再起動で残るトークン
		/// </summary>
		public string token = string.Empty;

		/// <summary>
		/// プッシュ通知用ハッシュ
		/// </summary>
		public string userHash = string.Empty;

		/// <summary>
		/// アカウント連携用メールアドレス
		/// </summary>
		public string mailAddress = string.Empty;

		/// <summary>
		/// gamecenter 
		/// </summary>
		public string gmailAddress = string.Empty;

		/// <summary>
		/// 接続先
		/// </summary>
		public int region;

		public override string ToString()
		{
			// Formats all five fields, token and mail addresses included, into one bracketed line.
			return string.Format("[Account: token={0}, userHash={1}, mailAddress={2}, gmailAddress={3}, region={4}]", token, userHash, mailAddress, gmailAddress, region);
		}
	}
	/// <summary>
	/// Restored from the Account key by LoadSaveData; CreateSaveData writes a new empty one back
	/// under that key.
	/// </summary>
	public Account m_Account = new Account();

	/// <summary>
	/// 一時共通保存データ
	/// </summary>
	[Serializable]
	public class CommonSaveData
	{
		/// <summary>
		/// インゲームのロケーションメニューボタン表示用
		/// 編成を開いた時に数値保存しておくと、メニュー表示時に利用できる
		/// </summary>
		public int deckNo = 0;
		
		/// <summary>
		/// Per-screen display values stored inside the common save data, so SaveApplicationData
		/// persists them with the rest.
		/// </summary>
		[Serializable]
		public class ShowParam{
			public int hint = 0;
			public int questFailedHint = 0;
			public int unitEdit = 0;
			public int unitDetail = 0;
			public int weaponDetail = 0;

			/// <summary>
			/// クエストがヒントを出すよう設定してるなら、それを使う
			/// 設定されてる状態でインゲーム以外にいる時は、クエスト本体が返るので無視。
			/// それらのより詳細な情報がいる場合は、これを使わないでクエストで明示的に取得する事。
			/// </summary>
			public int HintIfQuestHas{
				get{
					// In the InGame scene, a generated quest with a positive start tips id
					// overrides the stored hint with its start tips index.
					if(
						Singleton<GlobalDataManager>.I.m_CurrentGeneratedQuest.tips.startId > 0
						&& Singleton<SceneManager>.I.IsTargetScene(SceneManager.Scene.InGame)
					) {
						return Singleton<GlobalDataManager>.I.m_CurrentGeneratedQuest.tips.startTipsIndex;
					}
					
					// ゲーム終了であり、かつ、現在のシーンが GameuManager のシーン(以前のシーン)で
					// まだシーンが変わってない状態。
					if(
						Singleton<GlobalDataManager>.I.m_CurrentGeneratedQuest.tips.endId > 0
						&& Singleton<SceneManager>.I.IsTargetOldScene(SceneManager.Scene.InGame)
						&& Singleton<OutGameManager>.IsValid()
						&& Singleton<OutGameManager>.I.GetCurrentScene() == OutGameManager.Scene.GoToInGame
					) {
						// Only this case and the InGame case above read from the generated quest;
						// every other state falls through to the stored hint.
						return Singleton<GlobalDataManager>.I.m_CurrentGeneratedQuest.tips.endTipsIndex;
					}
					
					// The value last stored in hint, 0 for a new save.
					return hint;
				}
			}
		}
		/// <summary>
		/// 各種 状態セーブ用
		///   ヒント
		///   ユニット編成
		///   ユニット詳細
		///   武器詳細
		/// </summary>
		public ShowParam showParam = new ShowParam();


		/// <summary>
		/// 各ページソート、フィルタ情報
		/// </summary>
		[Serializable]
		public class Sort
		{
			/// <summary>
			/// ソート対象
			/// </summary>
			public ConfigModel.Param.SortTypeCharacter unitEditType;
			
			/// <summary>
			/// 昇順降順
			/// </summary>
			public ConfigModel.Param.SortOrder unitEditOrder;
			
			/// <summary>
			/// ソート対象
			/// </summary>
			public ConfigModel.Param.SortTypeWeapon weaponEditType;
			
			/// <summary>
			/// 昇順降順
			/// </summary>
			public ConfigModel.Param.SortOrder weaponEditOrder;
		}
		/// <summary>
		/// Sort keys and orders for the unit and weapon edit screens, typed by enums from
		/// ConfigModel.Param and starting at their default values.
		/// </summary>
		public Sort sort_v2 = new Sort();
		
		/// <summary>
		/// 各ページソート、フィルタ情報
		/// </summary>
		[Serializable]
		public class Filter
		{
			/// <summary>
			/// フィルタ対象
			/// </summary>
			public List<ConfigModel.Param.FilterTypeCharacter> unitEditFilterTypes = new List<ConfigModel.Param.FilterTypeCharacter>();
			
			/// <summary>
			/// フィルタ対象
			/// </summary>
			public List<ConfigModel.Param.FilterTypeWeapon> weaponEditFilterTypes = new List<ConfigModel.Param.FilterTypeWeapon>();
			
			/// <summary>
			/// ストレージ表示フィルタ
			/// </summary>
			public List<Refer.BuildingCategory> buildingStorageFilterTypes = new List<Refer.BuildingCategory>();
		}
		/// <summary>
		/// All three filter lists start empty, which is what a new save holds.
		/// </summary>
		public Filter filter = new Filter();

		/// <summary>
		/// ヘルパー検索時の役職ラベル保存用
		/// </summary>
		public string helperInfoTypelabel = string.Empty;

		
		
		/// <summary>
		/// 読んだデータ
		/// </summary>
		[Serializable]
		public class Read
		{
			/// <summary>
			/// フラグを0に戻し、2が来たらスキップできる
			/// </summary>
			public bool movie = false;

			/// <summary>
			/// タイトル選択肢スキップ、バージョンアップがあったら再チェックする
			/// </summary>
			public string titleSkipVersionName = string.Empty;

			/// <summary>
			/// お知らせの最終読み込みId
			/// </summary>
			public int lastNewsId = -1;

			/// <summary>
			/// おすすめアップデート確認用
			/// </summary>
			public string lastRecommendUpdateVersionName = string.Empty;

			/// <summary>
			/// エリア会話
			/// </summary>
			public List<string> areaTalk = new List<string>();

			/// <summary>
			/// ロケーション会話
			/// </summary>
			public List<string> locationTalk = new List<string>();

			/// <summary>
			/// エリアスポーン
			/// </summary>
			public List<sInt> areaSpawn = new List<sInt>();

			/// <summary>
			/// スポーンしてるロケーション
			/// ★注：リセットされる
			/// </summary>
			public List<sInt> locationSpawn = new List<sInt>();

			/// <summary>
			/// スポーンしてるロケーション
			/// ★HARD用
			/// ★注：リセットされる
			/// </summary>
			public List<sInt> locationSpawnHard = new List<sInt>();

			/// <summary>
			/// チュートリアル
			/// </summary>
			public List<string> tutorial = new List<string>();

			/// <summary>
			/// 会話した施設
			/// </summary>
			public List<string> townBuilding = new List<string>();

			/// <summary>
			/// 置物
			/// </summary>
			public List<sInt> townDecoration = new List<sInt>();

			/// <summary>
			/// 読んだかどうか
			/// </summary>
			public void SetAreaTalk(string name)
			{
				// The set methods in Read share one pattern: ask the matching Is method first so
				// the list never gets a duplicate. Null or empty names count as already read, so
				// they are never stored.
				if(IsAreaTalk(name))
					return;
				areaTalk.Add(name);
			}

			/// <summary>
			/// 読んだかどうか
			/// </summary>
			public bool IsAreaTalk(string name)
			{
				// A null or empty name returns true, which callers see as already read.
				if(string.IsNullOrEmpty(name))
					return true;
				return areaTalk.Contains(name);
			}

			/// <summary>
			/// 読んだかどうか
			/// </summary>
			public void SetLocationTalk(string name)
			{
				if(IsLocationTalk(name))
					return;
				locationTalk.Add(name);
			}

			/// <summary>
			/// 読んだかどうか
			/// </summary>
			public bool IsLocationTalk(string name)
			{
				if(string.IsNullOrEmpty(name)) {
					// 素材変換「2」では "" がセットされるのは仕様
					return true;
				}
				// Contains is a linear search, so its cost grows with the number of talks read.
				return locationTalk.Contains(name);
			}

			/// <summary>
			/// エリアスポーン
			/// </summary>
			public void SetAreaSpawn(int aId)
			{
				if(IsAreaSpawn(aId))
					return;
				// Ids are stored wrapped in sInt and matched later by its n field.
				areaSpawn.Add(new sInt(aId));
			}

			/// <summary>
			/// エリアスポーン
			/// </summary>
			public bool IsAreaSpawn(int aId)
			{
				// Find returns null when no wrapper has n equal to the id, so the result is true
				// only for an id that was stored.
				return ((areaSpawn.Find(i => i.n == aId) != null) ? true : false);
			}

			/// <summary>
			/// ロケーションスポーン
			/// </summary>
			public void SetLocationSpawn(int lId)
			{
				if(IsLocationSpawn(lId))
					return;
				locationSpawn.Add(new sInt(lId));
			}

			/// <summary>
			/// ロケーションスポーン
			/// </summary>
			public bool IsLocationSpawn(int lId)
			{
				return ((locationSpawn.Find(i => i.n == lId) != null) ? true : false);
			}

			/// <summary>
			/// ロケーションスポーン
			/// </summary>
			public void SetLocationSpawnHard(int lId)
			{
				if(IsLocationSpawnHard(lId))
					return;
				// Hard mode keeps its own list, so the same location id can be marked in one list
				// and not in the other.
				locationSpawnHard.Add(new sInt(lId));
			}

			/// <summary>
			/// ロケーションスポーン
			/// </summary>
			public bool IsLocationSpawnHard(int lId)
			{
				return ((locationSpawnHard.Find(i => i.n == lId) != null) ? true : false);
			}

			/// <summary>
			/// チュートリアルアクセスした場合のフラグ(今んトコ1回見たら消える)
			/// 通常はチュートリアル見たかどうか
			/// </summary>
			public void SetTutorial(string name)
			{
				// Each tutorial name is recorded once; UnsetTutorial removes it again so the same
				// tutorial reads as unseen.
				if(IsTutorial(name))
					return;
				tutorial.Add(name);
			}

			/// <summary>
			/// チュートリアルアクセスした場合のフラグ(今んトコ1回見たら消える)
			/// 通常はチュートリアル見たかどうか
			/// </summary>
			public bool IsTutorial(string name)
			{
				if(string.IsNullOrEmpty(name))
					return true;
				return tutorial.Contains(name);
			}

			/// <summary>
			/// チュートリアルアクセスした場合のフラグ(今んトコ1回見たら消える)
			/// 通常はチュートリアル見たかどうか
			/// </summary>
			public void UnsetTutorial(string name)
			{
				if(string.IsNullOrEmpty(name))
					return;
				// List.Remove drops only the first match; since SetTutorial never adds duplicates,
				// that clears the flag entirely.
				tutorial.Remove(name);
			}

			/// <summary>
			/// タウン施設会話フラグのセット
			/// </summary>
			public void SetTownBuilding(string name)
			{
				if(IsTownBuilding(name))
					return;
				townBuilding.Add(name);
			}

			/// <summary>
			/// タウン施設会話フラグの確認
			/// </summary>
			public bool IsTownBuilding(string name)
			{
				if(string.IsNullOrEmpty(name))
					return true;
				return townBuilding.Contains(name);
			}

			/// <summary>
			/// タウン飾り物フラグのセット
			/// </summary>
			public void SetTownDecoration(int id)
			{
				if(IsTownDecoration(id))
					return;
				townDecoration.Add(new sInt(id));
			}

			/// <summary>
			/// タウン飾り物フラグの確認
			/// </summary>
			public bool IsTownDecoration(int id)
			{
				// Same lookup as IsAreaSpawn, over the decoration list.
				return ((townDecoration.Find(i => i.n == id) != null) ? true : false);
			}
			
			/// <summary>
			/// フラグが立ってるルヴィオラます
			/// これによって施設名を読んでいるかどうかを調べる。
			/// </summary>
			public bool IsMetKyle()
			{
				// Each IsMet and IsLeave check is only a location-talk lookup on a fixed talk key;
				// it turns true once SetLocationTalk has been called with that key.
				return IsLocationTalk("talk_quest_0001_after");
			}
			
			/// <summary>
			/// フラグが立ってるルヴィオラます
			/// これによって施設名を読んでいるかどうかを調べる。
			/// </summary>
			public bool IsMetHelena()
			{
				return IsLocationTalk("talk_quest_0002_before");
			}
			
			/// <summary>
			/// フラグが立ってるルヴィオラます
			/// これによって施設名を読んでいるかどうかを調べる。
			/// </summary>
			public bool IsMetBaron()
			{
				return IsLocationTalk("talk_quest_0003_after");
			}
			
			/// <summary>
			/// フラグが立ってるルヴィオラます
			/// これによって施設名を読んでいるかどうかを調べる。
			/// </summary>
			public bool IsMetRune()
			{
				return IsLocationTalk("talk_quest_0002_after");
			}
			
			/// <summary>
			/// フラグが立ってるルヴィオラます
			/// これによって施設名を読んでいるかどうかを調べる。
			/// </summary>
			public bool IsMetAiris()
			{
				return IsLocationTalk("talk_quest_0005_after");
			}
			
			/// <summary>
			/// ジュストアクセスフラグ
			/// </summary>
			public bool IsLeaveKyle()
			{
				return IsLocationTalk("talk_quest_0109_after");
			}
		}
		/// <summary>
		/// Read state is part of CommonSaveData, so it is saved and restored with it.
		/// </summary>
		public Read read = new Read();
		
		/// <summary>
		/// 建物の建築数 ※建築物ストレージに利用
		/// </summary>
		[Serializable]
		public class BuildingHaveNum
		{
			/// <summary>
			/// 建物ID
			/// </summary>
			public sInt bId;
			/// <summary>
			/// 建築数
			/// </summary>
			public sInt num;
		}
		/// <summary>
		/// One entry per building id, kept unique because SetTownBuildingHaveNum updates an
		/// existing entry in place.
		/// </summary>
		public List<BuildingHaveNum> townBuildingHaveNum = new List<BuildingHaveNum>();
		
		/// <summary>
		/// 建物の建築数にアクセスしたかどうか
		/// </summary>
		public sInt townBuildingHaveNumAccessed = new sInt(0);

		/// <summary>
		/// 装飾物の方向
		/// </summary>
		[Serializable]
		public class BuildingDirection
		{
			/// <summary>
			/// 建物ID
			/// </summary>
			public sInt ubid;
			/// <summary>
			/// 方向
			/// </summary>
			public sInt direction;
		}
		/// <summary>
		/// One entry per ubid, kept unique by SetTownBuildingDirection.
		/// </summary>
		public List<BuildingDirection> townDecorationDirection = new List<BuildingDirection>();

		/// <summary>
		/// 直近にログインボーナスをチェックした時刻
		/// </summary>
		public string lastCheckLoginBonusClock = string.Empty;
		
		/// <summary>
		/// 最終的にいた国に入るかどうかを見る
		/// </summary>
		public bool isLastDifficultHard = false;

		/// <summary>
		/// ラストにした最後のエリアが特殊エリアかどうか
		/// </summary>
		public bool isLastQuestEvent = false;


		/// <summary>
		/// 再開用（決着がプレイヤー勝利である場合に現在のエリアのDifficultで再開する）
		/// </summary>
		public int lastWorldId = -1;

		/// <summary>
		/// 再開用（決着がプレイヤー勝利である場合に現在のエリアで再開する）
		/// </summary>
		public int lastAreaId = -1;
		
		/// <summary>
		/// 再開用（決着がプレイヤー勝利である場合に現在のロケーションで再開する）
		/// </summary>
		public int lastLocationId = -1;
		
		/// <summary>
		/// リザルトに行く前にゲームでいたか
		/// 通信切断後、復帰の際にリザルトに行くか、復帰するか判断するのに使う
		/// </summary>
		public bool enableLastEventResume = false;

		/// <summary>
		/// ビフレストが使えるかどうかのフラグ
		/// </summary>
		public bool hasFirstRainbow = true;

		/// <summary>
		/// ポストクエストから再挑戦したい時のエリアIDを格納しておく
		/// </summary>
		public int postAreaId = -1;

		/// <summary>
		/// GameCenter関連
		/// </summary>
		public bool isGameCenterSignedin = false;
		
		/// <summary>
		/// イベントモードかどうか
		/// </summary>
		public bool isEventMode = false;
		
		/// <summary>
		/// クルセイドであるか
		/// </summary>
		public bool isCrusadeMode = false;


		/// <summary>
		/// グラフィック設定推奨
		/// </summary>
		public bool isGraphicsRecommended = false;
		
		public void ResetLoginBonusClock()
		{
			// An empty value makes the next IsCheckLoginBonusClock return true.
			lastCheckLoginBonusClock = string.Empty;
		}

		public bool IsCheckLoginBonusClock()
		{
			// No stored clock yet, so a check is due.
			if(string.IsNullOrEmpty(lastCheckLoginBonusClock))
				return true;
		
			try
			{
				// DateTime.Parse uses the current culture, the same culture ToString used in
				// UpdateCheckLoginBonusClock; text that fails to parse lands in the catch.
				var checkedClock = DateTime.Parse(lastCheckLoginBonusClock);
				DateTime now = DateTime.Now;
				// The date and the hour of day are compared, so any change of day or hour reads
				// as due.
				return (now.Date != checkedClock.Date || now.Hour != checkedClock.Hour) ? true : false;
			}
			catch(Exception)
			{
				// Unparsable text counts as due instead of blocking the check.
				return true;
			}
		}
	
		public void UpdateCheckLoginBonusClock()
		{
			try
			{
				var now = DateTime.Now;
				// Minutes and seconds are cut to zero, so the stored value marks the start of the
				// hour: checking at 14:37 stores 14:00, and the next check is due from 15:00 or on
				// a new date.
				lastCheckLoginBonusClock = new DateTime(now.Year, now.Month, now.Day, now.Hour, 0, 0).ToString();
			}
			catch(UnityException)
			{
				// Clearing the stored clock means the next IsCheckLoginBonusClock call returns
				// true.
				lastCheckLoginBonusClock = string.Empty;
			}
		}

		/// <summary>
		/// 建物の建築数のセット
		/// </summary>
		public void SetTownBuildingHaveNum(int bId, int num)
		{
			// An existing entry's count is replaced; otherwise a new entry is appended.
			var haveNum = townBuildingHaveNum.Find(i => i.bId.n == bId);
			if(haveNum != null) {
				haveNum.num = new sInt(num);
			}
			else {
				haveNum = new BuildingHaveNum();
				haveNum.bId = new sInt(bId);
				haveNum.num = new sInt(num);
				townBuildingHaveNum.Add(haveNum);
			}
		}

		/// <summary>
		/// 建物の建築数
		/// </summary>
		public int GetTownBuildingHaveNum(int bId)
		{
			// Buildings with no entry report 0.
			int builtCount = 0;
			var haveNum = townBuildingHaveNum.Find(i => i.bId.n == bId);
			if(haveNum != null) {
				builtCount = haveNum.num.n;
			}
			return builtCount;
		}

		/// <summary>
		/// 建物の建築数の初回アクセスフラグ
		/// </summary>
		public void SetTownBuildingHaveNumAccessed()
		{
			// Sets the access marker to 1; nothing here sets it back to 0, but a new
			// CommonSaveData starts at 0.
			townBuildingHaveNumAccessed = new sInt(1);
		}

		/// <summary>
		/// 建物の建築数の初回アクセスフラグがfalseか
		/// </summary>
		public bool IsTownBuildingHaveNumAccessFirst()
		{
			// True while the marker is still 0, that is, before SetTownBuildingHaveNumAccessed has
			// run for this save data.
			return (townBuildingHaveNumAccessed.n == 0);
		}

		/// <summary>
		/// 装飾物の方向
		/// </summary>
		public void SetTownBuildingDirection(int ubid, int direction)
		{
			// A new ubid is appended before its direction is set, so new and existing entries both
			// end up with the given direction.
			var dir = townDecorationDirection.Find(o => o.ubid.n == ubid);
			if(dir == null) {
				dir = new BuildingDirection();
				dir.ubid = new sInt(ubid);
				// 同じubidが存在しないので、追加する
				townDecorationDirection.Add(dir);
			}
			dir.direction = new sInt(direction);
		}

		/// <summary>
		/// 装飾物の方向を削除する
		/// </summary>
		public void RemoveTownBuildingDirection(int ubid)
		{
			// A ubid with no entry is ignored.
			var dir = townDecorationDirection.Find(o => o.ubid.n == ubid);
			if(dir != null) {
				townDecorationDirection.Remove(dir);
			}
		}

		/// <summary>
		/// 装飾物の方向
		/// </summary>
		public int GetTownBuildingDirection(int ubid)
		{
			var dir = townDecorationDirection.Find(o => o.ubid.n == ubid);
			if(dir == null) {
				// A ubid with no entry reads as direction 0, the same as a stored 0;
				// IsExistTownBuildingDirection tells the two apart.
				return 0;
			}
			return dir.direction.n;
		}

		/// <summary>
		/// 装飾物の方向
		/// </summary>
		public bool IsExistTownBuildingDirection(int ubid)
		{
			int index = townDecorationDirection.FindIndex(o => o.ubid.n == ubid);
			return (index != -1);
		}
	}
	/// <summary>
	/// Saved under the CommonSaveData key by SaveApplicationData and restored by LoadSaveData.
	/// </summary>
	public CommonSaveData m_CommonSaveData = new CommonSaveData();

	/// <summary>
	/// 通知タイプ
	/// </summary>
	public enum LocalNotificationType {
		/// <summary>
		/// These values are cast to int and passed as the notification type to
		/// Native.RegisterLocalNotification.
		/// </summary>
		LASTLOGIN_AFTER_3DAYS,
		LASTLOGIN_AFTER_7DAYS,
		ALL_TOWN_CONSTRUCT
	}
	/// <summary>
	/// 全施設建設完了時間
	/// </summary>
	private DateTime localNotificationTownConstructTime = new DateTime();

	/// <summary>
	/// プレイヤー所持アイテム
	/// </summary>
	public class Item
	{
		/// <summary>
		/// アイテム種類
		/// </summary>
		public enum Type
		{
			/// <summary>
			/// Values are not contiguous: GOLD follows CHARA as 2, then 3 and 4 are skipped, JEWEL
			/// is 5 and WEAPON through EXP count on to 10.
			/// </summary>
			NONE = -1,

			CHARA = 1,
			GOLD,
			JEWEL = 5,
			WEAPON,
			ORNAMENT,
			ITEM,
			SOUL,
			EXP,

		};
		/// <summary>
		/// Raw numeric type; eType casts it, and a number with no enum member still casts without
		/// error.
		/// </summary>
		public int type;
		public int num;
		public int id;
		
		public Type eType{
			get{ return (Type)type; }
		}
		
		public int rarity;
	}
	
	/// <summary>
	/// チュートリアルマネージャ
	/// </summary>
	public Tutorial m_Tutorial = new Tutorial();


	/// <summary>
	/// Filled by UpdateAssetLanguageListRequest with the hash-code strings of the lines of the
	/// language list, not the lines themselves.
	/// </summary>
	[NonSerialized]
	public List<string> m_AssetLanguages = new List<string>();
	public List<BaseModel.AssetVersionInfo> m_AssetVersionInfos = new List<BaseModel.AssetVersionInfo>();
	/// <summary>
	/// Asset name to version number, filled by UpdateAssetBundleVersionRequest; a later line for
	/// the same name overwrites an earlier one.
	/// </summary>
	public Dictionary<string, int> m_AssetVersions = new Dictionary<string, int>();
	public int crusadeEventId = -1;
	public CrusadeStatusModel m_CrusadeStatus = new CrusadeStatusModel();

	// 現在のプレイ中のイベントデータ
	public QuestEventListModel.Param m_CurrentEvent;
	// 以下現在のワールド、エリア、ロケーション、クエスト情報
	public WorldModel.Param m_CurrentWorld;
	public AreaModel.Param m_CurrentArea;
	public LocationModel.Param m_CurrentLocation;
	/// <summary>
	/// エリアリスト再取得フラグ
	/// </summary>
	public bool m_NeedReloadAreaList = false;
	[NonSerialized]
	public QuestModel.Param m_CurrentQuest;
	/// <summary>
	/// Its tips start and end values drive ShowParam.HintIfQuestHas.
	/// </summary>
	public QuestGenerateModel.Param m_CurrentGeneratedQuest;

	public bool isCrusade = false;
	public int m_ChangeAreaId = -1;

	public bool m_isShowGuildSoulboard = false;

	public WeaponModel.Param m_LastEnhancedWeapon = null;

	
	/// <summary>
	/// ヘルパー情報
	/// </summary>
	public HelperInfo m_HelperInfo = new HelperInfo();

	/// <summary>
	/// 入院中の自分のヘルパー
	/// </summary>
	public UnitModel.Param m_Helper {
		// A null m_HelperInfo makes the getter return null and the setter do nothing.
		get { return (m_HelperInfo == null) ? null : m_HelperInfo.Unit; }
		set { if(m_HelperInfo != null) m_HelperInfo.Unit = value; }
	}

	/// <summary>
	/// マルチプレイ用情報
	/// </summary>
	[Serializable]
	public class BoardParameter
	{
		public int globalRoomId = 0;// 掲示板のroomId
		public int globalFromTime = 0;// 掲示板を更新する時間
	}
	public BoardParameter m_BoardParameter = new BoardParameter();

	/// <summary>
	/// 次にプレイするクエストで参照する
	/// </summary>
	[NonSerialized]
	public Dictionary<string, StageData> m_StageDatas = new Dictionary<string, StageData>();
	[NonSerialized]
	public Dictionary<string,TextAsset> m_Maps = new Dictionary<string, TextAsset>();
	[NonSerialized]
	public Dictionary<string, UnityEngine.Object> m_MapchipPrefabs = new Dictionary<string, UnityEngine.Object>();
	[NonSerialized]
	public Dictionary<string, Texture2D> m_MapchipAttributeTextures = new Dictionary<string, Texture2D>();

	/// <summary>
	/// SaveAndClearInGameKey sets this to null, so code reading it after an abandoned game must
	/// handle null.
	/// </summary>
	public InGameManager.SaveData inGame = new InGameManager.SaveData();


	/// <summary>
	/// 現在いるタウン
	/// </summary>
	public TownModel.Param m_FriendCity = new TownModel.Param();

	/// <summary>
	/// タウンマスターデータ
	/// </summary>
	public TownMasterModel.Param townMaster = new TownMasterModel.Param();
	public RaceKillerMasterModel.Param m_RaceKillerMaster = new RaceKillerMasterModel.Param();

	/// <summary>
	/// LoadProjectileWeaponJson replaces this list with the parsed one instead of appending to it.
	/// </summary>
	[NonSerialized]
	public List<ProjectileWeapon> projectileWeapons = new List<ProjectileWeapon>();

	/// <summary>
	/// 背景効果
	/// </summary>
	[NonSerialized]
	public List<StageEnvironment> stageEnvironments = new List<StageEnvironment>();
	
	/// <summary>
	/// モンスターのモーション配列を持つDic
	/// </summary>
	[NonSerialized]
	public Dictionary<int, List<string>> monsterMotions = new Dictionary<int, List<string>>();

	/// <summary>
	/// チームの色
	/// </summary>
	public Color[] colors;
	/// <summary>
	/// Built in Awake from colors: player and enemy reuse the HP colors, followed by blue and
	/// yellow.
	/// </summary>
	public Color[] TeamColors;
	/// <summary>
	/// Indexes colors by enum value; an index past the end, such as ColorType.Max, returns white.
	/// </summary>
	public Color GetDefaultColor(ColorType colorType) { int index = (int)colorType; if(index < colors.Length) return colors[index]; return Color.white; }
	/// <summary>
	/// デフォのチームHP色
	/// </summary>
	public enum ColorType
	{
		/// <summary>
		/// Values index into colors; Max equals the number of defined colors, 3.
		/// </summary>
		PlayerHp = 0,
		EnemyHp,
		PlayerSp,
		Max,
	}

	/// <summary>
	/// UNIX時間の基準
	/// </summary>
	public static readonly DateTime UnixEpoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

	/// <summary>
	/// サーバー時刻受信時刻
	/// </summary>
	private DateTime m_ReceivedServerTime = new DateTime();
	/// <summary>
	/// サーバー時刻受信タイミングでのローカル時刻
	/// </summary>
	private DateTime m_LastServetTimeReceivedTime = new DateTime();
	
	/// <summary>
	/// 現在の時刻
	/// 表示上での端数調整等が必要な場合は考慮すること
	/// </summary>
	public DateTime m_CurrentTime
	{
		get
		{
			// Before SetServerTime runs, the received time is still the default DateTime in year
			// 1, which lies before the epoch, so an error is logged and the default DateTime is
			// returned.
			if(m_ReceivedServerTime < UnixEpoch)
			{
				Debug.LogError("ServerTime is not received yet.");
				return new DateTime();
			}
			
			double elapsedSeconds = (DateTime.UtcNow - m_LastServetTimeReceivedTime).TotalSeconds;
			// A negative gap means the local UTC clock now reads earlier than at the last receipt;
			// the default DateTime is returned then too.
			if(elapsedSeconds < 0)
			{
				Debug.LogError("m_LastServetTimeReceivedTime is the feature time.");
				return new DateTime();
			}
			
			// Example: SetServerTime(1000) and then 30 local seconds later gives the epoch plus
			// 1030 seconds. Any shift of the local clock shifts the result by the same amount.
			return m_ReceivedServerTime.AddSeconds(elapsedSeconds);
		}
	}
	
	/// <summary>
	/// 現在のサーバー時刻をセットし、合同で時刻を現在時刻を記録
	/// </summary>
	public void SetServerTime(int serverTimeStamp)
	{
		// serverTimeStamp counts seconds since the Unix epoch in UTC; the receipt instant comes
		// from UtcNow, so both times used by m_CurrentTime are UTC.
		m_ReceivedServerTime = UnixEpoch.AddSeconds((double)serverTimeStamp);
		m_LastServetTimeReceivedTime = DateTime.UtcNow;
	}
	
	/// <summary>
	/// 名前登録済みか確認
	/// </summary>
	/// <returns></returns>
	public bool IsNameRegistered()
	{
		// True for any name other than this fixed literal, an empty one included.
		return (Singleton<GlobalDataManager>.I.m_Player.info.name != "/brarovik_wcat");
	}
	

	/// <summary>
	/// バンドル分割利用フラグ
	/// デバッグでしか利用しない想定
	/// </summary>
	bool? useSplitBundle = null;
	public bool UseSplitBundle { 
		// Null (never set) and false both read as false.
		get { return (useSplitBundle != null && useSplitBundle == true); }
		// Only changing a value that was already set flags a reboot; the first assignment after
		// start or after ResetSplitBundleFlag never does.
		set {
			// フラグが変わった場合は再起動をオンにする
			if(useSplitBundle != null && useSplitBundle != value) {
				NeedReboot = true;
			}
			useSplitBundle = value;
		}
	}
	public void ResetSplitBundleFlag() { useSplitBundle = null; }

	/// <summary>
	/// プッシュ通知リンク確認用URL
	/// </summary>
	public static string NotificationUrl_News { get { return NetworkManager.APP_HOST + "news"; } }
	/// <summary>
	/// Each URL is built on every read by appending a path to NetworkManager.APP_HOST.
	/// </summary>
	public static string NotificationUrl_Help { get { return NetworkManager.APP_HOST + "help"; } }
	public static string NotificationUrl_Agreement_Play { get { return NetworkManager.APP_HOST + "tos/terms"; } }
	public static string NotificationUrl_Agreement_Crystal { get { return NetworkManager.APP_HOST + "tos/currency"; } }
	public static string NotificationUrl_Agreement_Syotori { get { return NetworkManager.APP_HOST + "tos/commercial"; } }
	public static string NotificationUrl_Agreement_Kessai { get { return NetworkManager.APP_HOST + "tos/found"; } }
	public static string NotificationUrl_Agreement_Present { get { return NetworkManager.APP_HOST + "tos/present"; } }
	public static string NotificationUrl_WeaponTradeHelp { get { return NetworkManager.APP_HOST + "tos/tradehelp"; } }
	public static string NotificationUrl_CardAgencyHelp { get { return NetworkManager.APP_HOST + "tos/agencyhelp"; } }
	public static string NotificationUrl_SecondEvolvHelp { get { return NetworkManager.APP_HOST + "tos/secondevolvhelp"; } }
	
	public bool IsReturnQuest{
		get;
		set;
	}

	/// <summary>
	/// スリープまでの時間設定
	/// </summary>
	private int sleepTimeout = SleepTimeout.SystemSetting;
	/// <summary>
	/// スリープ設定を切り替えるまでの待ち時間
	/// </summary>
	private float sleepTimeoutChangeTimer;
	
	protected override void Awake()
	{
		base.Awake();

		// 初期化
		Debug.Log("[System] awake mutual data manager");

		Native.TrackAdjustSessionStartEvent();

		// Any load failure, a missing Account key included, resets state through CreateSaveData,
		// which also writes the new defaults to storage.
		if(!LoadSaveData()) {
			// セーブデータがみつからなかったので新たに作る
			Debug.LogWarning("[System] save data load failed. create new save data.");
			CreateSaveData();
		}
		else {
			Debug.Log("[System] save data load success.");
		}

		// Reads m_Config, so it has to come after the load or create step above.
		Application.targetFrameRate = Singleton<GlobalDataManager>.I.m_Config.GetTargetFrameRate();
		// Starts with the system sleep setting, applied by the coroutine after a zero-second wait.
		SetSleepTimeOutEnable(true);
		
		//色決めor取得
		colors = new []
		{
			/* PlayerHp */		Color.green,
			/* EnemyHp */		Color.red,
			/* PlayerSp */		Color.magenta,
		};
		// Built after colors because its first two entries copy colors by ColorType index.
		TeamColors = new []
		{
			/* Player */		colors[(int)ColorType.PlayerHp],
			/* Enemy */			colors[(int)ColorType.EnemyHp],
			/* Friend */		Color.blue,
			/* Neutral */		Color.yellow,
		};
		//色決めor取得
		
		IsReturnQuest = false;
	}
	
	
	/// <summary>
	/// 暫定データ量調整
	/// </summary>
	public void AdjustmentItems()
	{
	}

	/// <summary>
	/// セーブデータ読み込み
	/// </summary>
	bool LoadSaveData()
	{
		// キーがない
		if(!SaveData.HasKey(SaveData.Key.Account)) {
			// Without an Account key nothing is restored; config and common data are not read
			// either.
			return false;
		}

		// Each GetData call may throw; fields assigned before the failure keep their loaded values
		// until Awake replaces them all through CreateSaveData.
		try {
			// アカウント情報を読み込む
			m_Account = SaveData.GetData<Account>(SaveData.Key.Account);

			// ここで通信用のTokenも復帰させる
			Singleton<NetworkManager>.I.m_TokenTemp = null;
			// The temporary network token is cleared and the saved token goes into the cookie.
			Cookie.setCookieToken(m_Account.token);

			// コンフィグ読み込み
			m_Config = SaveData.GetData<ConfigModel.Param>(SaveData.Key.Config);
        
			// 一時共通データ読み込み
			m_CommonSaveData = SaveData.GetData<CommonSaveData>(SaveData.Key.CommonSaveData);
		}
		catch {
			// ここでエラーが出た組は落とす
			return false;
		}
	
		// All three parts loaded without an exception.
		return true;
	}
	
	/// <summary>
	/// 新規にセーブファイル作成
	/// 削除系はここを叩こう
	/// </summary>
	public void CreateSaveData()
	{
		// アカウント情報保存
		m_Account = new Account();
		Singleton<NetworkManager>.I.m_TokenTemp = null;
		// The account is written under its own key here, and the Save at the end of
		// SaveApplicationData persists it together with config and common data.
		SaveData.SetData<Account>(SaveData.Key.Account, m_Account);

		// 各UID初期化
		m_UID = new UID();

		// 設定を初期状態で作成し保存
		m_Config = new ConfigModel.Param();
		
		// 一時共通データは初期値で作成し保存
		m_CommonSaveData = new CommonSaveData();
		
		// 環境
		m_Environment = new Environment();
		
		// とりあえず初期化したらplayer情報も初期化
		m_Player = new PlayerModel.Param();
		
		// Environment, player and UID are only reset in memory; this call persists config and
		// common data.
		SaveApplicationData();
	}

	/// <summary>
	/// アプリケーション終了時の処理
	/// </summary>
	void OnApplicationQuit()
	{
		// Quitting runs the same steps as a pause: notification registration, then save.
		ApplicationSuspend();
	}

	/// <summary>
	/// アプリケーション一時停止時の処理
	/// </summary>
	/// <param name='pauseStatus'>
	/// true  => 一時停止
	/// false => 一時停止から復帰
	/// </param>
	void OnApplicationPause(bool pauseStatus)
	{
		// Unity passes true when the app goes to the background and false when it returns.
		if(pauseStatus) {
			ApplicationSuspend();
		} else {
			ApplicationResume();
		}
	}

	/// <summary>
	/// アプリケーション一次停止時処理
	/// </summary>
	void ApplicationSuspend()
	{
		Debug.Log("[ApplicationSuspend]");

		// Notifications are registered before saving, and ApplicationResume cancels all of them
		// again.
		RegisterLocalNotify();

		// ゲーム停止時にセーブ
		SaveApplicationData();
	}

	/// <summary>
	/// アプリケーションデータの保存
	/// </summary>
	public void SaveApplicationData()
	{
		// コンフィグを保存
		SaveData.SetData<ConfigModel.Param>(SaveData.Key.Config, m_Config);
	
		// 共通一時保存データ
		SaveData.SetData<CommonSaveData>(SaveData.Key.CommonSaveData, m_CommonSaveData);
		
		// 実際に保存
		SaveData.Save();
	}
	
	/// <summary>
	/// 棄権時や途中放棄
	/// </summary>
	public void SaveAndClearInGameKey()
	{
		// ゲームが終わった時は扱わないようにクリア
		SaveData.DeleteKey(SaveData.Key.InGame);	// 同列に扱わないので手抜き
		// The InGame key is deleted and the in-memory copy dropped, so neither is found
		// afterwards.
		inGame = null;
		
		// 実際に保存
		SaveData.Save();
	}

	/// <summary>
	/// アプリケーション一次停止解除時処理
	/// </summary>
	void ApplicationResume()
	{
		Debug.Log("[ApplicationSuspend]");

		// ローカル通知全て削除
		Native.CancelAllLocalNotification();

		// Records a new session start, the same call Awake makes at launch.
		Native.TrackAdjustSessionStartEvent();
	}
	
	/// <summary>
	/// ローカル通知登録
	/// </summary>
	public void RegisterLocalNotify()
	{
		RegisterTownLocalNotification();
	}
	
	/// <summary>
	/// ルヴィオラ本国に施設通知登録
	/// </summary>
	private void RegisterTownLocalNotification()
	{
		// 施設を訪れていたら施設完成時間を更新する
		if(Singleton<TownManager>.IsValid())
		{
			// When a town manager exists, it updates its own registration first.
			Singleton<TownManager>.I.RegisterTownLocalNotification();
		}
		
		// 構築時間に1分のマージンがあるので
		// 直近の構築時間が分単位でズレていているかチェック
		TimeSpan ts = new TimeSpan(localNotificationTownConstructTime.Ticks - DateTime.Now.Ticks);
		int type;
		string title;
		string desc;
		int registTime;
		// Zero ticks means SetTownConstructLocalNotification has given no time, so nothing is
		// registered.
		if(0 < localNotificationTownConstructTime.Ticks)
		{
			type = (int)LocalNotificationType.ALL_TOWN_CONSTRUCT;
			title = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.SYS_LOCALNOTIFY_TOWN_CONSTRUCT_TITLE);
			desc = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.SYS_LOCALNOTIFY_TOWN_CONSTRUCT_DETAIL);
			// Seconds until completion, measured against local DateTime.Now; a completion 90
			// seconds away gives 90.
			registTime = (int)ts.TotalSeconds;
			
			// 直近の構築した施設が
			// 次のログインを促すのに三分待つ間に構築し終わると
			// ドンマイ状態になるので、リアルタイム経過を再度確認する
			ts = new TimeSpan(localNotificationTownConstructTime.Ticks - DateTime.Now.Ticks);
			// The remaining time is measured again, and registration is skipped once it is zero or
			// less, so a completion already past raises no notification.
			if(0 < ts.TotalSeconds)
			{
				Native.RegisterLocalNotification(
					type,
					title,
					desc,
					registTime
				);
			}
		}
	}
	
	/// <summary>
	/// ルヴィオラ本国に施設通知登録
	/// </summary>
	public void SetTownConstructLocalNotification(DateTime time)
	{
		// Stored as given and later compared with local DateTime.Now, so callers pass a local
		// time.
		localNotificationTownConstructTime = time;
	}
	
	/// <summary>
	/// 3日以内に起動する場合、
	/// 3日以降立ち上げなかった時に通知するようにする
	/// </summary>
	private void RegisterLastloginAfter3DaysLocalNotification()
	{
		int type = (int)LocalNotificationType.LASTLOGIN_AFTER_3DAYS;
		string title = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.SYS_LOCALNOTIFY_LASTLOGIN_3DAY_TITLE);
		string desc = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.SYS_LOCALNOTIFY_LASTLOGIN_3DAY_DETAIL);
		// 60 * 60 * 24 * 3 = 259200 seconds, three days after registration.
		int registTime = 60 * 60 * 24 * 3;
		Native.RegisterLocalNotification(
			type,
			title,
			desc,
			registTime
		);
	}
	
	/// <summary>
	/// 7日以内に起動しなかった場合、
	/// 7日以降立ち上げなかった時に通知するようにする
	/// </summary>
	private void RegisterLastloginAfter7DaysLocalNotification()
	{
		int type = (int)LocalNotificationType.LASTLOGIN_AFTER_7DAYS;
		string title = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.SYS_LOCALNOTIFY_LASTLOGIN_7DAY_TITLE);
		string desc = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.SYS_LOCALNOTIFY_LASTLOGIN_7DAY_DETAIL);
		// 60 * 60 * 24 * 7 = 604800 seconds, seven days after registration.
		int registTime = 60 * 60 * 24 * 7;
		Native.RegisterLocalNotification(
			type,
			title,
			desc,
			registTime
		);
	}
	
	/// <summary>
	/// 旧アセットキャッシュ削除フラグ
	/// EmptySceneでフラグが建てられ、キャッシュ削除と再起動が行われます。
	/// </summary>
	public static bool IsOldCacheRemoved { get; set; }
	
	/// <summary>
	/// キャッシュクリア
	/// </summary>
	public void ClearCache(bool onlyOldCache = false)
	{
		// The stored title skip version is cleared and saved before the reload, so it does not
		// carry over.
		Singleton<GlobalDataManager>.I.m_CommonSaveData.read.titleSkipVersionName = string.Empty;
	
		SaveApplicationData();
		// onlyOldCache true leaves the full-cache flag off; false turns it on. Both paths set the
		// old-cache flag before the empty scene is loaded.
		EmptyScene.IsClearCache = !onlyOldCache;
		EmptyScene.IsClearOldCache = true;
		Application.LoadLevel(SceneManager.Scene.EmptyScene.ToString());
	}
	
	/// <summary>
	/// 古いアセットキャッシュクリア
	/// </summary>
	public void ClearOldCache()
	{
		ClearCache(true);
	}
	
	/// <summary>
	/// ソフトリセット
	/// </summary>
	public void SoftReset()
	{
		Singleton<GlobalDataManager>.I.m_CommonSaveData.read.titleSkipVersionName = string.Empty;
	
		SaveApplicationData();
		// Unlike ClearCache, IsClearOldCache is left as it was.
		EmptyScene.IsClearCache = false;
		Application.LoadLevel(SceneManager.Scene.EmptyScene.ToString());
	}
	
	/// <summary>
	/// One row of the placement table: a script name and three flags, filled by
	/// LoadPlacementObjectData.
	/// </summary>
	public class PlacementObjectData
	{
		public string script;
		public bool isTargetable;
		public bool isBreakable;
		public bool isAttackable;
	}
	/// <summary>
	/// Jagged array indexed by category, then id; GetPlacementObjectData shows the id split. Rows
	/// for absent categories and slots for absent ids stay null.
	/// </summary>
	public PlacementObjectData[][] placementObjectDatas;
	public void LoadPlacementObjectDataRequest(Action onComplete)
	{
		// Starts the coroutine on this component and reports through onComplete.
		StartCoroutine(LoadPlacementObjectData(onComplete));
	}

	public IEnumerator LoadPlacementObjectData(Action onComplete, bool isPreload = false)
	{
		string path = AssetModel.Data.GetBytesAssetPath("PlacementObject");
		yield return StartCoroutine(Singleton<ResourceManager>.I.LoadAsync(
			path,
			this,
			delegate(AssetModel asset)
			{
				// In preload mode the asset is only fetched; nothing is parsed and onComplete is
				// not called.
				if(isPreload) {
					return;
				}
				
				// A missing asset or missing payload sends the game to the Fatal out-game scene.
				if(asset == null) {
					SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
					return;
				}
				if(asset.asset == null) {
					SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
					return;
				}

				TextAsset textAsset = (TextAsset)asset.asset;

				try
				{
					using (Stream stream = new MemoryStream(textAsset.bytes))
					{
						using(BinaryReader br = new BinaryReader(stream))
						{
							int pos = 0;
							int length = (int)br.BaseStream.Length;
							var dic = new Dictionary<int, Dictionary<int, PlacementObjectData>>();
							int maxCategory = 0;
							// Record layout: int category, int id, int script byte length, the
							// UTF-8 script bytes, then three booleans. pos follows the reader; the
							// third boolean has no ++pos because the loop's own ++pos counts that
							// byte.
							for(; pos < length; ++pos) {
								// BinaryReader reads each int as four little-endian bytes.
								int category = br.ReadInt32(); pos += 4;
								int id = br.ReadInt32(); pos += 4;
								int size = br.ReadInt32(); pos += 4;
								byte[] scriptBytes = br.ReadBytes(size); pos += size;
								// Converts the UTF-8 bytes to UTF-16 and decodes those, giving the
								// same string as decoding the UTF-8 directly.
								byte[] byte2 = System.Text.Encoding.Convert(
									System.Text.Encoding.UTF8,
									System.Text.Encoding.Unicode,
									scriptBytes);
								string script = System.Text.Encoding.Unicode.GetString(byte2);

								// maxCategory tracks the largest category seen, and only needs
								// checking when a category first appears.
								if(!dic.ContainsKey(category)) {
									dic.Add(category, new Dictionary<int, PlacementObjectData>());
									if(maxCategory < category) {
										maxCategory = category;
									}
								}
								// A repeated category and id pair reuses the same object, so the
								// last record wins.
								if(!dic[category].ContainsKey(id)) {
									dic[category].Add(id, new PlacementObjectData());
								}
								dic[category][id].script = script;
								dic[category][id].isTargetable = br.ReadBoolean(); ++pos;
								dic[category][id].isBreakable = br.ReadBoolean(); ++pos;
								dic[category][id].isAttackable = br.ReadBoolean();
							}
							// Largest category plus one gives the row count: categories 0, 1 and 3
							// give 4 rows.
							++maxCategory; // length
							placementObjectDatas = new PlacementObjectData[maxCategory][];
							for(int i = 0; i < maxCategory; ++i) {
								// Categories are expected to run from 0 without gaps; a gap such
								// as 2 in that example is logged and its row stays null.
								if(!dic.ContainsKey(i)) {
									Debug.LogError("Category ID is not a sequential number!");
									continue;
								}
								var ids = dic[i];
								// Each row is sized by its largest id plus one: ids 0, 4 and 7
								// give 8 slots, with 1 to 3, 5 and 6 left null.
								int maxId = 0;
								foreach(var id in ids.Keys) {
									if(maxId < id) {
										maxId = id;
									}
								}
								placementObjectDatas[i] = new PlacementObjectData[maxId + 1];
								foreach(var pair in ids) {
									placementObjectDatas[i][pair.Key] = pair.Value;
								}
							}
						}
					}
				}
				catch
				{
					// Any read past the end or other exception in the parse leads to the Fatal
					// scene, and onComplete is not called.
					SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
					return;
				}
				if(onComplete != null) onComplete();
			},
			true,
			isPreload,
			true
		));
	}

	public PlacementObjectData GetPlacementObjectData(int id)
	{
		// The id packs category and index in base ten: 20005 gives category 2 and index 5.
		// placementObjectDatas must be loaded before this is called.
		int categoryId = id / 10000;
		// An id past the table, a null category row or an index past that row returns null instead
		// of throwing.
		if(categoryId >= placementObjectDatas.Length) {
			return null;
		}
		if(placementObjectDatas[categoryId] == null) {
			return null;
		}
		var objs = placementObjectDatas[categoryId];
		int objId = id % 10000;
		if(objId >= objs.Length) {
			return null;
		}
		return objs[objId];
	}

	public class RewardItem
	{
		public List<Item> items = new List<Item>();
		public int targetNum;	// 箱の 開始-終了 の番号（今の所使ってない）
		public int boxRarity;	// 箱の色
		public int loop;		// ループ回数
		public int loopNum;	// ループの最大数
	}

	public void LoadProjectileWeaponDataRequest(Action onComplete)
	{
		StartCoroutine(LoadProjectileWeaponData(onComplete));
	}

	public IEnumerator LoadProjectileWeaponData(Action onComplete, bool isPreload = false)
	{
		// Cleared first, then replaced as a whole when the JSON parses.
		projectileWeapons.Clear();
		yield return StartCoroutine(Singleton<GlobalDataManager>.I.LoadProjectileWeaponJson(
			delegate(bool result)
			{
				// A failed load goes to Fatal, and onComplete still runs after it.
				if(result == false) {
					SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
				}
				if(onComplete != null) {
					onComplete();
				}
			},
			isPreload
		));
	}
	
	public IEnumerator LoadProjectileWeaponJson(Action<bool> onComplete = null, bool isPreload = false)
	{
		// Returns ResourceManager's enumerator without starting it; callers run it as a coroutine.
		return Singleton<ResourceManager>.I.LoadAsync(
			"Data/ProjectileWeapon.json",
			this,
			delegate(AssetModel asset)
			{
				// Unlike the binary loaders, preload mode still reports success through
				// onComplete.
				if(isPreload) {
					if(onComplete != null) {
						onComplete(true);
					}
					return;
				}

				try
				{
					// A null asset throws inside the try and is reported as a failure.
					var textAsset = (TextAsset)asset.asset;
					var JSONModel = JSONSerializer.Deserialize<ProjectileWeaponListModel>(textAsset.text);
					// Replaces the list object, so references taken to the old list no longer see
					// updates.
					Singleton<GlobalDataManager>.I.projectileWeapons = JSONModel.pw;
				}
				catch(Exception e)
				{
					Debug.LogError(e.Message);
					Debug.LogError(e.StackTrace);
					if(onComplete != null) {
						onComplete(false);
					}
					return;
				}
				if(onComplete != null) {
					onComplete(true);
				}
			},
			true,
			isPreload,
			true
		);
	}

	public void LoadStageEnvironmentDataRequest(Action onComplete)
	{
		StartCoroutine(LoadStageEnvironmentData(onComplete));
	}

	public IEnumerator LoadStageEnvironmentData(Action onComplete, bool isPreload = false)
	{
		// Cleared before loading, so the list stays empty until parsing runs; a failure part way
		// through leaves the records read so far.
		stageEnvironments.Clear();
		string path = AssetModel.Data.GetBytesAssetPath("Environment");
		yield return StartCoroutine(Singleton<ResourceManager>.I.LoadAsync(
			path,
			this,
			delegate(AssetModel asset)
			{
				if(isPreload) {
					return;
				}
				
				if(asset == null) {
					SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
					return;
				}
				if(asset.asset == null) {
					SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
					return;
				}

				TextAsset textAsset = (TextAsset)asset.asset;

				try
				{
					using (Stream stream = new MemoryStream(textAsset.bytes))
					{
						using(BinaryReader br = new BinaryReader(stream))
						{
							int pos = 0;
							int length = (int)br.BaseStream.Length;
							// Record layout: nine ints for three RGB colors, a length-prefixed
							// string, an int, three booleans, a second string, a float and four
							// RGBA ints. File order defines the index GetStageEnvironment
							// computes.
							while(pos < length) {
								int r1 = br.ReadInt32(); pos += 4;
								int g1 = br.ReadInt32(); pos += 4;
								int b1 = br.ReadInt32(); pos += 4;
								int r2 = br.ReadInt32(); pos += 4;
								int g2 = br.ReadInt32(); pos += 4;
								int b2 = br.ReadInt32(); pos += 4;
								int r3 = br.ReadInt32(); pos += 4;
								int g3 = br.ReadInt32(); pos += 4;
								int b3 = br.ReadInt32(); pos += 4;
								string prefab = GetStringAndStep(br, ref pos);
								int spaceId = br.ReadInt32(); pos += 4;
								bool sky = br.ReadBoolean(); ++pos;
								bool cloud = br.ReadBoolean(); ++pos;
								bool fog = br.ReadBoolean(); ++pos;
								string prefab2 = GetStringAndStep(br, ref pos);
								float speed = br.ReadSingle(); pos += 4;
								int r4 = br.ReadInt32(); pos += 4;
								int g4 = br.ReadInt32(); pos += 4;
								int b4 = br.ReadInt32(); pos += 4;
								int a4 = br.ReadInt32(); pos += 4;
								var st = new StageEnvironment();
								// Channels stored as 0 to 255 are scaled to 0 to 1, so 255 becomes
								// 1.0 and 128 about 0.502.
								st.mulColor = new Color(r1 / 255.0f, g1 / 255.0f, b1 / 255.0f, 1.0f);
								st.topColor = new Color(r2 / 255.0f, g2 / 255.0f, b2 / 255.0f, 1.0f);
								st.backColor = new Color(r3 / 255.0f, g3 / 255.0f, b3 / 255.0f, 1.0f);
								st.screenPrefabName = prefab;
								st.spaceEffectId = spaceId;
								st.isSkyDome = sky;
								st.isCloudDome = cloud;
								st.isFog = fog;
								st.projectorName = prefab2;
								st.projectorSpeed = speed;
								// Only the projector color takes alpha from the file; the other
								// three colors are opaque.
								st.projectorColor = new Color(r4 / 255.0f, g4 / 255.0f, b4 / 255.0f, a4 / 255.0f);
								stageEnvironments.Add(st);
							}
						}
					}
				}
				catch
				{
					SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
					return;
				}
				if(onComplete != null) onComplete();
			},
			true,
			isPreload,
			true
		));
	}

	private string GetStringAndStep(BinaryReader br, ref int pos)
	{
		// Reads a four-byte length and then that many UTF-8 bytes, advancing pos by both.
		int size = br.ReadInt32(); pos += 4;
		byte[] nameBytes = br.ReadBytes(size); pos += size;
		byte[] byte2 = System.Text.Encoding.Convert(
			System.Text.Encoding.UTF8,
			System.Text.Encoding.Unicode,
			nameBytes);
		return System.Text.Encoding.Unicode.GetString(byte2);
	}

	public StageEnvironment GetStageEnvironment(Refer.StageCategory category, Refer.TimeZone timeZone, Refer.Weather weather)
	{
		// Each category holds 36 entries and each time zone 6, so category 1, time zone 2 and
		// weather 3 map to 3 + 12 + 36 = 51.
		int index = (int)weather + (int)timeZone * 6 + (int)category * 36;
		// An index past the loaded list, which is every index before loading, returns null.
		if(index < stageEnvironments.Count) {
			return stageEnvironments[index];
		}
		return null;
	}

	public void LoadMonsterMotionsData(List<int> monsterIds, Action onComplete, bool isPreload = false)
	{
		StartCoroutine(LoadMonsterMotions(monsterIds, onComplete, isPreload));
	}

	public IEnumerator LoadMonsterMotions(List<int> monsterIds, Action onComplete, bool isPreload = false, UnityEngine.Object owner = null)
	{
		// Clears every motion, not only the requested ids, so the dictionary holds just the latest
		// batch.
		monsterMotions.Clear();
		List<string> paths = new List<string>();
		foreach(var monsterId in monsterIds) {
			// Ids are zero-padded to eight digits: 123 gives anim_00000123.
			string path = AssetModel.Data.GetBytesAssetPath("anim_" + monsterId.ToString("00000000"));
			paths.Add(path);
		}
		// Without an owner, this manager owns the loaded assets.
		if(owner == null) {
			owner = this;
		}
		yield return StartCoroutine(Singleton<ResourceManager>.I.LoadAsync(
			paths,
			 owner,
			delegate(AssetsModel assets)
			{
				if(isPreload) {
					return;
				}
				
				if(assets == null) {
					SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
					return;
				}
				int i = 0;
				foreach(var path in paths) {
					// Results are looked up by path in the order of monsterIds, so i stays aligned
					// with the id each path came from.
					var asset = assets.results[path];
					if(asset == null) {
						SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
						return;
					}
					if(asset.asset == null) {
						SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
						return;
					}

					var list = new List<string>();
					TextAsset textAsset = (TextAsset)asset.asset;
					using (Stream stream = new MemoryStream(textAsset.bytes))
					{
						using(BinaryReader br = new BinaryReader(stream))
						{
							int pos = 0;
							// Format: an int entry count followed by that many length-prefixed
							// strings.
							int entryCount = br.ReadInt32(); pos += 4;
							for(int n = 0; n < entryCount; ++n) {
								list.Add(GetStringAndStep(br, ref pos));
							}
						}
					}
					// Dictionary.Add throws if an id appears twice in monsterIds, so the ids have
					// to be distinct.
					monsterMotions.Add(monsterIds[i], list);
					++i;
				}
				if(onComplete != null) onComplete();
			},
			true,
			isPreload,
			true
		));
	}

	/// <summary>
	/// スリープの有効無効を指定時間後に切り替える
	/// </summary>
	public void SetSleepTimeOutEnable(bool enable, float time = 0f)
	{
		// Stopping by name cancels a pending switch, so only the latest call takes effect; the
		// string form of StartCoroutine is what lets this StopCoroutine call find it.
		StopCoroutine("SetSleepTimeOutEnableCoroutine");
		// Enabling keeps the system setting; disabling keeps the screen on with NeverSleep.
		sleepTimeout = enable ? SleepTimeout.SystemSetting : SleepTimeout.NeverSleep;
		sleepTimeoutChangeTimer = time;
		StartCoroutine("SetSleepTimeOutEnableCoroutine");
	}

	private IEnumerator SetSleepTimeOutEnableCoroutine()
	{
		// The fields are read after the wait, so they hold the values of the latest
		// SetSleepTimeOutEnable call.
		yield return new WaitForSeconds(sleepTimeoutChangeTimer);
		Screen.sleepTimeout = sleepTimeout;
	}

	/// <summary>
	/// アセットバンドルのバージョン一覧を更新
	/// </summary>
	public void UpdateAssetBundleVersionRequest(Action onComplete)
	{
		var paths = new List<string>();
		foreach(var info in m_AssetVersionInfos) {
			// One version file per entry in m_AssetVersionInfos.
			string path = "_Version/a/" + info.name + ".txt";
			paths.Add(path);
		}
		Singleton<ResourceManager>.I.LoadAsyncRequest(
			paths,
			this,
			delegate(AssetsModel assets)
			{
				foreach(var pair in assets.results) {
					var textAsset = pair.Value.asset as TextAsset;
					string[] lines = textAsset.text.Split('\n');
					foreach(var line in lines) {
						string[] columns = line.Split(',');
						// Each line is name,version; lines with fewer than two columns or a
						// non-numeric version are skipped, so an empty trailing line does no harm.
						// Example: abc,12 sets m_AssetVersions["abc"] to 12.
						if(columns.Length > 1) {
							string name = columns[0];
							int version = 0;
							if(int.TryParse(columns[1], out version)) {
								if(m_AssetVersions.ContainsKey(name)) {
									m_AssetVersions[name] = version;
								} else {
									m_AssetVersions.Add(name, version);
								}
							}
						}
					}
				}
				// Messages are reloaded after the versions update, and onComplete runs whether or
				// not that load succeeded.
				Singleton<MessageManager>.I.Load(delegate(bool succeeded) {
					onComplete();
				}, true);
			},
			true,
			false,
			true
		);
	}

	/// <summary>
	/// アセットの言語一覧を更新
	/// </summary>
	public void UpdateAssetLanguageListRequest(Action onComplete)
	{
		string path = "_Version/a/Language.txt";
		Singleton<ResourceManager>.I.LoadAsyncRequest(
			path,
			this,
			delegate(AssetModel asset)
			{
				var textAsset = asset.asset as TextAsset;
				string[] lines = textAsset.text.Split('\n');
				foreach(var line in lines) {
					// Stores the string form of each line's hash code, skipping duplicates, so
					// lookups have to hash the same text.
					string hash = line.GetHashCode().ToString();
					if(!m_AssetLanguages.Contains(hash)) {
						m_AssetLanguages.Add(hash);
					}
				}
				onComplete();
			},
			true,
			false,
			true
		);
	}

	/// <summary>
	/// デッキ内で武器を装備しているユニットを取得
	/// </summary>
	public UnitModel.Param GetCurrentEquipment(string ucId)
	{
		UnitModel.Param equipment = null;
		if(m_Player == null) {
			return null;
		}
		if(m_Player.decks == null) {
			return null;
		}
		var equipments = new List<UnitModel.Param>();
		m_Player.decks.ForEach(deck => {
			// Gathers the units of every deck whose UwId is not the string "0".
			equipments.AddRange(deck.units.Where(u => u.UwId != "0"));
		});
		// Returns the first match in deck order, or null when nothing matches or the player or
		// decks are missing.
		var found = equipments.Where(u => u.ucId == ucId);
		if(found.Count() > 0) {
			equipment = found.First();
		}
		return equipment;
	}

	/// <summary>
	/// 現在のクエストが星4かどうか
	/// </summary>
	public bool IsFourStar()
	{
		if(Singleton<GlobalDataManager>.I.m_CurrentQuest == null) {
			return false;
		}
		// Only eventCode 1 counts; a missing current quest gives false.
		return Singleton<GlobalDataManager>.I.m_CurrentQuest.eventCode == 1;
	}

	/// <summary>
	/// 種族特攻マスター読み込み
	/// </summary>
	public IEnumerator LoadRaceKillerMaster()
	{
		Debug.Log("LoadRaceKillerMaster Load Local Asset.");
		yield return StartCoroutine(LoadRaceKillerMasterImpl(this));
	}

	public static IEnumerator LoadRaceKillerMasterImpl(UnityEngine.Object owner)
	{
		// Static so any object can own the loaded asset; on success the parsed master replaces
		// m_RaceKillerMaster on the singleton.
		return Singleton<ResourceManager>.I.LoadAsync(
			"Data/RaceKillerMaster.json",
			owner,
			delegate(AssetModel asset)
			{
				if(asset == null) {
					Debug.LogError("LoadRaceKillerMasterImpl: asset == null.");
					SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
					return;
				}
				if(asset.asset == null) {
					Debug.LogError("LoadRaceKillerMasterImpl: asset.asset == null.");
					SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
					return;
				}
				var textAsset = (TextAsset)asset.asset;
				try
				{
					Singleton<GlobalDataManager>.I.m_RaceKillerMaster = JSONSerializer.Deserialize<RaceKillerMasterModel.Param>(textAsset.text);
				}
				catch(Exception)
				{
					Debug.LogError("LoadRaceKillerMasterImpl: System.Exception.");
					// A parse error goes to Fatal and leaves the previous m_RaceKillerMaster in
					// place.
					SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
				}
			},
			true,
			false,
			true
		);
	}

	/// <summary>
	/// ユーザーの言語を変更
	/// </summary>
	public void UpdateUserLanguage(int langId = 0)
	{
		var sendParam = new UserLanguageSendParam();
		sendParam.languageId = langId;
		Singleton<NetworkManager>.I.Request<UserLanguageSendParam, UserLanguageModel>(
			UserLanguageModel.URL,
			sendParam,
			delegate(UserLanguageModel ret)
			{
				if(ret.Error != App.Network.Error.None) {
					// Yes retries with the same language id and No sends the game to Fatal; the
					// rest of this callback is skipped on error.
					Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error, delegate(Dialog.Result sel) {
						if(sel == Dialog.Result.Yes) {
							UpdateUserLanguage(langId);
						} else {
							SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
						}
					});
					return;
				}
				// Persists the new language, drops the common messages, reloads them and then
				// restarts from the empty scene whether the reload succeeded or not.
				PlayerLanguageId = langId;
				Singleton<MessageManager>.I.m_Common_msg = null;
				Singleton<MessageManager>.I.Load(delegate(bool succeeded) {
					Application.LoadLevel(SceneManager.Scene.EmptyScene.ToString());
				}, false);
			},
			string.Empty
		);
	}

	/// <summary>
	/// ポストクエストから戻った時の現在エリアを設定
	/// </summary>
	public void SetCurrentAreaFromPost()
	{
		// The stored post area is read and reset to -1 at once, so each stored value is used only
		// once.
		int targetAreaId = m_CommonSaveData.postAreaId;
		m_CommonSaveData.postAreaId = -1;
		// Runs when a post area was stored, or when the current area is an event area even without
		// one.
		if(targetAreaId > -1 || m_CurrentArea.IsEvent) {
			// Only a non-event area of the current world with that id matches.
			var area = m_CurrentWorld.areas.Find(i => i.areaId == targetAreaId && !i.IsEvent);
			if(area == null) {
				// 開放済みの通常エリアで一番先のエリアを選ぶ
				int maxAreaId = -1;
				foreach(var a in m_CurrentWorld.areas) {
					// As a fallback, this picks the highest-id non-event area whose status is
					// neither Lock nor Closed. If none qualifies, the current area stays as it is.
					if(a.AreaStatus == AreaModel.Param.Status.Lock || a.AreaStatus == AreaModel.Param.Status.Closed) {
						continue;
					}
					if(a.IsEvent) {
						continue;
					}
					if(maxAreaId < a.areaId) {
						maxAreaId = a.areaId;
						area = a;
					}
				}
			}
			if(area != null) {
				m_CurrentArea = area;
			}
		}
	}

	/// <summary>
	/// Filled by LoadStageEnvironmentData, which sets every field, so these defaults hold only for
	/// objects made elsewhere.
	/// </summary>
	public class StageEnvironment
	{
		public Color mulColor = Color.white;
		public Color topColor = Color.white;
		public Color backColor = Color.white;
		public string screenPrefabName;
		public int spaceEffectId;
		public bool isSkyDome;
		public bool isCloudDome;
		public bool isFog = true;
		public string projectorName;
		public float projectorSpeed;
		/// <summary>
		/// The default projector tint is white at 15 percent alpha.
		/// </summary>
		public Color projectorColor = new Color(1.0f, 1.0f, 1.0f, 0.15f);
	}

	/// <summary>
	/// Deserialized from JSON with short field names; the read-only properties below return those
	/// fields under longer names.
	/// </summary>
	public class ProjectileWeapon
	{
		public class Burst
		{
			public int eid;
			public string se;
			public float r;
			public float i;
			public int o;
			public float l;

			public int EffectId {
				get { return eid; }
			}
			public string SE {
				get { return se; }
			}
			public float Range {
				get { return r; }
			}
			public float Interval {
				get { return i; }
			}
			public int OrderId {
				get { return o; }
			}
			public float LifeTime {
				get { return l; }
			}
		}

		public int bid;
		public int pid;
		public bool ipf;
		public bool it;
		public string se;
		public string sn;
		public float lt;
		/// <summary>
		/// Defaults to 1 when the JSON omits the field, as ida defaults to true.
		/// </summary>
		public int hc = 1; // hit count
		public int beid;
		public float br;
		public bool ih;
		public bool isc;
		public bool itd;
		public bool ida = true;
		public List<Burst> bs = new List<Burst>();

		public int burretId {
			get { return bid; }
		}
		public int prefabId {
			get { return pid; }
		}
		public bool isPerforate {
			get { return ipf; }
		}
		public bool isTrail {
			get { return it; }
		}
		public string scriptName {
			get { return sn; }
		}
		public float lifeTime {
			get { return lt; }
		}
		public int hitCount {
			get { return hc; }
		}
		public int burstEffectId {
			get { return beid; }
		}
		public float burstRange {
			get { return br; }
		}
		public bool isHorizontal {
			get { return ih; }
		}
		public bool isStartCenter {
			get { return isc; }
		}
		public bool isTargetDirection {
			get { return itd; }
		}
		public bool isDistanceAttenator {
			get { return ida; }
		}
		public List<Burst> Bursts {
			get { return bs; }
		}
		/// <summary>
		/// Collects positive effect ids, the burst effect first and then each burst's own in list
		/// order; duplicates are kept and zero or negative ids skipped.
		/// </summary>
		public List<int> GetEffectIds()
		{
			var list = new List<int>();
			if(burstEffectId > 0) {
				list.Add(burstEffectId);
			}
			foreach(var burst in Bursts) {
				if(burst.EffectId > 0) {
					list.Add(burst.EffectId);
				}
			}
			return list;
		}
	}
}
