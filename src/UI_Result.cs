/*
 * Plays the end-of-quest result screen as one long timed sequence. Setup stores the result model,
 * InitUI resets every widget and builds the drop grids and image path lists, and LoadAssets loads
 * those textures and models into assets. Open then starts OpenImp, which steps m_State through the
 * State enum in order. Each stage starts iTween animations or dialogs whose callbacks advance
 * m_State, while the coroutine polls until the state moves on. Time-attack, coop and crusade runs
 * change which windows appear. The final button runs the helper follow prompt, then the reward
 * dialog, then Close, which fires the Open callback and unloads this screen's resources.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Text = Message.Common_msg;
using static Refer;

/// <summary>
/// Result screen controller. Setup must finish (its onComplete fired) before Open is called,
/// because OpenImp reads textures from assets, which only LoadAssets fills in. Most stage
/// transitions happen in tween or dialog callbacks rather than in straight-line code, so m_State is
/// the only thing linking them.
/// </summary>
public class UI_Result : MonoBehaviour {
	/// <summary>
	/// Stages of the sequence, in the order OpenImp visits them. Most transitions are written as
	/// m_State++ or (State)((int)m_State + 1), and each wait loop spins while the state equals one
	/// named value. Reordering or inserting members therefore changes which loop a given increment
	/// releases. Non-time-attack runs still pass through every TimeAttack_ value, advancing each
	/// one after a single frame.
	/// </summary>
	public enum State {
		/// <summary>
		/// Only held before Open runs; OpenImp jumps straight to TimeAttack_RestTime once the logos
		/// are placed.
		/// </summary>
		Wait,
		TimeAttack_RestTime,
		TimeAttack_NewRecord,
		TimeAttack_Grade,
		TimeAttack_Gold,
		TimeAttack_Soul,
		TimeAttack_Reward,
		/// <summary>
		/// In time-attack mode this is the point where OpenImp waits for the "Button Time Attack
		/// Next" press; other modes step over it at once.
		/// </summary>
		TimeAttack_OK,
		Star,
		RankingPoint,
		Exp,
		Love,
		Gold,
		Soul,
		Drop,
		EventReport,
		EndingDialog,
		/// <summary>
		/// Reached when the last ending dialog closes or there are none; no loop waits on it, so
		/// OpenImp then shows the continue button.
		/// </summary>
		Complete,
	}

	#region SERIALIZE
	// List
	#region SERIALIZE_Quest
	[SerializeField]
	GameObject m_PlaceChara;
	[SerializeField]
	GameObject m_PlacePlayer;

	[SerializeField]
	GameObject m_WindowSubMission;
	[SerializeField]
	GameObject m_WindowQuestInfo;

	[SerializeField]
	GameObject m_WindowPlayer;
	[SerializeField]
	GameObject m_WindowWon;
	[SerializeField]
	GameObject m_WindowBattlePoint;
	[SerializeField]
	GameObject m_PlaceGold;
	[SerializeField]
	GameObject m_PlaceSoul;
	[SerializeField]
	GameObject m_PlaceLabelLove;
	[SerializeField]
	GameObject m_PlaceLabelReward;
	[SerializeField]
	GameObject m_PlaceLove;
	[SerializeField]
	GameObject m_PlaceDrop;
	[SerializeField]
	GameObject m_PlaceCard;
	[SerializeField]
	GameObject m_PlaceCrusadePoint;
	[SerializeField]
	GameObject m_PlaceLogoBoost1;
	[SerializeField]
	GameObject m_PlaceLogoBoost2;
	[SerializeField]
	UISprite m_SpriteWonBG;

	[SerializeField]
	UIButton m_ButtonCharaNext;
	[SerializeField]
	UIButton m_ButtonPlayerNext;
	[SerializeField]
	GameObject m_ButtonPlayerNextObject;
	[SerializeField]
	GameObject m_ButtonBGObject;

	[SerializeField]
	UILabel m_LabelLocationName;
	[SerializeField]
	UILabel m_LabelQuestName;
	
	[SerializeField]
	UILabel m_LabelLevel;
	[SerializeField]
	UILabel m_LabelLevelAdd;
	[SerializeField]
	UILabel m_LabelLevelUp;
	[SerializeField]
	UILabel m_LabelExp;
	[SerializeField]
	UILabel m_LabelExpAdd;
	[SerializeField]
	UISlider m_SliderExp;
	[SerializeField]
	UILabel m_LabelExpAt;
	[SerializeField]
	UILabel m_LabelGold;
	[SerializeField]
	UILabel m_LabelGoldAdd;
	[SerializeField]
	UILabel m_LabelSoul;
	[SerializeField]
	UILabel m_LabelSoulAdd;
	
	[SerializeField]
	UILabel m_LabelCardNothing;

	[SerializeField]
	UILabel m_LabelBpClass;
	[SerializeField]
	UILabel m_LabelBp;
	[SerializeField]
	UILabel m_LabelTotalBp;
	[SerializeField]
	UILabel m_LabelNextClassBp;
	[SerializeField]
	UISprite m_SpriteRoll;
	[SerializeField]
	UISlider m_SliderTotalBp;
	#endregion

	#region SERIALIZE_TimeAttack
	[SerializeField]
	GameObject m_WindowTimeAttack;
	[SerializeField]
	GameObject m_PlaceTimeAttackTime;
	[SerializeField]
	GameObject m_PlaceTimeAttackGrade;
	[SerializeField]
	GameObject m_PlaceTimeAttackReward;
	[SerializeField]
	GameObject m_PlaceTimeAttackGold;
	[SerializeField]
	GameObject m_PlaceTimeAttackSoul;
	[SerializeField]
	GameObject m_PlaceTimeAttackCard;

	[SerializeField]
	UILabel m_LabelTimeAttackRewardTitle;
	[SerializeField]
	UILabel m_LabelTimeAttackTimeValue;
	[SerializeField]
	UILabel m_LabelTimeAttackGoldAdd;
	[SerializeField]
	UILabel m_LabelTimeAttackSoulAdd;
	[SerializeField]
	UILabel m_LabelTimeAttackRankingPointAdd;
	[SerializeField]
	UILabel m_LabelTimeAttackCardNothing;

	[SerializeField]
	UIButton m_ButtonTimeAttackNext;

	[SerializeField]
	GameObject m_PlaceTimeAttackLogoItemBoost;

	[SerializeField]
	List<UITexture> m_TextureTimeAttackGrade;
#endregion

	[SerializeField]
	UISprite m_SpriteBestRecord;
	[SerializeField]
	GameObject m_PlaceTimeAttackNewRecord;
	[SerializeField]
	UILabel m_TimeAttackRecord;
	[SerializeField]
	GameObject m_TimeAttackNewRecordLogoRoot;
	[SerializeField]
	GameObject m_TimeAttackGradeLogoRoot;
	GameObject m_GradeLogoObject;
	EffectController effectTimeAttackGrade;

	
	[SerializeField]
	UILabel m_LabelCrusadePoint;
	[SerializeField]
	UILabel m_LabelCrusadeRewardPoint;
	[SerializeField]
	UISprite m_LabelCrusadePointGuage;

	[SerializeField]
	GameObject m_CrusadeNextRewradItemRoot;

	[SerializeField]
	List<UITexture> m_TextureCharacters;

	[SerializeField]
	List<UISprite> m_SpriteStars;
	[SerializeField]
	List<UISprite> m_SpriteStarsShines;
	[SerializeField]
	List<UILabel> m_LabelStars;
	[SerializeField]
	List<GameObject> m_ResultCharaListItemParents;
	[SerializeField]
	List<UI_ResultLoveListItem> m_ResultLoveListItems;
	[SerializeField]
	UI_ResultRewardDialog m_ResultRewardDialog;
	#endregion
	#region PRIVATE_MEMBER
	// List
	List<UI_ResultDropItem.DropItemInfo> m_DropItemInfos = new List<UI_ResultDropItem.DropItemInfo>();
	/// <summary>
	/// Reusable drop slots under m_PlaceCard. InitUI destroys and recreates them on every Setup, so
	/// the list always holds exactly rows × columns entries.
	/// </summary>
	List<UI_ResultDropItem> m_ResultDropItems = new List<UI_ResultDropItem>();
	/// <summary>
	/// Reward entries for the time-attack panel, built by the SumupXxxTimeAttack methods in card,
	/// weapon, item order; OpenImp fills in each entry's texture from assets.
	/// </summary>
	List<UI_ResultDropItem.DropItemInfo> m_TimeAttackItemInfos = new List<UI_ResultDropItem.DropItemInfo>();
	/// <summary>
	/// Time-attack reward slots under m_PlaceTimeAttackCard, built with the same grid layout as
	/// m_ResultDropItems.
	/// </summary>
	List<UI_ResultDropItem> m_ResultTimeAttackItems = new List<UI_ResultDropItem>();

	/// <summary>
	/// One path per entry of m_Result.userCards, in the same order, with an empty string when no
	/// stock card matches. OpenImp indexes the loaded images by the raw user-card position, so this
	/// list must stay aligned with userCards.
	/// </summary>
	List<string> m_CharaImagePaths = new List<string>();

	// Data
	public QuestCompleteModel.Param m_Result = new QuestCompleteModel.Param();

	// int
	int m_NowLevel = 0;
	/// <summary>
	/// Level and BP class currently shown on screen during the count-up. The complete handlers
	/// raise them one step at a time until they reach the result's after values.
	/// </summary>
	int m_NowBpLevel = 0;
	// float
	float m_NowExp = 0.0f;
	/// <summary>
	/// Current animated exp and BP values, read back when a level-up popup closes to resume from
	/// where the bar stopped.
	/// </summary>
	float m_NowBp = 0.0f;
	
	// Color
	Color m_BoostLabelColor = new Color(1f, 0.27f, 0.43f, 1f);

	// Transform
	int m_DropItemColNum = 8;
	/// <summary>
	/// The drop grid is 3 rows by 8 columns, 24 slots, spaced 80 units apart. For example, row 1,
	/// column 2 sits at (160, -80, 0) under its parent. Rewards beyond 24 are never animated,
	/// because the drop loops stop at the smaller of the two counts.
	/// </summary>
	int m_DropItemRowNum = 3;
	Vector3 m_DropItemMarginH = Vector3.right * 80f;
	Vector3 m_DropItemMarginV = Vector3.down * 80f;

	// 演出SE用カウント
	int m_CountSE = 0;

	// スキップ用カウント
	int m_SkipCount = 0;

	// OutGame
	bool m_IsOutGame = false;
	#endregion
	/// <summary>
	/// Loaded asset bundle keyed by path; it stays null until the LoadAsyncRequest callback in
	/// LoadAssets runs.
	/// </summary>
	AssetsModel assets = null;

	/// <summary>
	/// Set from Open's argument inside OpenImp. Close invokes it at most once and then clears it.
	/// </summary>
	System.Action m_OnClose = null;	// クローズ時コールバック

	/// <summary>
	/// ステート
	/// </summary>
	public State m_State = State.Wait;

	// タイムアタックの評価名
	static string[] GradeNames = new string[] { "G", "F", "E", "D", "C", "B", "A", "S", "SS", "SSS" };

	/// <summary>
	/// Read-only access to the serialized buttons and reward dialog for other components.
	/// </summary>
	public UIButton ButtonCharaNext
	{
		get { return this.m_ButtonCharaNext; }
	}

	public UIButton ButtonPlayerNext
	{
		get { return this.m_ButtonPlayerNext; }
	}

	public UIButton ButtonTimeAttackNext
	{
		get { return this.m_ButtonTimeAttackNext; }
	}

	public UI_ResultRewardDialog ResultRewardDialog
	{
		get { return this.m_ResultRewardDialog; }
	}



	/// <summary>
	/// 初期化関連
	/// </summary>
	void Awake()
	{
	}

	/// <summary>
	/// Starts the result sequence. The isOutGame flag only chooses which rank-up popup prefab
	/// OnCompleteExpEffect instantiates.
	/// </summary>
	public void Open(System.Action onComplete, bool isOutGame = false)
	{
		m_IsOutGame = isOutGame;
		StartCoroutine(OpenImp(onComplete));
	}

	/// <summary>
	/// リザルト演出
	/// </summary>
	/// <returns></returns>
	IEnumerator OpenImp(System.Action onComplete)
	{
		// チュートリアルの場合はクエスト成功にする
		if (Singleton<GlobalDataManager>.I.m_Tutorial.IsTutorial())
		{
			// A tutorial run is forced to count as a cleared quest before any result UI is shown.
			Singleton<GlobalDataManager>.I.m_Environment.isQuestClear = true;
		}

		m_OnClose = onComplete;

		// Evaluated once; every later time-attack branch in the sequence uses this snapshot rather
		// than asking InGameManager again.
		bool isTimeAttack = IsTimeAttack();

		// Each info's texturePath was queued by LoadAssets, so the lookup key matches a loaded
		// asset. The cast yields null if the asset is not a Texture2D.
		foreach (UI_ResultDropItem.DropItemInfo dropInfo in m_DropItemInfos)
		{
			dropInfo.texture = assets.results[dropInfo.texturePath].asset as Texture2D;
		}

		foreach (UI_ResultDropItem.DropItemInfo itemInfo in m_TimeAttackItemInfos)
		{
			itemInfo.texture = assets.results[itemInfo.texturePath].asset as Texture2D;
		}

		// キャラ
		List<Texture2D> charaImages = new List<Texture2D>();
		foreach (string path in m_CharaImagePaths)
		{
			// Images are collected for every user card, including ones later excluded from
			// display, so that index cardCount below matches.
			charaImages.Add(assets.results[path].asset as Texture2D);
		}

		// 出撃ボーナス
		{
			// Chooses one sortie-bonus logo. Item boost alone keeps the default path. Item boost
			// plus a TYPE1 campaign uses the combined logo. Any other campaign boost, TYPE1 or
			// not, uses the campaign logo. In time-attack mode the same prefab is also placed in
			// the time-attack window.
			if (m_Result.IsBoosted())
			{
				string path = "Logo/Prefabs/logo_itemboost";

				if (m_Result.IsItemBoosted() && m_Result.IsCampaignBoosted(QuestCompleteModel.CampaignBoosTypeIndex.TYPE1))
				{
					path = "Logo/Prefabs/logo_itemkyoryokuboost";
				}
				else if (m_Result.IsCampaignBoosted(QuestCompleteModel.CampaignBoosTypeIndex.TYPE1))
				{
					path = "Logo/Prefabs/logo_kyoryokuboost";
				}
				else if (m_Result.IsCampaignBoosted())
				{
					path = "Logo/Prefabs/logo_kyoryokuboost";
				}

				// If the prefab is missing, no boost logo is created, while m_PlaceLogoBoost1 is
				// still activated later.
				UnityEngine.Object prefab = Resources.Load(path);
				if (prefab != null)
				{
					LogoItemBoost logoItemBoost = (Instantiate(prefab) as GameObject).GetComponent<LogoItemBoost>();
					logoItemBoost.transform.parent = this.m_PlaceLogoBoost1.transform;
					logoItemBoost.transform.localPosition = Vector3.zero;
					logoItemBoost.transform.localScale = Vector3.one;

					if (isTimeAttack)
					{
						LogoItemBoost timeAttackBoost = (Instantiate(prefab) as GameObject).GetComponent<LogoItemBoost>();
						timeAttackBoost.transform.parent = this.m_PlaceTimeAttackLogoItemBoost.transform;
						timeAttackBoost.transform.localPosition = Vector3.zero;
						timeAttackBoost.transform.localScale = Vector3.one;
					}
				}
			}
		}

		// 休憩所ボーナス
		if (m_Result.isRestBonus) {
			// The rest-bonus percentage is zero-padded to three digits, so 5 becomes
			// "logo_restbonus_005.prefab" and 50 becomes "logo_restbonus_050.prefab".
			string path = "OutGame/Logo/logo_restbonus_" + m_Result.restBonusAdditionalPercentage.ToString("000") + ".prefab";
			// Yields until the asynchronous load callback has run, so the logo exists before any
			// window starts moving.
			yield return StartCoroutine(Singleton<ResourceManager>.I.LoadAsync(
								path, this, (asset) => {
									GameObject logo = asset.asset as GameObject;
									if (logo != null) {
										GameObject obj = (GameObject)Instantiate(logo);
										// The rest-bonus logo takes slot 2 when a boost logo
										// already occupies slot 1, and slot 1 otherwise. This
										// matches which slots are shown later in the sequence.
										obj.transform.parent = m_Result.IsBoosted() ? this.m_PlaceLogoBoost2.transform : this.m_PlaceLogoBoost1.transform;
										obj.transform.localPosition = Vector3.zero;
										obj.transform.localScale = Vector3.one;
									}
								}, true, false));
		}
		
		// From here the sequence is driven by m_State; every later stage waits on its own value.
		m_State = State.TimeAttack_RestTime;

		// プレーヤー結果出力
		m_PlaceChara.gameObject.SetActive(false);
		m_PlacePlayer.gameObject.SetActive(true);
		// The coop layout hides the sub-mission window and shifts several panels down by 40, 50 or
		// 20 units. The background is shortened by 15, and the BP window is shown only outside
		// time attack.
		if (this.IsCoopResult())
		{
			this.m_WindowSubMission.gameObject.SetActive(false);
			if (isTimeAttack)
			{
				this.m_WindowBattlePoint.gameObject.SetActive(false);
			}
			else
			{
				this.m_WindowBattlePoint.gameObject.SetActive(true);
			}
			this.m_WindowPlayer.transform.localPosition += Vector3.down * 40f;
			this.m_WindowWon.transform.localPosition += Vector3.down * 40f;
			this.m_SpriteWonBG.height -= 15;
			this.m_PlaceLogoBoost1.transform.localPosition += Vector3.down * 50f;
			this.m_PlaceLogoBoost2.transform.localPosition += Vector3.down * 50f;
			this.m_ButtonPlayerNextObject.transform.localPosition += Vector3.down * 20f;
		}
		
		// Crusade runs replace the sub-mission window with the crusade point panel and relabel the
		// location with the crusade result text.
		if (Singleton<InGameManager>.IsValid() && Singleton<InGameManager>.I.IsCrusade)
		{
			this.m_WindowSubMission.gameObject.SetActive(false);
			this.m_PlaceCrusadePoint.gameObject.SetActive(true);
			this.m_LabelLocationName.text = Singleton<MessageManager>.I.GetMessage(Text.CRUSADE_RESULT);
			this.m_LabelCrusadePoint.text = Singleton<InGameManager>.I.CrusadePoint.ToString();

			this.m_LabelCrusadeRewardPoint.text = m_Result.retRewards.crusadeRewards.afterPoint.ToString() + "/" + m_Result.retRewards.crusadeRewards.nextPointReward.targetNum.ToString();
			// Gauge fill is afterPoint / targetNum, capped at 1. For example, 30 / 120 gives an x
			// scale of 0.25, and 150 / 120 is clamped to full.
			float rate = ((float)m_Result.retRewards.crusadeRewards.afterPoint / (float)m_Result.retRewards.crusadeRewards.nextPointReward.targetNum);

			if (rate > 1f)
			{
				rate = 1f;
			}
			this.m_LabelCrusadePointGuage.transform.localScale = new Vector3(rate, 1f, 1f);
			
			GameObject iconObject = Instantiate(Resources.Load("UI/Prefabs/UI_TownMissionIcon")) as GameObject;
			iconObject.transform.parent = this.m_CrusadeNextRewradItemRoot.transform;
			iconObject.transform.localPosition = Vector3.zero;
			iconObject.transform.localScale = Vector3.one * 1.2f;
			UI_TownMissionIcon townMissionIcon = iconObject.GetComponent<UI_TownMissionIcon>();

			// A nonzero box rarity shows a summary icon carrying the whole item list; otherwise a
			// single reward item is shown directly. Any other count leaves the icon unset.
			if (m_Result.retRewards.crusadeRewards.nextPointReward.boxRarity != 0)
			{
				townMissionIcon.setSumIcon(m_Result.retRewards.crusadeRewards.nextPointReward.boxRarity);
				townMissionIcon.setDialogInfo(string.Empty, string.Empty, m_Result.retRewards.crusadeRewards.nextPointReward.items, null);
			}
			else if (m_Result.retRewards.crusadeRewards.nextPointReward.items.Count == 1)
			{
				townMissionIcon.setIcon(m_Result.retRewards.crusadeRewards.nextPointReward.items.First(), true);
			}
		}

		// 出てくるカード枚数
		int displayCardCount = 0;
		
		// カードのIDリストの全数
		int cardCount = 0;
		
		// ストックカードとユーザーカードのIDを比較
		foreach (QuestCompleteModel.UserCard ucard in m_Result.userCards)
		{
			// Finds the player's stock copy of this deployed card by its ucId; First() takes the
			// first match.
			IEnumerable<CardModel.Param> cardLinq = Singleton<GlobalDataManager>.I.m_Player.stockCards.Where(c => c.ucId == ucard.before.ucId);
			CardModel.Param card = cardLinq.First();
			// layerがPlayerやHiddenのものをはじく
			if (card.excludeFlag != 1)
			{
				
				// Two counters are needed: displayCardCount picks the next visible love slot,
				// while cardCount tracks the raw position in userCards to pick the matching image.
				// For example, if card 0 is excluded, card 1 goes to slot 0 with image 1.
				m_ResultLoveListItems[displayCardCount].SetupCard(card, ucard, charaImages[cardCount]);

				// 表示用カウンタを加算
				displayCardCount++;
			}
			// カードのIDリストの総数
			cardCount++;
		}

		// カード未装備の場合
		for (int i = displayCardCount; i < 4; i++)
		{
			// Slots from displayCardCount up to 3 are set to the empty "nobody" state, so all four
			// love slots are always initialised.
			m_ResultLoveListItems[i].SetupNobody();
		}

		// カードが無い場合
		if (displayCardCount <= 0)
		{
			// With no visible cards the drop area moves up into the love area's position and the
			// background is set to 480 high.
			this.m_PlaceDrop.transform.localPosition = this.m_PlaceLove.transform.localPosition;
			
			// 親雛形枠の背景を切るやつらの処理(縦サイズを480pxにする)
			this.m_SpriteWonBG.height = 480;
			
		}

		if (isTimeAttack)
		{
			this.m_PlaceDrop.SetActive(false);
			// Time attack hides the drop area and shortens the background by 345. For example, the
			// no-card height of 480 becomes 135.
			this.m_SpriteWonBG.height -= 345;
		}

		// 「クエスト情報」と「SUB任務」を表示
		{
			// Two slide-ins run together; each oncomplete decrements count and the loop below
			// waits until both reach zero.
			int count = 2;

			float moveTime1 = 0.4f;
			float moveTime2 = 0.25f;
			float delay1 = 0.0f;
			float delay2 = 0.125f;

			{
				// クエスト情報
				Vector3 pos1 = this.m_WindowQuestInfo.transform.localPosition + (Vector3.up * 320f);
				this.m_WindowQuestInfo.gameObject.SetActive(true);
				// MoveFrom starts the quest info window 320 units above its layout position and
				// eases it back down.
				iTween.MoveFrom(this.m_WindowQuestInfo.gameObject, iTween.Hash(
									"position", pos1, "time", moveTime1, "delay", delay1,
									"islocal", true, "easetype", iTween.EaseType.easeOutElastic,
									"oncomplete", (System.Action<Vector3>)((v) => {
										count--;
									})));
			}

			{
				Vector3 pos2 = Vector3.zero;
				
				GameObject tweenTarget;
				// Picks the second panel to slide in, in priority order. Coop uses the time-attack
				// window or the BP roll (slower, 0.8 s, from the left); then crusade; then time
				// attack; otherwise the sub-mission window.
				if (IsCoopResult())
				{
					if (isTimeAttack)
					{
						tweenTarget = m_WindowTimeAttack.gameObject;
						pos2 = tweenTarget.transform.localPosition + Vector3.right * 1280f;
					}
					else
					{
						moveTime2 = 0.8f;
						tweenTarget = this.m_SpriteRoll.gameObject;
						pos2 = tweenTarget.transform.localPosition + Vector3.left * 1280f;
					}
				}
				else if (Singleton<InGameManager>.IsValid() && Singleton<InGameManager>.I.IsCrusade)
				{
					tweenTarget = this.m_PlaceCrusadePoint.gameObject;
					pos2 = tweenTarget.transform.localPosition + (Vector3.right * 1280f);
				}
				else if (isTimeAttack)
				{
					tweenTarget = m_WindowTimeAttack.gameObject;
					pos2 = tweenTarget.transform.localPosition + Vector3.right * 1280f;
				}
				else
				{
					// SUB任務
					tweenTarget = this.m_WindowSubMission.gameObject;
					pos2 = tweenTarget.transform.localPosition + Vector3.right * 1280f;
				}

				tweenTarget.SetActive(true);
				Hashtable tweenHash = iTween.Hash(
										"position", pos2, "time", moveTime2, "delay", delay2,
										"islocal", true, "easetype", iTween.EaseType.easeInSine,
										"oncomplete", (System.Action<Vector3>)((v) => {
											count--;
										}));
				iTween.MoveFrom(tweenTarget, tweenHash);
			}

			// Blocks the sequence until both entrance tweens have reported completion.
			while (count > 0)
			{
				yield return new WaitForEndOfFrame();
			}
		}

		//**************TIMEATTACK
		if (isTimeAttack) {
			int count = 1;
			float moveTime = 0.25f;
			float delay1 = 0.0f;
			Vector3 pos0 = m_PlaceTimeAttackTime.transform.localPosition;
			Vector3 pos1 = m_PlaceTimeAttackTime.transform.localPosition + Vector3.right * 1280f;
			m_PlaceTimeAttackTime.gameObject.SetActive(true);
			// The tween is named so Skip can target it during TimeAttack_RestTime. The oncomplete
			// snaps the panel back to pos0 in case it was interrupted mid-move.
			iTween.MoveFrom(m_PlaceTimeAttackTime.gameObject, iTween.Hash(
								"name", "TimeAttack_Time_slidein",
								"position", pos1, "time", moveTime, "delay", delay1,
								"islocal", true, "easetype", iTween.EaseType.easeInSine,
								"oncomplete", (System.Action<Vector3>)((v) => {
									m_PlaceTimeAttackTime.transform.localPosition = pos0;
									count--;
								})));
			// IsSkipAll returns true, so every SkipAuto call runs Skip for the current state
			// immediately.
			SkipAuto();
			while (count > 0) {
				yield return new WaitForEndOfFrame();
			}

			// The value is treated as milliseconds. At fraction val the shown time is rest_time ×
			// val; for example, 83456 ms is written as "01:23.45" in both labels.
			int rest_time = this.m_Result.retRewards.timeAttackRewards.getRestTime;
			System.Action<float> UpdateRestTImeView = (val) => {
				m_CountSE++;
				// Plays the count sound on every second update only.
				if (m_CountSE % 2 == 0) {
					Singleton<SoundManager>.I.Play(SoundManager.SE.count, false, 5f);
				}
				float value = rest_time * val;
				int min = (int)(value / 1000 / 60);

				int sec = (int)(value / 1000 % 60);
				int mil = (int)((value % 1000) / 10);
				m_LabelTimeAttackTimeValue.text = min.ToString("00") + ":" + sec.ToString("00") + "." + mil.ToString("00");

				int m = (int)(value / 1000 / 60);
				int s = (int)((int)(value / 1000) % 60);
				int ms = (int)((value / 1000 * 100) % 100);
				m_TimeAttackRecord.text = string.Format("{0:D2}:{1:D2}.{2:D2}", m, s, ms);

			};
			System.Action CompleteRestTimeView = () => {
				Singleton<SoundManager>.I.Play(SoundManager.SE.gold, false, 0f);
				UpdateRestTImeView(1f);
				// Moves from TimeAttack_RestTime to TimeAttack_NewRecord, releasing the wait loop
				// below.
				m_State = (State)((int)m_State + 1);
			};
			// A zero or negative time uses a 0.01 s tween so the completion still fires almost at
			// once, keeping the state machine moving.
			iTween.ValueTo(this.gameObject, iTween.Hash(
								"name", "TimeAttack_Time",
								"from", 0, "to", 1,
								"time", rest_time <= 0 ? 0.01f : 1f,
								"onupdate", UpdateRestTImeView,
								"oncomplete", CompleteRestTimeView));
		}
		else {
			// Outside time attack this stage only costs one frame before advancing.
			yield return new WaitForEndOfFrame();
			m_State++;
		}
		SkipAuto();
		while (m_State == State.TimeAttack_RestTime) {
			yield return new WaitForEndOfFrame();
		}


		// IsNewRecord must equal 1. The best-record logo plays its animation to the end and is
		// destroyed before the badge sprite scales in.
		if (isTimeAttack && this.m_Result.retRewards.timeAttackRewards.IsNewRecord == 1) {
			Singleton<SoundManager>.I.Play(SoundManager.JINGLE.Challenge, false);
			UnityEngine.Object logoPrefab = Resources.Load("Logo/Prefabs/logo_Bestrecord");
			GameObject logoObject = Instantiate(logoPrefab) as GameObject;
			logoObject.transform.parent = this.m_TimeAttackNewRecordLogoRoot.transform;
			logoObject.transform.localPosition = Vector3.zero;
			logoObject.transform.localScale = new Vector3(7, 7, 7);
			Animation animation = logoObject.transform.GetComponentInChildren<Animation>();
			animation.Play("Take 001");

			while (animation.isPlaying) {
				yield return new WaitForEndOfFrame();
			}

			Destroy(logoObject);


			//ベストレコード画像の表示
			int count = 1;
			float moveTime = 0.1f;
			m_SpriteBestRecord.gameObject.SetActive(true);
			m_SpriteBestRecord.gameObject.transform.localScale = Vector3.one * 0.01f;
			// The badge grows from 0.01 to full size over 0.1 s; count reaches zero in the
			// oncomplete.
			iTween.ScaleTo(m_SpriteBestRecord.gameObject, iTween.Hash(
								"scale", Vector3.one, "time", moveTime,
								"islocal", true, "easetype", iTween.EaseType.linear,
								"oncomplete", (System.Action<Vector3>)((v) => {
									count--;
								})));
			yield return new WaitForEndOfFrame();
			SkipAuto();
			while (count > 0) {
				yield return new WaitForEndOfFrame();
			}

			m_State = (State)((int)m_State + 1);
		}
		else
		{
			yield return new WaitForEndOfFrame();
			m_State = (State)((int)m_State + 1);
		}
		SkipAuto();
		while (m_State == State.TimeAttack_NewRecord)
		{
			yield return new WaitForEndOfFrame();
		}

		if (isTimeAttack) {
			// The grade is an index into GradeNames and m_TextureTimeAttackGrade: 0 is "G", 6 is
			// "A", 7 is "S", 8 is "SS" and 9 is "SSS".
			int grade = (int)this.m_Result.retRewards.timeAttackRewards.getTimeAttackGrade;

			m_LabelTimeAttackRewardTitle.text = GradeNames[grade] + Singleton<MessageManager>.I.GetMessage(Message.Common_msg.TIME_ATTACK_REWARD_TITLE);

			//Rank演出
			{
				int count = 1;
				{
					float moveTime = 0.25f;
					float delay1 = 0.0f;
					Vector3 pos0 = m_PlaceTimeAttackGrade.transform.localPosition;
					Vector3 pos1 = m_PlaceTimeAttackGrade.transform.localPosition + Vector3.right * 1280f;
					m_PlaceTimeAttackGrade.gameObject.SetActive(true);
					iTween.MoveFrom(m_PlaceTimeAttackGrade.gameObject, iTween.Hash(
										"name", "TimeAttack_Grade_slidein",
										"position", pos1, "time", moveTime, "delay", delay1,
										"islocal", true, "easetype", iTween.EaseType.easeInSine,
										"oncomplete", (System.Action<Vector3>)((v) => {
											m_PlaceTimeAttackGrade.transform.localPosition = pos0;
											count--;
										})));
				}
				yield return new WaitForEndOfFrame();
				SkipAuto();
				while (count > 0) {
					yield return new WaitForEndOfFrame();
				}
			}

			//S以上はロゴ
			if (grade == 7 || grade == 8 || grade == 9) {
				//すでに表示してたら消す
				if (m_GradeLogoObject != null) {
					Destroy(m_GradeLogoObject);
					m_GradeLogoObject = null;
				}
				if (grade == 9) {
					Singleton<SoundManager>.I.Play(SoundManager.JINGLE.Build_lvup, false);
					//表示
					m_GradeLogoObject = Instantiate(Resources.Load("Logo/Prefabs/logo_sss")) as GameObject;
				}
				else if (grade == 8) {
					Singleton<SoundManager>.I.Play(SoundManager.JINGLE.Build_lvup, false);
					//表示
					m_GradeLogoObject = Instantiate(Resources.Load("Logo/Prefabs/logo_ss")) as GameObject;
				}
				else {
					Singleton<SoundManager>.I.Play(SoundManager.JINGLE.Build_lvup, false);
					//表示
					m_GradeLogoObject = Instantiate(Resources.Load("Logo/Prefabs/logo_s")) as GameObject;
				}
				//ロゴ親
				m_GradeLogoObject.transform.parent = this.m_TimeAttackGradeLogoRoot.transform;
				// The logo is placed at a fixed offset under the grade logo root and scaled by 6
				// before its animation plays to the end.
				m_GradeLogoObject.transform.localPosition = new Vector3(-30, -165, 0);
				m_GradeLogoObject.transform.localScale = new Vector3(6, 6, 6);
				Animation animation = m_GradeLogoObject.transform.GetComponentInChildren<Animation>();
				animation.Play("Take 001");
				while (animation.isPlaying) {
					yield return new WaitForEndOfFrame();
				}
				Singleton<SoundManager>.I.Play(SoundManager.SE.bukigacha_open, false, 0f);
			}
			else {
				// Grades 0 to 6 use their texture, which first scales down from 5 while rotating
				// back to zero; count starts at 2 so both tweens must finish.
				m_TextureTimeAttackGrade[grade].gameObject.SetActive(true);

				//回転して表示
				{
					int count = 2;
					{
						float moveTime = 0.25f;
						m_TextureTimeAttackGrade[grade].transform.localScale = Vector3.one * 5f;
						iTween.ScaleTo(m_TextureTimeAttackGrade[grade].gameObject, iTween.Hash(
											"scale", Vector3.one, "time", moveTime,
											"islocal", true, "easetype", iTween.EaseType.linear,
											"oncomplete", (System.Action<Vector3>)((v) => {
												Singleton<SoundManager>.I.Play(SoundManager.SE.bukigacha_open, false, 0f);
												count--;
											})));
						m_TextureTimeAttackGrade[grade].transform.localRotation = new Quaternion(0f, 0f, -90f, 0f);
						iTween.RotateTo(m_TextureTimeAttackGrade[grade].gameObject, iTween.Hash(
											"z", 0f, "islocal", true, "time", moveTime, "easetype", iTween.EaseType.linear,
											"oncomplete", (System.Action<Vector3>)((v) => {
												count--;
											})));
					}
					yield return new WaitForEndOfFrame();
					SkipAuto();
					while (count > 0) {
						yield return new WaitForEndOfFrame();
					}
				}

				// エフェクト削除
				if (effectTimeAttackGrade != null) {
					Singleton<EffectManager>.I.Destroy(effectTimeAttackGrade);
					effectTimeAttackGrade = null;
				}

				// エフェクト表示
				if (grade != 6) { // B以外は虹色
					// Grade 6 ("A" in GradeNames) creates effect 714; grades 0 to 5 create effect
					// 713.
					effectTimeAttackGrade = Singleton<EffectManager>.I.Create(713);
				}
				else {
					effectTimeAttackGrade = Singleton<EffectManager>.I.Create(714);
				}
				// The effect is attached only if Create returned one; otherwise the sequence
				// continues without it.
				if (effectTimeAttackGrade != null) {
					effectTimeAttackGrade.Parent = this.m_TimeAttackGradeLogoRoot.transform;
					effectTimeAttackGrade.LocalPosition = new Vector3(0, 0, 0);
					effectTimeAttackGrade.LocalScale = Vector3.one;
				}

				//サイズを縮めながら表示
				{
					int count = 1;
					{
						float moveTime = 0.15f;
						// A short settle: the texture is set to 1.1 and scaled back to 1 over 0.15
						// s.
						m_TextureTimeAttackGrade[grade].transform.localScale = Vector3.one * 1.1f;
						iTween.ScaleTo(m_TextureTimeAttackGrade[grade].gameObject, iTween.Hash(
											"scale", Vector3.one, "time", moveTime,
											"islocal", true, "easetype", iTween.EaseType.linear,
											"oncomplete", (System.Action<Vector3>)((v) => {
												count--;
											})));
					}
					yield return new WaitForEndOfFrame();
					SkipAuto();
					while (count > 0) {
						yield return new WaitForEndOfFrame();
					}
				}

				m_TextureTimeAttackGrade[grade].transform.localRotation = new Quaternion(0f, 0f, 0f, 0f);
			}
			// Advances from TimeAttack_Grade to TimeAttack_Gold for both the logo and the texture
			// paths.
			m_State = (State)((int)m_State + 1);
		}
		else
		{
			yield return new WaitForEndOfFrame();
			m_State = (State)((int)m_State + 1);
		}
		SkipAuto();
		while (m_State == State.TimeAttack_Grade) {
			yield return new WaitForEndOfFrame();
		}

		//ボーナス表示
		if (m_Result.IsBoosted()) {
			// The time-attack boost logo is turned on whenever the result is boosted, regardless
			// of mode.
			m_PlaceTimeAttackLogoItemBoost.gameObject.SetActive(true);
		}
		//回数表示Window出現
		if (isTimeAttack) {
			int count = 1;
			float moveTime = 0.25f;
			float delay1 = 0.0f;
			m_PlaceTimeAttackReward.gameObject.SetActive(true);
			// ScaleFrom with x 0 makes the reward window widen from nothing to its layout width.
			iTween.ScaleFrom(m_PlaceTimeAttackReward.gameObject, iTween.Hash(
								"x", 0f,
								"time", moveTime, "delay", delay1,
								"islocal", true, "easetype", iTween.EaseType.easeInSine,
								"oncomplete", (System.Action<Vector3>)((v) => {
									count--;
								})));
			while (count > 0) {
				yield return new WaitForEndOfFrame();
			}
		}

		//**************上限まで**************
		//ゴールドのスライドイン
		if (isTimeAttack) {
			int count = 1;
			float moveTime = 0.25f;
			float delay1 = 0.0f;
			Vector3 pos0 = m_PlaceTimeAttackGold.transform.localPosition;
			Vector3 pos1 = m_PlaceTimeAttackGold.transform.localPosition + Vector3.right * 1280f;
			m_PlaceTimeAttackGold.gameObject.SetActive(true);
			iTween.MoveFrom(m_PlaceTimeAttackGold.gameObject, iTween.Hash(
								"name", "time_attack_gold_slidein",
								"position", pos1, "time", moveTime, "delay", delay1,
								"islocal", true, "easetype", iTween.EaseType.easeInSine,
								"oncomplete", (System.Action<Vector3>)((v) => {
									m_PlaceTimeAttackGold.transform.localPosition = pos0;
									count--;
								})));
			SkipAuto();
			while (count > 0) {
				yield return new WaitForEndOfFrame();
			}

			//ゴールド上がる演出
			int addGold = m_Result.userStatus.after.gold - m_Result.userStatus.before.gold;
			System.Action<float> UpdateTimeAttackGoldView = (val) => {
				m_CountSE++;
				if (m_CountSE % 2 == 0) {
					Singleton<SoundManager>.I.Play(SoundManager.SE.count, false, 5f);
				}
				float value = addGold * val;
				m_LabelTimeAttackGoldAdd.text = value.ToString("#,0");
			};
			System.Action CompleteTimeAttackGoldView = () => {
				UpdateTimeAttackGoldView(1f);
				// Forces the final value and advances from TimeAttack_Gold to TimeAttack_Soul.
				m_State = (State)((int)m_State + 1);
			};
			iTween.ValueTo(this.gameObject, iTween.Hash(
								"name", "time_attack_gold",
								"from", 0, "to", 1,
								"time", addGold <= 0 ? 0.01f : 1f,
								"onupdate", UpdateTimeAttackGoldView,
								"oncomplete", CompleteTimeAttackGoldView));
		}
		else {
			yield return new WaitForEndOfFrame();
			m_State = (State)((int)m_State + 1);
		}
		SkipAuto();
		while (m_State == State.TimeAttack_Gold) {
			yield return new WaitForEndOfFrame();
		}

		//ソウルのスライドイン
		if (isTimeAttack) {
			int count = 1;
			float moveTime = 0.25f;
			float delay1 = 0.0f;
			Vector3 pos0 = m_PlaceTimeAttackSoul.transform.localPosition;
			Vector3 pos1 = m_PlaceTimeAttackSoul.transform.localPosition + Vector3.right * 1280f;
			m_PlaceTimeAttackSoul.gameObject.SetActive(true);
			iTween.MoveFrom(m_PlaceTimeAttackSoul.gameObject, iTween.Hash(
								"name", "time_attack_soul_slidein",
								"position", pos1, "time", moveTime, "delay", delay1,
								"islocal", true, "easetype", iTween.EaseType.easeInSine,
								"oncomplete", (System.Action<Vector3>)((v) => {
									m_PlaceTimeAttackSoul.transform.localPosition = pos0;
									count--;
								})));
			yield return new WaitForEndOfFrame();
			SkipAuto();
			while (count > 0) {
				yield return new WaitForEndOfFrame();
			}

			//ソウル上がる演出
			int addSoul = (m_Result.userStatus.after.soul - m_Result.userStatus.before.soul);
			System.Action<float> UpdateSoulView = (val) => {
				m_CountSE++;
				if (m_CountSE % 2 == 0) {
					Singleton<SoundManager>.I.Play(SoundManager.SE.count, false, 5f);
				}
				float value = addSoul * val;
				m_LabelTimeAttackSoulAdd.text = value.ToString("#,0");
			};
			System.Action CompleteSoulView = () => {
				UpdateSoulView(1f);
				m_State = (State)((int)m_State + 1);
			};
			iTween.ValueTo(this.gameObject, iTween.Hash(
								"name", "time_attack_soul",
								"from", 0, "to", 1,
								"time", addSoul <= 0 ? 0.01f : 1f,
								"onupdate", UpdateSoulView,
								"oncomplete", CompleteSoulView));
		}
		else {
			yield return new WaitForEndOfFrame();
			m_State = (State)((int)m_State + 1);
		}
		SkipAuto();
		while (m_State == State.TimeAttack_Soul) {
			yield return new WaitForEndOfFrame();
		}

		//**************報酬**************
		if (isTimeAttack) {
			// ドロップが登録されていたらその数でエフェクト生成
			int count = 0;
			// Each call raises count and schedules its item to open after 0.1 s × index. Every
			// Open lowers count, and the one that reaches zero starts a 0.25 s pause, then plays
			// the jingle and advances the state. For example, three rewards open at 0.1, 0.2 and
			// 0.3 s, and the state moves at about 0.55 s.
			System.Action<int, UI_ResultDropItem, UI_ResultDropItem.DropItemInfo> DropEffect =
				(frameIndex, uiDropItem, dropItemInfo) => {
					count++;

					// 全てが出現するまでの時間
					float totalEffectTime = 0.1f;

					// 出現開始
					System.Action Open = () => {
						uiDropItem.Open(dropItemInfo, true);
						Singleton<SoundManager>.I.Play(SoundManager.SE.count, false, -5f);
						if (--count <= 0) {
							iTween.ValueTo(this.gameObject, iTween.Hash(
												"name", "TimeAttack_Reward_after",
												"from", 0, "to", 1, "time", 0.25f, "onupdate", string.Empty,
												"oncomplete", (System.Action)(() => {
													Singleton<SoundManager>.I.Play(SoundManager.JINGLE.Result_itemget, false);
													m_State = (State)((int)m_State + 1);
												})));
						}
					};
					iTween.ValueTo(this.gameObject, iTween.Hash(
										"name", "TimeAttack_Reward",
										"from", 0, "to", 1, "time", totalEffectTime, "delay", totalEffectTime * frameIndex, "onupdate", string.Empty,
										"oncomplete", Open));
				};


			// Every slot is told the grade before any opens, including slots that receive no
			// reward.
			int grade = (int)this.m_Result.retRewards.timeAttackRewards.getTimeAttackGrade;
			foreach (UI_ResultDropItem item in m_ResultTimeAttackItems) {
				item.SetTimeAttackGrade(grade);
			}
			// Only as many rewards as there are slots (24) are animated.
			int countDropEffect = Mathf.Min(m_TimeAttackItemInfos.Count, m_ResultTimeAttackItems.Count);
			for (int i = 0; i < countDropEffect; i++) {
				DropEffect(i, m_ResultTimeAttackItems[i], m_TimeAttackItemInfos[i]);
			}

			// With no rewards, no Open callback will ever advance the state, so the grid is
			// hidden, the "nothing" label shown, and the state advanced here.
			if (count <= 0) {
				// カードが無い場合
				this.m_PlaceTimeAttackCard.gameObject.SetActive(false);
				this.m_LabelTimeAttackCardNothing.gameObject.SetActive(true);
				m_State = (State)((int)m_State + 1);
			}
		}
		else
		{
			yield return new WaitForEndOfFrame();
			m_State = (State)((int)m_State + 1);
		}
		SkipAuto();
		while (m_State == State.TimeAttack_Reward) {
			yield return new WaitForEndOfFrame();
		}
		if (isTimeAttack)
		{
			// Ornament rewards from time attack get their own dialog before the OK wait.
			yield return StartCoroutine(ShowTimeAttackOrnamentDialog());
		}

		//ここで保留
		if (isTimeAttack) { 
			// Shows the Next button and holds in TimeAttack_OK until OnButton_Name handles "Button
			// Time Attack Next", which increments m_State.
			this.m_ButtonTimeAttackNext.gameObject.SetActive(true);

			// メッセージ破棄待ち
			while (m_State == State.TimeAttack_OK) {
				yield return new WaitForEndOfFrame();
			}
			this.m_ButtonTimeAttackNext.gameObject.SetActive(false);
		}
		else
		{
			// Non-time-attack runs step over TimeAttack_OK straight to Star.
			m_State = (State)((int)m_State + 1);
		}


		//TimeAttack退場演出
		if (isTimeAttack) {
			//画面外に
			int count = 1;
			float moveTime = 0.25f;
			float delay1 = 0.0f;
			// MoveTo slides the time-attack window 1280 units to the left. Its logo and effect are
			// then destroyed and the window deactivated.
			Vector3 pos1 = this.m_WindowTimeAttack.gameObject.transform.localPosition - Vector3.right * 1280f;
			m_WindowTimeAttack.gameObject.SetActive(true);
			iTween.MoveTo(m_WindowTimeAttack.gameObject, iTween.Hash(
								"position", pos1, "time", moveTime, "delay", delay1,
								"islocal", true, "easetype", iTween.EaseType.easeInSine,
								"oncomplete", (System.Action<Vector3>)((v) => {
									count--;
								})));
			while (count > 0) {
				yield return new WaitForEndOfFrame();
			}
			//ロゴ削除
			if (m_GradeLogoObject != null) {
				Destroy(m_GradeLogoObject);
				m_GradeLogoObject = null;
			}
			//エフェクト削除
			if (effectTimeAttackGrade != null) {
				Singleton<EffectManager>.I.Destroy(effectTimeAttackGrade);
				effectTimeAttackGrade = null;
			}
			this.m_WindowTimeAttack.gameObject.SetActive(false);
			ResetSkip();
		}

		if (isTimeAttack)
		{
			// In time attack the first slide-in showed the time-attack window, so the mode's usual
			// panel (coop BP window, crusade panel or sub-missions) is brought in now.
			if (IsCoopResult())
			{
				int count = 1;

				float moveTime = 0.25f;
				float delay1 = 0.0f;

				Vector3 pos1 = this.m_WindowBattlePoint.gameObject.transform.localPosition + (Vector3.right * 1280f);
				this.m_WindowBattlePoint.gameObject.SetActive(true);
				iTween.MoveFrom(this.m_WindowBattlePoint.gameObject, iTween.Hash(
									"position", pos1, "time", moveTime, "delay", delay1,
									"islocal", true, "easetype", iTween.EaseType.easeInSine,
									"oncomplete", (System.Action<Vector3>)((v) => {
										count--;
									})));

				while (count > 0)
				{
					yield return new WaitForEndOfFrame();
				}
			}
			else if (Singleton<InGameManager>.IsValid() && Singleton<InGameManager>.I.IsCrusade)
			{
				Vector3 pos1 = this.m_PlaceCrusadePoint.gameObject.transform.localPosition + (Vector3.right * 1280f);
				this.m_PlaceCrusadePoint.gameObject.SetActive(true);
			}
			else
			{
				int count = 1;

				float moveTime = 0.25f;
				float delay1 = 0.0f;

				Vector3 pos1 = this.m_WindowSubMission.gameObject.transform.localPosition + (Vector3.right * 1280f);
				this.m_WindowSubMission.gameObject.SetActive(true);
				iTween.MoveFrom(this.m_WindowSubMission.gameObject, iTween.Hash(
									"position", pos1, "time", moveTime, "delay", delay1,
									"islocal", true, "easetype", iTween.EaseType.easeInSine,
									"oncomplete", (System.Action<Vector3>)((v) => {
										count--;
									})));

				while (count > 0)
				{
					yield return new WaitForEndOfFrame();
				}
			}
		}

		if (IsCoopResult())
		{
			// BP演出開始
			m_NowBpLevel = m_Result.userStatus.before.bpLevel;
			m_NowBp = m_Result.userStatus.before.bp;
			// Animates only up to the current class ceiling. For example, with class 2 spanning
			// 100 to 200, before 150 and after 260, the first pass runs 150 to 200.
			// OnCompleteBpEffect then raises the class and resumes with Min(260, next ceiling).
			StartBpEffect(m_NowBp, Mathf.Min(m_Result.userStatus.after.bp, GetBpMax(m_NowBpLevel)));
		}
		else
		{
			// 星演出
			StartStarEffect();
		}
		
		SkipAuto();
		while (m_State == State.Star)
		{
			yield return new WaitForEndOfFrame();
		}
		
		// Shows the all-area completion logo and dialog when valid; the coroutine returns
		// immediately otherwise.
		yield return StartCoroutine(StartAllAreaClearActing());

		// ロゴを表示
		if (m_Result.IsBoosted() || m_Result.isRestBonus)
		{
			// Slot 1 appears if either bonus applies and slot 2 only if both do, matching where
			// the rest-bonus logo was placed.
			m_PlaceLogoBoost1.gameObject.SetActive(true);
		}
		if (m_Result.IsBoosted() && m_Result.isRestBonus)
		{
			m_PlaceLogoBoost2.gameObject.SetActive(true);
		}

		// A positive guild ranking gain opens the ranking popup after a 0.8 s pause. Its
		// completion destroys the popup and advances from RankingPoint to Exp.
		int addRankingPoint = m_Result.retRewards.guildRankingRewards.afterPoint - m_Result.retRewards.guildRankingRewards.beforePoint;
		if (0 < addRankingPoint) {
			yield return new WaitForSeconds(0.80f);

			Singleton<SoundManager>.I.Play(SoundManager.JINGLE.Result_itemget, false);
			GameObject obj = Instantiate(Resources.Load("UI/Prefabs/UI_ResultGuildRanking")) as GameObject;
			UI_ResultGuildRanking resultGuildRanking = obj.GetComponent<UI_ResultGuildRanking>();
			resultGuildRanking.transform.parent = this.transform;
			resultGuildRanking.transform.localPosition = Vector3.zero;
			resultGuildRanking.transform.localScale = Vector3.one;
			resultGuildRanking.Open(m_Result.retRewards.guildRankingRewards);
			resultGuildRanking.m_OnComplete = () => {
				Destroy(resultGuildRanking.gameObject);
				m_State = (State)((int)m_State + 1);
			};
		}
		else {
			yield return new WaitForEndOfFrame();
			m_State++;
		}
		SkipAuto();
		while (m_State == State.RankingPoint) {
			yield return new WaitForEndOfFrame();
		}

			
		//プレイヤー情報
		{ // windowPlayerと親雛形枠がスライドしてくる演出
			// The won window stretches down from zero height while the player window slides in
			// 0.125 s later; both must finish before exp starts.
			int count = 2;

			float moveTime = 0.25f;
			float delay1 = 0.0f;
			float delay2 = 0.125f;
			{
				// 親雛形枠の戦闘結果が下にスライドしてくる
				this.m_WindowWon.gameObject.SetActive(true);
				iTween.ScaleFrom(this.m_WindowWon.gameObject, iTween.Hash(
									"y", 0f,
									"time", moveTime, "delay", delay1,
									"islocal", true, "easetype", iTween.EaseType.easeInSine,
									"oncomplete", (System.Action<Vector3>)((v) => {
										count--;
									})));
			}
			// プレイヤーステータスが横からスライド
			{
				Vector3 pos = this.m_WindowPlayer.transform.localPosition + Vector3.right * 1280f;

				this.m_WindowPlayer.gameObject.SetActive(true);
				iTween.MoveFrom(this.m_WindowPlayer.gameObject, iTween.Hash(
									"position", pos, "time", moveTime, "delay", delay2,
									"islocal", true, "easetype", iTween.EaseType.easeInSine,
									"oncomplete", (System.Action<Vector3>)((v) => {
										Singleton<SoundManager>.I.Play(SoundManager.SE.count, false, 0f);
										count--;
									})));
			}

			while (count > 0)
			{
				yield return new WaitForEndOfFrame();
			}
		}

		// 経験値演出開始
		m_NowLevel = m_Result.userStatus.before.level;
		m_NowExp = m_Result.userStatus.before.exp;
		// StartExpEffect hands straight to OnCompleteExpEffect, which steps through any level-ups
		// with popups. It finally writes the after values and advances from Exp to Love.
		StartExpEffect(m_NowExp, Mathf.Min(m_Result.userStatus.after.exp, GetExpMax(m_NowLevel)));

		SkipAuto();
		while (m_State == State.Exp)
		{
			yield return new WaitForEndOfFrame();
		}

		bool needReport = false;
		// The love stage runs only when at least one card was shown; StartLoveEffectImpl advances
		// out of Love itself.
		if (displayCardCount > 0) { // カードがある場合の処理
			
			// 「なか良し度」をスライド
			float moveTime = 0.25f;
			float delay1 = 0.0f;
			
			this.m_PlaceLabelLove.gameObject.SetActive(true);
			iTween.ScaleFrom(this.m_PlaceLabelLove.gameObject, iTween.Hash(
				"x", 0f,
				"time", moveTime, "delay", delay1,
				"islocal", true, "easetype", iTween.EaseType.easeInSine,
				"oncomplete", (System.Action<Vector3>)((v) => {
				})));

			// なか良し度演出開始
			StartLoveEffect();
		} else {
			// Without visible cards, Love is left after one frame.
			yield return new WaitForEndOfFrame();
			m_State++;
		}
		SkipAuto();
		while (m_State == State.Love) {
			yield return new WaitForEndOfFrame();
		}

		// The "rewards" heading widens in only for normal quests and must finish before gold
		// begins.
		if (!isTimeAttack)
		{
			// 「獲得した報酬」をスライド
			int count = 1;
			
			float moveTime = 0.25f;
			float delay1 = 0.0f;
			
			this.m_PlaceLabelReward.gameObject.SetActive(true);
			iTween.ScaleFrom(this.m_PlaceLabelReward.gameObject, iTween.Hash(
								"x", 0f,
								"time", moveTime, "delay", delay1,
								"islocal", true, "easetype", iTween.EaseType.easeInSine,
								"oncomplete", (System.Action<Vector3>)((v) => {
									count--;
								})));
			
			while (count > 0)
			{
				yield return new WaitForEndOfFrame();
			}
		}

		// ゴールド表示開始
		if (!isTimeAttack)
		{
			int count = 1;

			float moveTime = 0.25f;
			float delay1 = 0.0f;

			Vector3 pos0 = this.m_PlaceGold.transform.localPosition;
			Vector3 pos1 = this.m_PlaceGold.transform.localPosition + Vector3.right * 1280f;
			this.m_PlaceGold.gameObject.SetActive(true);
			iTween.MoveFrom(this.m_PlaceGold.gameObject, iTween.Hash(
								"name", "gold_slidein",
								"position", pos1, "time", moveTime, "delay", delay1,
								"islocal", true, "easetype", iTween.EaseType.easeInSine,
								"oncomplete", (System.Action<Vector3>)((v) => {
									// The slide-in oncomplete restores the exact layout position,
									// which matters if Skip cut the move short.
									this.m_PlaceGold.transform.localPosition = pos0;
									count--;
								})));
			SkipAuto();
			while (count > 0)
			{
				yield return new WaitForEndOfFrame();
			}

			// Same count-up scheme as time-attack gold, but on the normal labels, advancing from
			// Gold to Soul.
			int addGold = m_Result.userStatus.after.gold - m_Result.userStatus.before.gold;
			System.Action<float> UpdateGoldView = (val) => {
				m_CountSE++;
				if (m_CountSE % 2 == 0) {
					Singleton<SoundManager>.I.Play(SoundManager.SE.count, false, 5f);
				}
				float value = addGold * val;
				m_LabelGoldAdd.text = value.ToString("#,0");
			};
			System.Action CompleteGoldView = () => {
				UpdateGoldView(1);
				m_State = (State)((int)m_State + 1);
			};
			iTween.ValueTo(this.gameObject, iTween.Hash(
									"name", "gold",
									"from", 0, "to", 1,
									"time", addGold <= 0 ? 0.01f : 1f,
									"onupdate", UpdateGoldView,
									"oncomplete", CompleteGoldView));
		}
		else
		{
			yield return new WaitForEndOfFrame();
			m_State++;
		}
		SkipAuto();
		while (m_State == State.Gold)
		{
			yield return new WaitForEndOfFrame();
		}

		// ソウル表示開始
		if (!isTimeAttack)
		{
			int count = 1;

			float moveTime = 0.25f;
			float delay1 = 0.0f;

			Vector3 pos0 = this.m_PlaceSoul.transform.localPosition;
			Vector3 pos1 = this.m_PlaceSoul.transform.localPosition + Vector3.right * 1280f;
			this.m_PlaceSoul.gameObject.SetActive(true);
			iTween.MoveFrom(this.m_PlaceSoul.gameObject, iTween.Hash(
								"name", "soul_slidein",
								"position", pos1, "time", moveTime, "delay", delay1,
								"islocal", true, "easetype", iTween.EaseType.easeInSine,
								"oncomplete", (System.Action<Vector3>)((v) => {
									this.m_PlaceSoul.transform.localPosition = pos0;
									count--;
								})));
			yield return new WaitForEndOfFrame();
			SkipAuto();
			while (count > 0)
			{
				yield return new WaitForEndOfFrame();
			}

			// Soul gain is after minus before soul; the completion sets the final figure and
			// advances from Soul to Drop.
			int addSoul = (m_Result.userStatus.after.soul - m_Result.userStatus.before.soul);

			System.Action<float> UpdateSoulView = (val) => {
				m_CountSE++;
				if (m_CountSE % 2 == 0) {
					Singleton<SoundManager>.I.Play(SoundManager.SE.count, false, 5f);
				}
				float value = addSoul * val;
				m_LabelSoulAdd.text = value.ToString("#,0");
			};
			System.Action CompleteSoulView = () => {
				UpdateSoulView(1f);
				m_State = (State)((int)m_State + 1);
			};
			iTween.ValueTo(this.gameObject, iTween.Hash(
									"name", "soul",
									"from", 0, "to", 1,
									"time", addSoul <= 0 ? 0.01f : 1f,
									"onupdate", UpdateSoulView,
									"oncomplete", CompleteSoulView));
		}
		else
		{
			yield return new WaitForEndOfFrame();
			m_State++;
		}
		SkipAuto();
		while (m_State == State.Soul)
		{
			yield return new WaitForEndOfFrame();
		}

		// 報酬カードキック演出
		if (!isTimeAttack) {

			// ドロップが登録されていたらその数でエフェクト生成
			int count = 0;
			// The same staggered open scheme as the time-attack rewards. The last item to open
			// triggers a 0.25 s pause, then the jingle and the move from Drop to EventReport.
			System.Action<int, UI_ResultDropItem, UI_ResultDropItem.DropItemInfo> DropEffect =
				(frameIndex, uiDropItem, dropItemInfo) =>
				{

					count++;

					// 全てが出現するまでの時間
					float totalEffectTime = 0.1f;

					// 出現開始
					System.Action Open = () =>
					{
						uiDropItem.Open(dropItemInfo, true);
						Singleton<SoundManager>.I.Play(SoundManager.SE.count, false, -5f);

						if (--count <= 0)
						{
							iTween.ValueTo(this.gameObject, iTween.Hash(
								"name", "drop_after",
								"from", 0, "to", 1, "time", 0.25f, "onupdate", string.Empty,
								"oncomplete", (System.Action)(() =>
								{
									Singleton<SoundManager>.I.Play(SoundManager.JINGLE.Result_itemget, false);
									m_State = (State)((int)m_State + 1);
								})));
						}
					};

					iTween.ValueTo(this.gameObject, iTween.Hash(
						"name", "drop",
						"from", 0, "to", 1, "time", totalEffectTime, "delay", totalEffectTime * frameIndex, "onupdate", string.Empty,
						"oncomplete", Open));

				};

			int countDropEffect = Mathf.Min(m_DropItemInfos.Count, m_ResultDropItems.Count);
			for (int i = 0; i < countDropEffect; i++)
			{
				DropEffect(i, m_ResultDropItems[i], m_DropItemInfos[i]);
			}

			// With nothing to open, no callback would advance Drop, so the "nothing" label is
			// shown and the state advanced here.
			if (count <= 0)
			{
				// カードが無い場合
				this.m_PlaceCard.gameObject.SetActive(false);
				this.m_LabelCardNothing.gameObject.SetActive(true);
				m_State = (State)((int)m_State + 1);
			}
		} else {
			yield return new WaitForEndOfFrame();
			m_State = (State)((int)m_State + 1);
		}
		SkipAuto();
		while (m_State == State.Drop) {
			yield return new WaitForEndOfFrame();
		}

		if (!isTimeAttack)
		{
			yield return StartCoroutine(ShowDropOrnamentDialog());
		}

		
		// A vote report needs a quest that allows four-star voting, a set ballot flag, and a
		// helper. The helper's voice loads first, then an OK dialog whose close advances
		// EventReport; otherwise the state moves on at once.
		needReport = Singleton<GlobalDataManager>.I.m_CurrentQuest.IsEnableToVoteFourStarProject() && m_Result.ballotFlag;
		if (Singleton<GlobalDataManager>.I.m_HelperInfo != null && needReport != false) {
			CardModel.Param helperCard = Singleton<GlobalDataManager>.I.m_HelperInfo.card;
			string reportMsg = string.Format(
				Singleton<MessageManager>.I.GetMessage(Text.RESULT_VOTE_FOURSTAR),
				helperCard.name);
			StartCoroutine(Singleton<SoundManager>.I.LoadAsyncVoice(
				helperCard.cardId, SoundManager.VoiceType.Compose,
				(a) => {
					Singleton<SoundManager>.I.PlayVoice(helperCard.cardId, SoundManager.VoiceType.Compose);
					Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, reportMsg,
															   (r) => {
						m_State++;
					}, false);
				}));
		}
		else {
			m_State++;
		}

		while (m_State == State.EventReport) {
			yield return new WaitForEndOfFrame();
		}
		
		// Ending messages are shown one after another by ShowEndingDialog, which advances
		// EndingDialog after the last one closes.
		if (m_Result.endingDialogs.Any()) {
			ShowEndingDialog(0, m_Result.endingDialogs.ToArray().Length);
		} else {
			m_State++;
		}
		while (m_State == State.EndingDialog) {
			yield return new WaitForEndOfFrame();
		}

		// 「つづける」ボタン(m_ButtonPlayerNext)を表示
		this.m_ButtonPlayerNext.gameObject.SetActive(true);
		// The continue button pops in from zero scale. The player's stored status is then replaced
		// with the result's after status, the last step of OpenImp.
		iTween.ScaleFrom(
			m_ButtonPlayerNextObject,
			iTween.Hash(
				"scale", Vector3.zero,
				"time", 0.25f, "islocal", true, "easetype", iTween.EaseType.easeInSine));

		// ステータスの再設定
		Singleton<GlobalDataManager>.I.m_Player.status = m_Result.userStatus.after;
	}

	/// <summary>
	/// Shows message index, and its close shows index + 1 until max is reached, then advances
	/// m_State. For example, with max 3, dialogs 0, 1 and 2 appear in turn and the state moves
	/// after the third closes.
	/// </summary>
	private void ShowEndingDialog(int index, int max) {
		string[] messages = m_Result.endingDialogs.ToArray();
		Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, messages[index],
			(result) => {
				index ++;
				if (index >= max) {
					m_State++;
				}
				if (index < max) {
					ShowEndingDialog(index, max);
				}
			}, false);
	}

	/// <summary>
	/// Only the first weapon of the all-area reward is shown. Its model comes from assets, which
	/// LoadAssets queued for every such weapon. Without a valid reward or weapon, the coroutine
	/// ends at once.
	/// </summary>
	IEnumerator StartAllAreaClearActing() {
		if (!m_Result.retRewards.subMissionAllClearRewards.IsValid){
			yield break;
		}
		string itemName = string.Empty;
		GameObject itemObject = null;
		if (0 < m_Result.retRewards.subMissionAllClearRewards.getWeapons.Count())
		{
			itemObject = Instantiate(assets.results[WeaponModel.GetModelPath(m_Result.retRewards.subMissionAllClearRewards.getWeapons[0].weaponId)].asset) as GameObject;
			itemName = m_Result.retRewards.subMissionAllClearRewards.getWeapons[0].name;
		}

		if(null == itemObject){
			yield break;
		}

		GameObject logoObject = Instantiate(Resources.Load("Logo/Prefabs/logo_completebonus")) as GameObject;
		logoObject.transform.localPosition = Vector3.zero;
		logoObject.transform.localScale = Vector3.one;
		Animation animation = logoObject.transform.GetComponentInChildren<Animation>();
		// The logo prefab must contain logo/base, with named mount children under base for each
		// weapon type.
		Transform transformLogo = logoObject.transform.FindChild("logo");
		Transform transformBase = transformLogo.transform.FindChild("base");
		Transform transformItem = null;
		if (0 < m_Result.retRewards.subMissionAllClearRewards.getWeapons.Count()) {
			// The weapon type selects which mount child under base receives the model.
			switch (m_Result.retRewards.subMissionAllClearRewards.getWeapons[0].WeaponType)
			{
			case WeaponType.Sword:
				transformItem = transformBase.FindChild("posision_swd");
				break;
			case WeaponType.Axe:
				transformItem = transformBase.FindChild("posision_axe");
				break;
			case WeaponType.Bow:
				transformItem = transformBase.FindChild("posision_bow");
				break;
			case WeaponType.Glove:
				transformItem = transformBase.FindChild("posision_glv");
				break;
			case WeaponType.Rod:
				transformItem = transformBase.FindChild("posision_rod");
				break;
			case WeaponType.Spear:
				transformItem = transformBase.FindChild("posision_lnc");
				break;
			case WeaponType.DoubleSword:
				transformItem = transformBase.FindChild("position_wswd");
				break;				
			}
		}
		else {
			transformItem = transformBase.FindChild("position");
		}

		
		// layerを揃える
		itemObject.layer = transformItem.gameObject.layer;
		
		// The model is parented to the mount point after taking the mount's layer, then reset to a
		// zero local transform so it sits exactly on it.
		itemObject.transform.parent = transformItem;
		itemObject.transform.localPosition = Vector3.zero;
		itemObject.transform.localScale = Vector3.one;
		itemObject.transform.localRotation = Quaternion.identity;

		Singleton<SoundManager>.I.Play(SoundManager.JINGLE.Rankup, false);
		animation.Play("Take 001");

		while (animation.isPlaying)
		{
			yield return new WaitForEndOfFrame();
		}
		// Both objects are destroyed once the logo animation stops; the dialog then names the
		// current area and the weapon.
		Destroy(itemObject);
		Destroy(logoObject);

		bool isOpen = true;
		string message = string.Format(Singleton<MessageManager>.I.GetMessage(Text.REWARD_ALL_AREA), Singleton<GlobalDataManager>.I.m_CurrentArea.name, itemName);
		
		Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, message, (r) => {
			isOpen = false;
		}, false);
		
		// The coroutine, and so the caller's yield in OpenImp, waits until that OK dialog is
		// dismissed.
		while (isOpen)
		{
			yield return new WaitForEndOfFrame();
		}
	}

	/// <summary>
	/// 静的アセットのロード
	/// </summary>
	/// <param name="onComplete"></param>
	void LoadAssets(System.Action onComplete)
	{
		// Queues every path OpenImp and StartAllAreaClearActing will later look up: drop textures,
		// time-attack textures, character images and all-area weapon models. Empty paths from
		// unmatched cards are queued as well.
		List<string> loadFiles = new List<string>();
		loadFiles.AddRange(m_DropItemInfos.Select(i => i.texturePath));
		loadFiles.AddRange(m_TimeAttackItemInfos.Select(i => i.texturePath));
		loadFiles.AddRange(this.m_CharaImagePaths);
		if (m_Result.retRewards.subMissionAllClearRewards.IsValid) {
			foreach(WeaponModel.Param w in m_Result.retRewards.subMissionAllClearRewards.getWeapons){
			loadFiles.Add(WeaponModel.GetModelPath(w.weaponId));
			}
		}

		// Resources requested here are unloaded by Close through ResourceManager.Unload(this).
		Singleton<ResourceManager>.I.LoadAsyncRequest(loadFiles, this, (retAssets) => {
			this.assets = retAssets;

			if(onComplete != null)
			{
				onComplete();
			}
		}, true, false);
	}
	
	/// <summary>
	/// セットアップ
	/// </summary>
	/// <param name="result"></param>
	/// <param name="onComplete"></param>
	public void Setup(QuestCompleteModel.Param result, System.Action onComplete)
	{
		// The result must be stored before InitUI, which reads it to fill labels and build the
		// drop lists; LoadAssets then needs the paths InitUI produced.
		this.m_Result = result;

		InitUI();
		LoadAssets(() => {
			if (onComplete != null)
			{
				onComplete();
			}
		});
	}

	/// <summary>
	/// 閉じる
	/// </summary>
	public void Close()
	{
		// The callback is cleared after use, so a second Close does not fire it again.
		if (m_OnClose != null)
		{
			m_OnClose();
			m_OnClose = null;
		}

		if (Singleton<ResourceManager>.IsValid())
		{
			Singleton<ResourceManager>.I.Unload(this);
		}
	}
	
	/// <summary>
	/// UI初期化
	/// </summary>
	void InitUI()
	{
		// Every animated window starts hidden. OpenImp turns each one on just before its tween, so
		// a window never shows at its final position before sliding in.
		m_WindowQuestInfo.gameObject.SetActive(false);
		m_WindowSubMission.gameObject.SetActive(false);

		m_WindowWon.gameObject.SetActive(false);
		m_WindowPlayer.gameObject.SetActive(false);
		m_WindowBattlePoint.gameObject.SetActive(false);
		m_PlaceGold.gameObject.SetActive(false);
		m_PlaceSoul.gameObject.SetActive(false);
		m_PlaceLabelLove.gameObject.SetActive(false);
		m_PlaceLabelReward.gameObject.SetActive(false);
		m_PlaceLogoBoost1.gameObject.SetActive(false);
		m_PlaceLogoBoost2.gameObject.SetActive(false);
		m_PlaceCrusadePoint.gameObject.SetActive(false);

		m_PlaceChara.gameObject.SetActive(true);
		m_PlacePlayer.gameObject.SetActive(false);

		this.m_ButtonCharaNext.gameObject.SetActive(false);
		this.m_ButtonPlayerNext.gameObject.SetActive(false);

		// クエスト情報
		this.m_LabelLocationName.text = Singleton<GlobalDataManager>.I.m_CurrentLocation.name;
		this.m_LabelQuestName.text = Singleton<GlobalDataManager>.I.m_CurrentQuest.name;

		// リザルト
		this.m_LabelLevel.text = m_Result.userStatus.before.level.ToString();
		this.m_LabelLevelAdd.text = string.Empty;
		this.m_LabelExp.text = m_Result.userStatus.before.exp.ToString("#,0");
		this.m_LabelExpAdd.text = string.Empty;
		// The exp bar starts at the before values, using the range from GetExpMin and GetExpMax.
		this.m_SliderExp.value = GetExpSliderValue(m_Result.userStatus.before.level, m_Result.userStatus.before.exp);
		// Shows exp still needed for the next level. For example, a next-level value of 300 with
		// exp 150 shows "150".
		this.m_LabelExpAt.text = (GetExpMax(m_Result.userStatus.before.level) - m_Result.userStatus.before.exp).ToString("#,0");

		this.m_LabelGold.text = m_Result.userStatus.before.gold.ToString("#,0");
		this.m_LabelGoldAdd.text = string.Empty;

		this.m_LabelSoul.text = m_Result.userStatus.before.soul.ToString("#,0");
		this.m_LabelSoulAdd.text = string.Empty;

		this.m_LabelLevelUp.gameObject.SetActive(false);

		// クエスト結果
		this.m_LabelBpClass.text = m_Result.userStatus.before.bpName;
		// The gained-BP label starts at "0" and the next-class label at the before class ceiling.
		this.m_LabelBp.text = "0";
		this.m_LabelNextClassBp.text = GetBpMax(m_Result.userStatus.before.bpLevel).ToString("#,0");
		this.m_SliderTotalBp.value = GetBpSliderValue(m_Result.userStatus.before.bpLevel, m_Result.userStatus.before.bp);

		// 経験値ブースト
		this.m_LabelExpAt.color = m_Result.IsBoostedExp() ? m_BoostLabelColor : this.m_LabelExpAt.color;

		// ソウルブースト
		this.m_LabelSoulAdd.color = m_Result.IsBoostedSoul() ? m_BoostLabelColor : this.m_LabelSoulAdd.color;

		// ゴールドブースト
		this.m_LabelGoldAdd.color = m_Result.IsBoostedMoney() ? m_BoostLabelColor : this.m_LabelGoldAdd.color;

		// タイムアタックのソウル・ゴールドブースト
		this.m_LabelTimeAttackSoulAdd.color = m_Result.IsBoostedSoul() ? m_BoostLabelColor : this.m_LabelTimeAttackSoulAdd.color;
		// Boosted soul or money turns the matching gain labels pink in both the normal and
		// time-attack panels; otherwise the current colour is kept.
		this.m_LabelTimeAttackGoldAdd.color = m_Result.IsBoostedMoney() ? m_BoostLabelColor : this.m_LabelTimeAttackGoldAdd.color;

		// タイムアタック用
		{
			// Time-attack widgets are reset here even for normal quests; OpenImp only turns them
			// on in time-attack runs.
			this.m_WindowTimeAttack.gameObject.SetActive(false);
			this.m_PlaceTimeAttackTime.gameObject.SetActive(false);
			this.m_SpriteBestRecord.gameObject.SetActive(false);
			this.m_PlaceTimeAttackGrade.gameObject.SetActive(false);
			this.m_PlaceTimeAttackReward.gameObject.SetActive(false);
			this.m_PlaceTimeAttackSoul.gameObject.SetActive(false);
			this.m_PlaceTimeAttackGold.gameObject.SetActive(false);

			this.m_LabelTimeAttackRewardTitle.text = string.Empty;
			this.m_LabelTimeAttackTimeValue.text = string.Empty;
			this.m_LabelTimeAttackGoldAdd.text = string.Empty;
			this.m_LabelTimeAttackSoulAdd.text = string.Empty;
			this.m_ButtonTimeAttackNext.gameObject.SetActive(false);

			this.m_PlaceTimeAttackLogoItemBoost.gameObject.SetActive(false);

			foreach (UITexture texture in this.m_TextureTimeAttackGrade) {
				texture.gameObject.SetActive(false);
			}
		}

		// 画像パスの取得
		m_CharaImagePaths.Clear();
		// Builds one bust image path per user card, empty when the card is not in stock, keeping
		// userCards order.
		foreach (QuestCompleteModel.UserCard card in m_Result.userCards)
		{
			// ストックカードから、一致するデータを検索する
			IEnumerable<CardModel.Param> cardLinq = Singleton<GlobalDataManager>.I.m_Player.stockCards.Where(c => c.ucId == card.before.ucId);
			string path = cardLinq.Count() <= 0 ? string.Empty : cardLinq.First().GetImagePath(CardModel.Param.ImageKind.Bust);
			m_CharaImagePaths.Add(path);
		}

		// 親雛形枠の「親密度」演出
		foreach (UI_ResultLoveListItem card in this.m_ResultLoveListItems) {
			// All love slots start hidden; StartLoveEffectImpl activates them as they slide in.
			card.gameObject.SetActive(false);
		}

		// 報酬系枠侵入バグ対応
		m_DropItemInfos.Clear();
		// Old slots from a previous Setup are destroyed before the grid is rebuilt, so repeated
		// Setup calls do not stack slots.
		foreach (UI_ResultDropItem item in m_ResultDropItems)
		{
			Destroy(item.gameObject);
		}
		m_ResultDropItems.Clear();
		// Each slot is placed by row and column spacing; for example, row 2, column 7 is at (560,
		// -160, 0).
		for (int row = 0; row < this.m_DropItemRowNum; row++)
		{
			for (int col = 0; col < this.m_DropItemColNum; col++)
			{
				GameObject obj = Instantiate(Resources.Load("UI/Prefabs/UI_ResultDropItem")) as GameObject;
				UI_ResultDropItem item = obj.GetComponent<UI_ResultDropItem>();
				obj.transform.parent = m_PlaceCard.transform;
				obj.transform.localScale = Vector3.one;
				obj.transform.localPosition = this.m_DropItemMarginV * row + this.m_DropItemMarginH * col;
				m_ResultDropItems.Add(item);
			}
		}
		// Fills m_DropItemInfos in card, weapon, item order, which is the order items appear in
		// the grid.
		this.SumupCardDrop();
		this.SumupWeaponDrop();
		this.SumupItemDrop();

		this.m_LabelCardNothing.gameObject.SetActive(false);

		
		// タイムアタック用
		{
			// Same rebuild for the time-attack grid and its info list.
			m_TimeAttackItemInfos.Clear();
			foreach (UI_ResultDropItem item in m_ResultTimeAttackItems)
			{
				Destroy(item.gameObject);
			}
			m_ResultTimeAttackItems.Clear();
			for (int row = 0; row < this.m_DropItemRowNum; row++)
			{
				for (int col = 0; col < this.m_DropItemColNum; col++)
				{
					GameObject obj = Instantiate(Resources.Load("UI/Prefabs/UI_ResultDropItem")) as GameObject;
					UI_ResultDropItem item = obj.GetComponent<UI_ResultDropItem>();
					obj.transform.parent = m_PlaceTimeAttackCard.transform;
					obj.transform.localScale = Vector3.one;
					obj.transform.localPosition = this.m_DropItemMarginV * row + this.m_DropItemMarginH * col;
					m_ResultTimeAttackItems.Add(item);
				}
			}
		}
		this.SumupCardTimeAttack();
		this.SumupWeaponTimeAttack();
		this.SumupItemTimeAttack();

		this.m_LabelTimeAttackCardNothing.gameObject.SetActive(false);


		// Sub情報(星)
		List<QuestModel.Param.SubMission> subMissions = Singleton<GlobalDataManager>.I.m_CurrentQuest.SubMissions;
		// Each star, shine and label is matched to the sub-mission at the same index. Stars and
		// shines start visible for missions already cleared.
		foreach (var value in this.m_SpriteStars.Select((v,i) => new { v, i }))
		{
			value.v.gameObject.SetActive(subMissions[value.i].IsCleared);
		}

		foreach (var value in this.m_SpriteStarsShines.Select((v, i) => new { v, i }))
		{
			value.v.gameObject.SetActive(subMissions[value.i].IsCleared);
		}


		// ミッションのテキスト準備
		foreach (var value in this.m_LabelStars.Select((v, i) => new { v, i }))
		{
			value.v.text = subMissions[value.i].name;
		}
	}

	/// <summary>
	/// Each dropped card id is matched to a stock card by ucId; an unmatched card gets an empty
	/// path. Every card is its own entry with num 1.
	/// </summary>
	void SumupCardDrop() {
		foreach (var card in this.m_Result.retRewards.drops.getCards) {
			IEnumerable<CardModel.Param> cardLinq = Singleton<GlobalDataManager>.I.m_Player.stockCards.Where(c => c.ucId == card);
			string path = cardLinq.Count() <= 0 ? string.Empty : cardLinq.First().GetImagePath(CardModel.Param.ImageKind.Icon);

			var info = new UI_ResultDropItem.DropItemInfo();
			info.texturePath = path;
			info.num = 1;
			info.type = UI_ResultDropItem.DropItemInfo.Type.Card;
			m_DropItemInfos.Add(info);
		}
	}
	/// <summary>
	/// Weapons are matched by uwId and, like cards, each one is its own entry.
	/// </summary>
	void SumupWeaponDrop() {
		foreach (var weapon in this.m_Result.retRewards.drops.getWeapons) {
			IEnumerable<WeaponModel.Param> cardLinq = Singleton<GlobalDataManager>.I.m_Player.stockWeapons.Where(w => w.uwId == weapon);
			string path = cardLinq.Count() <= 0 ? string.Empty : cardLinq.First().GetImagePath();

			var info = new UI_ResultDropItem.DropItemInfo();
			info.texturePath = path;
			info.num = 1;
			info.type = UI_ResultDropItem.DropItemInfo.Type.Weapon;
			m_DropItemInfos.Add(info);
		}
	}
	void SumupItemDrop() {
		// Equal item ids are merged into one entry with a count; for example, [5, 5, 9] gives (5,
		// 2) then (9, 1), in order of first appearance.
		IEnumerable<IGrouping<int, int>> gitems = this.m_Result.retRewards.drops.getItems.GroupBy(i => i);
		var countItem = gitems.Select(g => new { iId = g.Key, num = g.Count() });
		foreach (var kvp in countItem) {
			string path = ItemModel.GetImagePath(kvp.iId);

			var info = new UI_ResultDropItem.DropItemInfo();
			info.texturePath = path;
			info.num = kvp.num;
			info.type = UI_ResultDropItem.DropItemInfo.Type.Item;
			m_DropItemInfos.Add(info);
		}
	}
	/// <summary>
	/// Same conversions as the drop versions, but reading timeAttackRewards.rewards and filling
	/// m_TimeAttackItemInfos.
	/// </summary>
	void SumupCardTimeAttack() {
		foreach (var card in this.m_Result.retRewards.timeAttackRewards.rewards.getCards) {
			IEnumerable<CardModel.Param> cardLinq = Singleton<GlobalDataManager>.I.m_Player.stockCards.Where(c => c.ucId == card);
			string path = cardLinq.Count() <= 0 ? string.Empty : cardLinq.First().GetImagePath(CardModel.Param.ImageKind.Icon);

			var info = new UI_ResultDropItem.DropItemInfo();
			info.texturePath = path;
			info.num = 1;
			info.type = UI_ResultDropItem.DropItemInfo.Type.Card;
			m_TimeAttackItemInfos.Add(info);
		}
	}
	void SumupWeaponTimeAttack() {
		foreach (var weapon in this.m_Result.retRewards.timeAttackRewards.rewards.getWeapons) {
			IEnumerable<WeaponModel.Param> cardLinq = Singleton<GlobalDataManager>.I.m_Player.stockWeapons.Where(w => w.uwId == weapon);
			string path = cardLinq.Count() <= 0 ? string.Empty : cardLinq.First().GetImagePath();

			var info = new UI_ResultDropItem.DropItemInfo();
			info.texturePath = path;
			info.num = 1;
			info.type = UI_ResultDropItem.DropItemInfo.Type.Weapon;
			m_TimeAttackItemInfos.Add(info);
		}
	}
	void SumupItemTimeAttack() {
		IEnumerable<IGrouping<int, int>> gitems = this.m_Result.retRewards.timeAttackRewards.rewards.getItems.GroupBy(i => i);
		var countItem = gitems.Select(g => new { iId = g.Key, num = g.Count() });
		foreach (var kvp in countItem) {
			string path = ItemModel.GetImagePath(kvp.iId);

			var info = new UI_ResultDropItem.DropItemInfo();
			info.texturePath = path;
			info.num = kvp.num;
			info.type = UI_ResultDropItem.DropItemInfo.Type.Item;
			m_TimeAttackItemInfos.Add(info);
		}
	}

	/// <summary>
	/// 経験値演出開始
	/// </summary>
	void StartExpEffect(float start, float end)
	{
		float distance = end - start;
		float diff = m_Result.userStatus.after.exp - m_Result.userStatus.before.exp;
		float t = diff <= 0 ? 0 : (2.0f * distance) / diff;	// 2倍速
		
		// No tween is started; OnCompleteExpEffect is entered directly. Each call sets the bar for
		// at most one level step, and the rank-up popup callback calls back here for the next
		// step.
		OnCompleteExpEffect();
	}
	/// <summary>
	/// 経験値演出中
	/// </summary>
	void OnUpdateExpEffect(float val)
	{
		// Updates exp, remaining exp and bar for a given value, and the level label against the
		// shown level. It also turns labels to the "add" colour once a gain exists.
		this.m_NowExp = val;
		this.m_LabelExp.text = m_NowExp.ToString("#,0");
		this.m_LabelExpAt.text = (GetExpMax(m_NowLevel) - m_NowExp).ToString("#,0");
		this.m_SliderExp.value = GetExpSliderValue(m_NowLevel, m_NowExp);

		// Gain is measured from the result's before exp, not from the start of the current level
		// step.
		int addExp = (int)this.m_NowExp - m_Result.userStatus.before.exp;

		// 上がる値があれば表示
		if (addExp > 0)
		{
			this.m_LabelExpAdd.text = string.Format("(↑{0:#,0})", addExp);
			this.m_LabelExp.color = this.m_LabelExpAdd.color;
		}

		// 表示中のレベルと結果モデルの最終結果で表示を変更
		// 演出終了後に結果モデルの値に戻すため考慮が必要
		this.m_LabelLevel.text = m_NowLevel.ToString();
		int addLevel = m_NowLevel - m_Result.userStatus.before.level;
		if (addLevel > 0)
		{
			this.m_LabelLevelAdd.text = string.Format("(↑{0:#,0})", addLevel);
			this.m_LabelLevel.color = this.m_LabelLevelAdd.color;
		}
		
		// SE(2回おきに鳴らす)
		m_CountSE++;
		if (m_CountSE % 2 == 0)
		{
			Singleton<SoundManager>.I.Play(SoundManager.SE.count, false, 0f);
		}
	}
	/// <summary>
	/// 経験値演出終了
	/// </summary>
	void OnCompleteExpEffect()
	{
		// 最後にも一度鳴らしちゃう
		Singleton<SoundManager>.I.Play(SoundManager.SE.count, false, 0f);

		// While the shown level is below the after level, the bar is filled, the level raised by
		// one, and a rank-up popup opened. For example, going from level 10 to 12 opens two popups
		// before the else branch writes the final values.
		if (m_NowLevel < m_Result.userStatus.after.level)
		{
			
			// 次のレベルのスライダー演出に移る前にレベルアップ演出を表示する
			this.m_LabelLevel.text = m_NowLevel.ToString();
			this.m_LabelExp.text = GetExpMax(m_NowLevel).ToString("#,0");
			this.m_LabelExpAt.text = "0";
			this.m_SliderExp.value = 1.0f;
			m_NowLevel++; // プレイヤーLvのカウントアップ

			// ランクアップ演出
			GameObject obj;
			if (m_IsOutGame)
			{
				obj = Instantiate(Resources.Load("UI/Prefabs/UI_OutGameRankUp")) as GameObject;
			}
			else
			{
				obj = Instantiate(Resources.Load("UI/Prefabs/UI_RankUp")) as GameObject;
			}
			
			UI_RankUp rankup = obj.GetComponent<UI_RankUp>();
			rankup.transform.parent = this.transform;
			rankup.transform.localPosition = Vector3.zero;
			rankup.transform.localScale = Vector3.one;
			rankup.Open(string.Empty, m_Result.openBuildList, m_IsOutGame);

			// When the popup closes, the skip count is reset and the exp step restarts from the
			// current value with the next level's ceiling.
			rankup.m_OnComplete = () => {
				Destroy(rankup.gameObject);

				// スキップカウントリセット
				this.ResetSkip();

				// 経験値演出を続ける処理へ戻る
				this.StartExpEffect(this.m_NowExp, Mathf.Min(this.m_Result.userStatus.after.exp, this.GetExpMax(this.m_NowLevel)));
			};
		}
		else
		{
			// 結果モデルの最終値で合わせておく
			m_LabelLevel.text = m_Result.userStatus.after.level.ToString();
			m_LabelExp.text = m_Result.userStatus.after.exp.ToString("#,0");
			m_LabelExpAt.text = (GetExpMax(m_Result.userStatus.after.level) - m_Result.userStatus.after.exp).ToString("#,0");
			m_SliderExp.value = GetExpSliderValue(m_Result.userStatus.after.level, m_Result.userStatus.after.exp);

			// Stops any tween named "se" on this object, then moves from Exp to Love.
			iTween.StopByName(this.gameObject, "se");
			m_State++;
		}
	}
	/// <summary>
	/// プレイヤーレベル最大値取得
	/// </summary>
	/// <param name="level"></param>
	/// <returns></returns>
	int GetExpMax(int level)
	{
		// Takes the first expInfo for the level. If none exists, int.MaxValue is returned so the
		// bar reads near zero instead of full.
		IEnumerable<QuestCompleteModel.ExpInfo> info = m_Result.userStatus.expInfos.Where(i => (i.level == level));
		if (info.Count() <= 0)
			return int.MaxValue;
		return info.FirstOrDefault().expNext;
	}
	/// <summary>
	/// プレイヤーレベル最小値取得
	/// </summary>
	/// <param name="level"></param>
	/// <returns></returns>
	int GetExpMin(int level)
	{
		// The level's lower bound, or 0 when no info exists for it.
		IEnumerable<QuestCompleteModel.ExpInfo> info = m_Result.userStatus.expInfos.Where(i => (i.level == level));
		if (info.Count() <= 0)
			return 0;
		return info.FirstOrDefault().expPrev;
	}
	/// <summary>
	/// 経験値バー演出数値取得
	/// </summary>
	/// <returns></returns>
	float GetExpSliderValue(int level, float exp)
	{
		int max = GetExpMax(level);
		int min = GetExpMin(level);
		// Fraction of the level's range. For example, min 100, max 300 and exp 150 give 50 / 200 =
		// 0.25. The max − min subtraction is done in int before the float division.
		return (exp - min) / (max - min);
	}

	/// <summary>
	/// ボーナスポイント
	/// </summary>
	void StartBpEffect(float start, float end) {
		
		// The duration is 2 × segment / total gain, with a floor of 0.01 s. For example, a 100 to
		// 300 gain split at 200 gives two 1 s segments. The tween is named "star" so that Skip in
		// State.Star, which is the state during coop BP, targets it.
		float distance = end - start;
		float diff = m_Result.userStatus.after.bp - m_Result.userStatus.before.bp;
		float t = diff <= 0 ? 0 : (2.0f * distance) / diff;	// delay分早くしたい

		m_LabelTotalBp.text = 0.ToString("#,0");
		m_LabelNextClassBp.text = GetBpMax(m_NowBpLevel).ToString("#,0");
		
		System.Action<float> onUpdate = OnUpdateBpEffect;
		System.Action onComplete = OnCompleteBpEffect;
		iTween.ValueTo(this.gameObject, iTween.Hash(
									"name", "star",
									"from", start, "to", end,
									"time", Mathf.Max(t, 0.01f),
									"onupdate", onUpdate,
									"oncomplete", onComplete));
	}
	/// <summary>
	/// ボーナスポイント演出中
	/// </summary>
	void OnUpdateBpEffect(float val)
	{
		// Writes the running BP total and bar, and the class name for the class currently shown.
		m_NowBp = val;
		m_LabelTotalBp.text = m_NowBp.ToString("#,0");
		m_SliderTotalBp.value = GetBpSliderValue(m_NowBpLevel, m_NowBp);

		// The gained BP label appears only once the running value is above the before value.
		int addTotalBp = (int)m_NowBp - m_Result.userStatus.before.bp;

		if (addTotalBp > 0)
		{
			m_LabelBp.text = addTotalBp.ToString("#,0");
		}

		m_LabelBpClass.text = GetBpName(m_NowBpLevel);

		// SE
		m_CountSE++;
		if (m_CountSE % 2 == 0)
		{
			Singleton<SoundManager>.I.Play(SoundManager.SE.count, false, 0f);
		}
	}
	/// <summary>
	/// ボーナスポイント演出終了
	/// </summary>
	void OnCompleteBpEffect()
	{
		// 最後にも一度鳴らしちゃう
		Singleton<SoundManager>.I.Play(SoundManager.SE.count, false, 0f);

		// Each class crossed raises m_NowBpLevel and shows a class-up popup. Its close restarts
		// StartBpEffect from the current BP up to the new ceiling.
		if (m_NowBpLevel < m_Result.userStatus.after.bpLevel)
		{
			m_NowBpLevel++;

			// 階級昇進演出
			GameObject obj = Instantiate(Resources.Load("UI/Prefabs/UI_ClassUp")) as GameObject;
			UI_ClassUp classup = obj.GetComponent<UI_ClassUp>();
			classup.transform.parent = this.transform;
			classup.transform.localPosition = Vector3.zero;
			classup.transform.localScale = Vector3.one;
			classup.Open();

			classup.m_OnComplete = () => {
				Destroy(classup.gameObject);


				// BP演出を続ける処理へ戻る
				this.StartBpEffect(m_NowBp, Mathf.Min(m_Result.userStatus.after.bp, this.GetBpMax(m_NowBpLevel)));
			};
		}
		else
		{
			// The final pass writes the after total, bar, gain and class name, then advances from
			// Star to RankingPoint.
			m_LabelTotalBp.text = m_Result.userStatus.after.bp.ToString("#,0");
			m_SliderTotalBp.value = GetBpSliderValue(m_Result.userStatus.after.bpLevel, m_Result.userStatus.after.bp);

			m_LabelBp.text = (m_Result.userStatus.after.bp - m_Result.userStatus.before.bp).ToString("#,0");
			m_LabelBpClass.text = GetBpName(m_Result.userStatus.after.bpLevel);

			
			iTween.StopByName(this.gameObject, "se");

			m_State++;
		}
	}
	/// <summary>
	/// プレイヤー階級最大値取得
	/// </summary>
	/// <param name="bpLevel"></param>
	/// <returns></returns>
	int GetBpMax(int bpLevel)
	{
		// First matching BP info's upper bound, or int.MaxValue when the class is not listed.
		IEnumerable<QuestCompleteModel.BpInfo> info = m_Result.userStatus.bpInfos.Where(i => (i.bpLevel == bpLevel));
		if (info.Count() <= 0)
			return int.MaxValue;
		return info.FirstOrDefault().bpNext;
	}
	/// <summary>
	/// プレイヤー階級最小値取得
	/// </summary>
	/// <param name="bpLevel"></param>
	/// <returns></returns>
	int GetBpMin(int bpLevel)
	{
		IEnumerable<QuestCompleteModel.BpInfo> info = m_Result.userStatus.bpInfos.Where(i => (i.bpLevel == bpLevel));
		if (info.Count() <= 0)
			return 0;
		return info.FirstOrDefault().bpPrev;
	}
	// プレイヤー階級名取得
	string GetBpName(int bpLevel)
	{
		// Returns an empty name for a class with no info.
		var infos = m_Result.userStatus.bpInfos.Where(i => i.bpLevel == bpLevel);
		if (infos.Any() == false) {
			return string.Empty;
		}
		return infos.FirstOrDefault().bpName;
	}
	/// <summary>
	/// 階級経験値バー演出数値取得
	/// </summary>
	/// <returns></returns>
	float GetBpSliderValue(int bpLeve, float bp)
	{
		int max = GetBpMax(bpLeve);
		int min = GetBpMin(bpLeve);
		// Same fraction as GetExpSliderValue, using the BP class ranges.
		return (bp - min) / (max - min);
	}

	/// <summary>
	/// 星演出開始
	/// </summary>
	void StartStarEffect()
	{
		StartCoroutine(StartStarEffectImpl());
	}
	IEnumerator StartStarEffectImpl()
	{
		// Counts stars still animating. Each StarEffect call raises it, and the star's final spin
		// completion lowers it.
		int count = 0;
		System.Action<int> StarEffect = (starIndex) => {
			count++;
			// About 1/15 s per star. Each new star is delayed by starTime × count at the moment it
			// is scheduled, so the first, second and third new stars start about 1/15, 2/15 and
			// 3/15 s later.
			float starTime = 0.06666667f;

			// 演出終了時に表示スプライトへ切り替え
			System.Action CompleteStarSlideIn = () => {
				this.m_SpriteStarsShines[starIndex].gameObject.SetActive(true);

				count--;
			};

			// Runs after the delay. The star appears at scale 10 and shrinks to 1, flies in from
			// world x = 0, y = 0 and spins from 720° to 0°. Its shine sprite is switched on when
			// the spin ends.
			System.Action a = () => {
				this.m_SpriteStars[starIndex].gameObject.SetActive(true);
				this.m_SpriteStars[starIndex].transform.localScale = Vector3.one * 10f;

				iTween.ScaleTo(this.m_SpriteStars[starIndex].gameObject, iTween.Hash("scale", Vector3.one, "time", starTime, "islocal", true, "easetype", iTween.EaseType.linear));
				Vector3 fromPosition = this.m_SpriteStars[starIndex].gameObject.transform.position;// 比較対象のモノのポジション
				fromPosition.x = 0;// x座標を画面中央に移動
				fromPosition.y = 0;// y座標を画面中央に移動
				iTween.MoveFrom(this.m_SpriteStars[starIndex].gameObject, iTween.Hash("position", fromPosition, "time", starTime, "islocal", false, "easetype", iTween.EaseType.linear));//移動

				// 回転値をQuaternionに変換して設定する
				iTween.ValueTo(this.m_SpriteStars[starIndex].gameObject, iTween.Hash("from", 720f, "to", 0f, "time", starTime, "islocal", true, "easetype", iTween.EaseType.linear, "onupdate", (System.Action<float>)((r) => {
					this.m_SpriteStars[starIndex].gameObject.transform.rotation = Quaternion.Euler(0f, 0f, r);
				}), "oncomplete", CompleteStarSlideIn));
				
				Singleton<SoundManager>.I.Play(SoundManager.SE.result_star, false, 0f);
			};
			
			// Named "star" on this object so Skip in State.Star completes the pending delays
			// together.
			iTween.ValueTo(this.gameObject, iTween.Hash(
									"name", "star",
									"from", 0, "to", 1,
									"time", starTime, "delay", starTime * count,
									"onupdate", string.Empty,
									"oncomplete",a ));
		};

		// A star animates only when its clear id is 0 or more in this result and the sub-mission
		// was not already cleared.
		if (m_Result.retRewards.subMissionRewards.clearIds.idx1.id >= 0 && !Singleton<GlobalDataManager>.I.m_CurrentQuest.SubMissions[0].IsCleared) {
			StarEffect(0);
		}
		if (m_Result.retRewards.subMissionRewards.clearIds.idx2.id >= 0 && !Singleton<GlobalDataManager>.I.m_CurrentQuest.SubMissions[1].IsCleared) {
			StarEffect(1);
		}
		if (m_Result.retRewards.subMissionRewards.clearIds.idx3.id >= 0 && !Singleton<GlobalDataManager>.I.m_CurrentQuest.SubMissions[2].IsCleared) {
			StarEffect(2);
		}

		while (count > 0)
		{
			yield return new WaitForEndOfFrame();
		}

		// すべてのミッションをコンプリート
		bool beforeAllCleared = Singleton<GlobalDataManager>.I.m_CurrentQuest.SubMissions[0].IsCleared 
			&& Singleton<GlobalDataManager>.I.m_CurrentQuest.SubMissions[1].IsCleared 
			&& Singleton<GlobalDataManager>.I.m_CurrentQuest.SubMissions[2].IsCleared;
		// The completion effect plays only when all three are cleared now but were not all cleared
		// before. It runs on each star in turn, 1/30 s apart.
		bool afterAllCleared = m_Result.retRewards.subMissionRewards.clearIds.idx1.id >= 0 && m_Result.retRewards.subMissionRewards.clearIds.idx2.id >= 0 && m_Result.retRewards.subMissionRewards.clearIds.idx3.id >= 0;

		if (!beforeAllCleared && afterAllCleared == true) {
			float delay = 0.1f / 3;
			for (int starIndex = 0; starIndex < 3; starIndex++) {
				Transform starTrans = this.m_SpriteStars[starIndex].transform;
				var ef = Singleton<EffectManager>.I.Create(287, starTrans);
				if (ef != null) {
					ef.Parent = starTrans;
					ef.LocalPosition = Vector3.zero;
					ef.LocalScale = Vector3.one;
				}
				Singleton<SoundManager>.I.Play(SoundManager.SE.count, false, 0f);
				yield return new WaitForSeconds(delay);
			}
			// Both branches advance from Star to RankingPoint, but only after the stars have
			// finished.
			m_State++;
		}
		else {
			m_State++;
		}
	}


	/// <summary>
	/// 親密度演出開始
	/// </summary>
	void StartLoveEffect()
	{
		StartCoroutine(StartLoveEffectImpl());
	}

	IEnumerator StartLoveEffectImpl()
	{
		// 0.1秒間隔でスライドイン

		int count = 0;
		// Each slot slides in from 860 units right, 0.1 s after the previous one, over 0.25 s. Its
		// completion restores the exact layout position and lowers count.
		System.Action<int> MoveInEvent = (itemIndex) => {
			count++;
			
			float moveInTime = 0.1f;
			float changeTime = 0.25f;
			
			UI_ResultLoveListItem listItem = m_ResultLoveListItems[itemIndex];
			listItem.gameObject.SetActive(true);

			Vector3 fromPosition = listItem.transform.localPosition + Vector3.right * 860;// 端っこ
			Vector3 endPosition = listItem.transform.localPosition;							// 本来の位置を保存しておく
			System.Action complete = () => {
				count--;
				listItem.transform.localPosition = endPosition;									// 移動後にもともとの位置に戻しておく
			};
			
			System.Action start = () => {
				Singleton<SoundManager>.I.Play(SoundManager.SE.result_slide_card, false, 0f);
				return;
			};

			iTween.MoveFrom(listItem.gameObject, iTween.Hash("name", "loveslidein", "position", fromPosition, "time", changeTime, "delay", moveInTime * itemIndex, "islocal", true, "easetype", iTween.EaseType.easeInSine, "onstart", start, "oncomplete", complete));
		};

		// At most four slots slide in, the first min(userCards, 4) list items in index order.
		int maxCount = Mathf.Min(m_Result.userCards.Count, 4);
		for (int index = 0; index < maxCount; index++)
		{
			MoveInEvent(index);
		}

		SkipAuto();

		while (count > 0)
		{
			yield return new WaitForEndOfFrame();
		}

		// なか良し度を集計して表示する
		{
			// 演出中のカードのカウンタ
			int contactCounter = 0;
			
			// 親密度が上がったカードのメッセージ内容
			string msg = string.Empty;

			// Only slots holding a card take part. Each slot's Open callback lowers
			// contactCounter, and the loop below waits for all of them.
			foreach (var li in m_ResultLoveListItems) {
				if (li.IsSetCard() == false) {
					continue;
				}
				contactCounter ++;

				// A card is named in the message only when its love level rose and ended at 5 or
				// higher.
				if (li.m_UserCard.after.loveLevel > li.m_UserCard.before.loveLevel) { // 親密度が上がったとき
					// MESSAGE用に加工してる
					if (li.m_UserCard.after.loveLevel >= 5) {
						msg += string.Format (Singleton<MessageManager>.I.GetMessage(Text.RESULT_FRIENDLY_NAME),li.m_Card.name);
					}
				}

				li.Open(() => {
					contactCounter--;
				});
			}

			SkipAuto();

			// 全部が指定時間だけ表示されるまで待つ
			while (contactCounter > 0)
			{
				yield return new WaitForEndOfFrame();
			}
			
			// When any card was named, a jingle plays and a dialog follows. It suggests the town,
			// or uses the tutorial text when the town is not yet enabled. The sequence waits for
			// it to be closed.
			if (!string.IsNullOrEmpty(msg)) { // 親密度が上がったカードがあるなら

				Singleton<SoundManager>.I.Play(SoundManager.JINGLE.Levelup_love, false);
				// なか良し度が上がったカードがあるので街へ誘導するメッセージ
				msg += Singleton<MessageManager>.I.GetMessage(Text.RESULT_MORE_FRIENDLY);
				if(Singleton<GlobalDataManager>.I.m_Tutorial.IsEnableTown()){
					msg += Singleton<MessageManager>.I.GetMessage(Text.RESULT_SUGGEST_TOWN);
				}else{
					msg += Singleton<MessageManager>.I.GetMessage(Text.RESULT_SUGGEST_TOWN_INTUTORIAL);
				}
				bool returnClicked = false;
				Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, msg, (ret) => {
					returnClicked = true;
				}, false);

				while (returnClicked == false){
					yield return new WaitForEndOfFrame();
				}
			}
			
			// Moves from Love to Gold once every slot has finished and any dialog is closed.
			m_State++;
		}
	}
	/// <summary>
	/// ドロップアイテム入手オーナメントダイアログ
	/// </summary>
	IEnumerator ShowDropOrnamentDialog()
	{
		// Returns at once when there are no ornaments. Otherwise the town master is loaded first,
		// because each building id is looked up there for its name and level-1 model.
		List<int> getOrnaments = this.m_Result.retRewards.drops.getOrnaments;
		if (getOrnaments == null || getOrnaments.Count == 0)
		{
			yield break;
		}

		yield return StartCoroutine(TownManager.LoadTownMasterImpl(this));

		List<UI_ResultOpenBuildingListItem.OpenBuildingInfo> messageInfos = new List<UI_ResultOpenBuildingListItem.OpenBuildingInfo>();
		foreach (int buildingId in getOrnaments)
		{
			BuildingModel.Param buildingMaster = Singleton<GlobalDataManager>.I.townMaster.cityBuildingMasterArr.Find(o => o.bId == buildingId);
			BuildingModel.BuildingInfo buildingInfo = buildingMaster.cityBuildlingLevelMasterArr.Find(o => o.bLevel == 1);

			UI_ResultOpenBuildingListItem.OpenBuildingInfo minfo = new UI_ResultOpenBuildingListItem.OpenBuildingInfo();
			minfo.message = string.Format(Singleton<MessageManager>.I.GetMessage(Text.TOWN_NEW_KEEP_ORNAMENT), buildingMaster.name);
			minfo.modelId = buildingInfo.modelId;
			messageInfos.Add(minfo);
		}

		bool bClosed = false;
		GameObject dialogObj = Instantiate(Resources.Load("UI/Prefabs/UI_ResultOpenBuildingDialog")) as GameObject;
		UI_ResultOpenBuildingDialog dialog = dialogObj.GetComponent<UI_ResultOpenBuildingDialog>();
		dialog.transform.parent = this.transform;
		dialog.transform.localPosition = Vector3.zero;
		dialog.transform.localScale = Vector3.one;
		dialog.Open(messageInfos, () => { bClosed = true; });

		// The dialog and all its children are moved to the SystemGUI layer before waiting for its
		// close callback.
		Util.SetLayerInChildren(dialogObj.transform, "SystemGUI");

		while (bClosed == false)
		{
			yield return new WaitForEndOfFrame();
		}

		Destroy(dialogObj);
	}
	/// <summary>
	/// タイムアタック報酬入手オーナメントダイアログ
	/// </summary>
	IEnumerator ShowTimeAttackOrnamentDialog()
	{
		// Same flow as ShowDropOrnamentDialog, reading ornaments from the time-attack rewards
		// instead of the drops.
		List<int> getOrnaments = this.m_Result.retRewards.timeAttackRewards.rewards.getOrnaments;
		if (getOrnaments == null || getOrnaments.Count == 0)
		{
			yield break;
		}

		yield return StartCoroutine(TownManager.LoadTownMasterImpl(this));

		List<UI_ResultOpenBuildingListItem.OpenBuildingInfo> messageInfos = new List<UI_ResultOpenBuildingListItem.OpenBuildingInfo>();
		foreach (int buildingId in getOrnaments)
		{
			BuildingModel.Param buildingMaster = Singleton<GlobalDataManager>.I.townMaster.cityBuildingMasterArr.Find(o => o.bId == buildingId);
			BuildingModel.BuildingInfo buildingInfo = buildingMaster.cityBuildlingLevelMasterArr.Find(o => o.bLevel == 1);

			UI_ResultOpenBuildingListItem.OpenBuildingInfo minfo = new UI_ResultOpenBuildingListItem.OpenBuildingInfo();
			minfo.message = string.Format(Singleton<MessageManager>.I.GetMessage(Text.TOWN_NEW_KEEP_ORNAMENT), buildingMaster.name);
			minfo.modelId = buildingInfo.modelId;
			messageInfos.Add(minfo);
		}

		bool bClosed = false;
		GameObject dialogObj = Instantiate(Resources.Load("UI/Prefabs/UI_ResultOpenBuildingDialog")) as GameObject;
		UI_ResultOpenBuildingDialog dialog = dialogObj.GetComponent<UI_ResultOpenBuildingDialog>();
		dialog.transform.parent = this.transform;
		dialog.transform.localPosition = Vector3.zero;
		dialog.transform.localScale = Vector3.one;
		dialog.Open(messageInfos, () => { bClosed = true; });

		Util.SetLayerInChildren(dialogObj.transform, "SystemGUI");

		while (bClosed == false)
		{
			yield return new WaitForEndOfFrame();
		}

		Destroy(dialogObj);
	}

	/// <summary>
	/// お助け
	/// </summary>
	public void HelperFollowProc(System.Action onComplete)
	{
		// helperIdx is the helper's position in the quest's npc list, or 0 when there is no
		// helper. isHelper is therefore true for no helper or an npc helper, and only a helper
		// outside that list can be offered a follow.
		int helperIdx = (Singleton<GlobalDataManager>.I.m_HelperInfo != null) ? Singleton<GlobalDataManager>.I.m_CurrentQuest.npc.IndexOf(Singleton<GlobalDataManager>.I.m_HelperInfo) : 0;
		bool isHelper = (helperIdx >= 0);
		int followNum = Singleton<GlobalDataManager>.I.m_Player.status.maxFollow;
		int followerNum = m_Result.followNum;

		// フレンドの場合のみフォロー申請(スカウトしているユーザーとの重複回避)
		if (Singleton<GlobalDataManager>.I.m_HelperInfo != null
			&& Singleton<GlobalDataManager>.I.m_HelperInfo.following == false
			&& Singleton<GlobalDataManager>.I.m_HelperInfo.dummyUserFlag == false
			&& (Singleton<GlobalDataManager>.I.m_HelperInfo.adventureFlag || Singleton<GlobalDataManager>.I.m_HelperInfo.guildMemberFlag)
			&& isHelper == false && IsCoopResult() == false && followerNum < followNum)
		{
			// お助けを申請しますか？
			string message = string.Format(Singleton<MessageManager>.I.GetMessage(Text.RESULT_CONFIRM_FOLLOW), Singleton<GlobalDataManager>.I.m_HelperInfo.userInfo.GetMaskedName());
			// Every path through the yes/no answer, the request result and the report dialog ends
			// in exactly one onComplete call.
			Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, message, (sel) => {
				if (sel == Dialog.Result.Yes)
				{
					RequestFriendFollow((success) => {
						if (success)
						{
							string message_ = string.Format(Singleton<MessageManager>.I.GetMessage(Text.RESULT_REPORT_FOLLOW), Singleton<GlobalDataManager>.I.m_HelperInfo.userInfo.GetMaskedName());
							Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, message_, (s) => {
								onComplete();
							}, false);
						}
						else
						{
							onComplete();
						}
					});
				}
				else
				{
					onComplete();
				}
			}, false);
		}
		else
		{
			onComplete();
		}
	}

	/// <summary>
	/// 報酬一覧処理
	/// </summary>
	void AllRewardProc(System.Action onComplete)
	{
		// The reward dialog is lowered by 125 units for solo results or 150 for coop. Its first
		// callback hides the logos and slides the player and won windows 860 units left;
		// onComplete is passed through.
		if (IsCoopResult() == false)
		{
			this.m_ResultRewardDialog.transform.localPosition += Vector3.down * 125f;
		}
		else
		{
			this.m_ResultRewardDialog.transform.localPosition += Vector3.down * 150f;
		}
		m_ResultRewardDialog.Open(m_Result.retRewards, () => {
			// UI退避
			m_PlaceLogoBoost1.gameObject.SetActive(false);
			m_PlaceLogoBoost2.gameObject.SetActive(false);
			float moveTime = 0.25f;
			iTween.MoveTo(this.m_WindowPlayer.gameObject, iTween.Hash("position", this.m_WindowPlayer.transform.localPosition + Vector3.left * 860f, "time", moveTime, "islocal", true));
			iTween.MoveTo(this.m_WindowWon.gameObject, iTween.Hash("position", this.m_WindowWon.transform.localPosition+ Vector3.left * 860f, "time", moveTime, "islocal", true));
		}, onComplete);
	}
	
	/// <summary>
	/// フォロー申請
	/// </summary>
	/// <param name="onComplete"></param>
	void RequestFriendFollow(System.Action<bool> onComplete)
	{
		// FrontalCollider stays on for the request and is cleared on each ending path. A retry
		// leaves it on across the repeated request.
		Singleton<UIManager>.I.CommonUI.FrontalCollider = true;

		FriendFollowSendParam param = new FriendFollowSendParam();
		if (Singleton<GlobalDataManager>.I.m_HelperInfo != null)
		{
			param.friendUserId = Singleton<GlobalDataManager>.I.m_HelperInfo.userInfo.id;
		}
		
		Singleton<NetworkManager>.I.Request<FriendFollowSendParam, FriendFollowModel>(FriendFollowModel.URL, param, (ret) => {

			// 応答エラー
			App.Network.Error err = ret.Error;
			// Follow or follower limit errors show the error and report false. Success reports
			// true. Any other error offers a retry, and refusing it changes to the Fatal out-game
			// scene.
			if (err == App.Network.Error.ERR_FRIEND_FOLLOW_MAX ||
			    err == App.Network.Error.ERR_FRIEND_FOLLOWER_MAX) {
				Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, ret.Error,
					(sel) => {
						Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
						onComplete(false);
					});
			} else if (err == App.Network.Error.ERR_SUCCESS) {
				// 成功
				Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
				onComplete(true);
			} else {
				Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error,
					(sel) => {
						if (sel == Dialog.Result.Yes) {
							// もっかいやる
							RequestFriendFollow(onComplete);
						} else {
							// NG
							Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
							SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
						}
					});
			}
		});
	}

	void Skip()
	{
		Debug.Log("Skip:" + m_State);
		// Skips the current stage by asking iTween to stop and complete the tweens named for that
		// state, so their oncomplete handlers still advance m_State.
		switch (m_State)
		{
			// The ranking popup has no named tween here, so skipping in this state does nothing.
			case State.RankingPoint:
				break;
			case State.Exp:
				iTween.StopAndCompleteByName(this.gameObject, "exp");
				break;
			case State.Gold:
				iTween.StopAndCompleteByName(this.m_PlaceGold.gameObject, "gold_slidein");
				iTween.StopAndCompleteByName(this.gameObject, "gold");
				break;
			case State.Soul:
				iTween.StopAndCompleteByName(this.m_PlaceSoul.gameObject, "soul_slidein");
				iTween.StopAndCompleteByName(this.gameObject, "soul");
				break;
			case State.Drop:
				iTween.StopAndCompleteByName(this.gameObject, "drop");
				break;
			case State.Star:
				iTween.StopAndCompleteByName(this.gameObject, "star");
				break;
			case State.Love:
				// Every love slot's slide-in is completed and the slot is told to skip its own
				// display.
				foreach (UI_ResultLoveListItem item in this.m_ResultLoveListItems)
				{
					iTween.StopAndCompleteByName(item.gameObject, "loveslidein");
					item.Skip();
				}
				break;

			case State.TimeAttack_RestTime:
				iTween.StopAndCompleteByName(this.m_PlaceTimeAttackTime.gameObject, "TimeAttack_Time_slidein");
				iTween.StopAndCompleteByName(this.gameObject, "TimeAttack_Time");
				break;
			case State.TimeAttack_Grade:
				iTween.StopAndCompleteByName(this.m_PlaceTimeAttackGrade.gameObject, "TimeAttack_Grade_slidein");
				iTween.StopAndCompleteByName(this.m_PlaceTimeAttackGrade.gameObject, "TimeAttack_Grade");
				break;
			case State.TimeAttack_Gold:
				iTween.StopAndCompleteByName(this.m_PlaceTimeAttackGold.gameObject, "time_attack_gold_slidein");
				iTween.StopAndCompleteByName(this.gameObject, "time_attack_gold");
				break;
			case State.TimeAttack_Soul:
				iTween.StopAndCompleteByName(this.m_PlaceTimeAttackSoul.gameObject, "time_attack_soul_slidein");
				iTween.StopAndCompleteByName(this.gameObject, "time_attack_soul");
				break;
			case State.TimeAttack_Reward:
				iTween.StopAndCompleteByName(this.gameObject, "TimeAttack_Reward");
				break;
		}
	}
	void SkipAuto()
	{
		// IsSkipAll returns true, so each SkipAuto call in OpenImp runs Skip at once.
		if (IsSkipAll())
		{
			Skip();
		}
	}

	void ResetSkip()
	{
		// Clears the count of background taps.
		m_SkipCount = 0;
	}

	bool IsSkipAll()
	{
		return true;
	}

	/// <summary>
	/// ボタン押下時のイベント
	/// </summary>
	/// <param name="buttonObj"></param>
	void OnButton(GameObject buttonObj)
	{
		// Buttons report their GameObject, and the action is chosen by its name.
		OnButton_Name(buttonObj.name);
	}
	public void OnButton_Name(string button_name) {
		switch (button_name)
		{
			// A background tap counts the tap and skips the current stage.
			case "Button (BG)":
				++m_SkipCount;
				Skip();
				break;
			case "Button Chara Next":
				// Advances the state by one; this is what releases the TimeAttack_OK wait when the
				// time-attack button is pressed.
				m_State++;
				break;
			case "Button Time Attack Next":
				m_State++;
				break;
			case "Button Player Next":
			default:
				// The continue button is disabled first so repeated presses cannot start the close
				// chain twice. Unknown names also fall through to this path.
				m_ButtonPlayerNext.isEnabled = m_ButtonPlayerNext.collider.enabled = false;
				iTween.ScaleTo(
					m_ButtonPlayerNextObject,
					iTween.Hash(
						"scale", Vector3.zero,
						"time", 0.25f, "islocal", true, "easetype", iTween.EaseType.easeInSine));
				
				// The close chain runs in order: optional follow prompt, then the reward list,
				// then Close.
				HelperFollowProc(() => {
					AllRewardProc(() => {
						Close();
					});
				});
				break;
		}
	}

	bool IsTimeAttack()
	{
		// False whenever InGameManager is not valid, for example outside a battle scene.
		bool isTimeAttack = (Singleton<InGameManager>.IsValid() && Singleton<InGameManager>.I.IsTimeAttack);
		return isTimeAttack;
	}

	bool IsCoopResult()
	{
		// Only coop games that are not Single2p count as coop results; that decides the BP display
		// and the coop layout.
		if (Singleton<CoopManager>.I.IsCoop)
		{
			// シングル2Pは協力プレイのリザルトにしない
			if (CoopManager.GameType.Single2p == Singleton<CoopManager>.I.gameType)
			{
				return false;
			}

			return true;
		}
		return false;
	}
}
