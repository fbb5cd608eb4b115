/*
 * Drives the guild tutorial's pointing fingers and talk windows, the per-area chapter title fade,
 * and the event select panel's slide animations. OccurChapterTitle checks HaveToOccurChapterTitle
 * and hides the menus with PrepareChapterTitle. It then runs ChapterTitleCoroutine, which loads
 * the area's title texture, fades the title in, holds it, fades the title and then the background
 * out, records the title as seen, unloads the texture and restores the menus with
 * PickupChapterTitle before calling onComplete. GetTitleName and GetChapterTitlePath both derive
 * from the current area id and return empty below area 2, so the seen-state key and the texture
 * path stay paired. EventSelectInfo holds inspector-set layout and tween values, and its
 * animations are ended by a chosen list item's tween completion.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public partial class UI_Area : UIController
{
	/// <summary>
	/// 友達引っぱりチュートリアルの指表示.
	/// </summary>
	private void GuildTutorialFriendFinger()
	{
		// Runs only while the guild tutorial has ended but the guild quest tutorial has not.
		if (!Singleton<GlobalDataManager>.I.m_Tutorial.IsGuildQuestEnd())
		{
			if (Singleton<GlobalDataManager>.I.m_Tutorial.IsGuildEnd())
			{
				// Keeps only the quests whose location id matches the current location.
				var quests = m_LocationInfo.m_Quests
					.Where(q => q.locationId == Singleton<GlobalDataManager>.I.m_CurrentLocation.locationId)
					 ;
				// Only the first matching quest is compared with the tutorial quest id, so this
				// expects at least one quest at the current location.
				var listQuests = quests.ToList();

				/// ここまでに外部区間を通過、、
				///  * クエスト選択（裏側で勧誘が発生（クエストは1つ固定））
				///  * 勧誘完了して戻ってくる
				if (Singleton<GlobalDataManager>.I.m_Tutorial.GUILD_TUTO_QUEST_ID == listQuests[0].questId)
				{
					// 既存の指消し.
					if (m_FingerObjFriend != null)
					{
						// Removes a finger left by an earlier call, and resets the field so the
						// null check stays meaningful next time.
						Destroy(m_FingerObjFriend);
						m_FingerObjFriend = null;
					}
					// エフィナの後に指を出す
					if (0 < m_FriendInfo.m_FriendListItems.Count)
					{
						// The counter limits this loop to the first friend item. i is 0 on the
						// first pass, so that item gets a finger, and the loop breaks on the
						// second item.
						int i = 0;
						foreach (var col in m_FriendInfo.m_FriendListItems)
						{
							if (0 == i++)
							{
								CreateFinger(col.gameObject);
								// Disabling ButtonRoot keeps the first item from being pressed
								// while the tutorial points at it.
								col.ButtonRoot.enabled = false;
							}
							else
							{
								break;
							}
						}

						// 会話開始、、
						var simpleTalk = CreateSimpleTalk(Singleton<UIManager>.I.SystemGUIParent);
						// Builds a one-page talk. The window's default y position is mirrored by
						// negating it, the body is the TUTO_TALK_GUILD7 message, and the speaker
						// is set by character id.
						var openInfo = new UI_SimpleTalk.OpenInfo();
						var pageInfo = new UI_SimpleTalk.PageInfo();
						pageInfo.m_WindowPos.y *= -1.0f;
						pageInfo.m_Body = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.TUTO_TALK_GUILD7);
						pageInfo.SetCharacter(10500150);
						openInfo.m_PageInfos.Add(pageInfo);
						// Runs when the first talk is dismissed. It removes that talk and the
						// menu's finger, points at the second friend item and opens a second talk.
						simpleTalk.Open(openInfo, () =>
						{
							DestroySimpleTalk();
							Singleton<OutGameManager>.I.Menu.UIFingerDestroyFinger();
							// エフィナを選択、、
							i = 0;
							foreach (var col in m_FriendInfo.m_FriendListItems)
							{
								if (1 == i++)
								{
									CreateFinger(col.gameObject);
								}
								else
								{
									continue;
								}
							}
							// エフィナ会話.
							simpleTalk = CreateSimpleTalk(Singleton<UIManager>.I.SystemGUIParent);
							openInfo = new UI_SimpleTalk.OpenInfo();
							pageInfo = new UI_SimpleTalk.PageInfo();
							pageInfo.m_WindowPos.y *= -1.0f;
							pageInfo.m_Body = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.TUTO_TALK_GUILD8);
							pageInfo.SetCharacter(10500150);
							openInfo.m_PageInfos.Add(pageInfo);
							simpleTalk.Open(openInfo, () =>
							{
								DestroySimpleTalk();
							});
						});
					}
				}
			}
		}
	}

	/// <summary>
	/// フレンドパーティに勧誘チュートリアル準備の指表示.
	/// </summary>
	private void GuildTutorialDeckFinger()
	{
		// Same gating as GuildTutorialFriendFinger: the guild tutorial has ended, the guild quest
		// tutorial has not, and the first quest at the current location is the tutorial quest.
		if (!Singleton<GlobalDataManager>.I.m_Tutorial.IsGuildQuestEnd())
		{
			if (Singleton<GlobalDataManager>.I.m_Tutorial.IsGuildEnd())
			{
				var quests = m_LocationInfo.m_Quests
					.Where(q => q.locationId == Singleton<GlobalDataManager>.I.m_CurrentLocation.locationId)
					 ;
				var listQuests = quests.ToList();

				/// ここまでに外部区間を通過、、
				///  * クエスト選択（裏側で勧誘が発生（クエストは1つ固定））
				///  * 勧誘完了して戻ってくる
				if (Singleton<GlobalDataManager>.I.m_Tutorial.GUILD_TUTO_QUEST_ID == listQuests[0].questId)
				{
					// 既存の指消し.
					if (m_FingerObjDeck != null)
					{
						// Destroys the previous deck finger before storing the new one, so
						// repeated calls leave one finger on the OK button.
						Destroy(m_FingerObjDeck);
						m_FingerObjDeck = null;
					}

					m_FingerObjDeck = CreateFinger(m_DeckInfo.m_ButtonOK.gameObject);
				}
			}
		}
	}

	#region chapter title

	/// <summary>
	/// クエスト選択直後（サブ画面遷移時）に呼ぶ.
	/// </summary>
	private void PrepareChapterTitle()
	{
		// Hides both menus and the event icon while the title root is shown. PickupChapterTitle
		// reverses each step, so the two must stay paired.
		Singleton<OutGameManager>.I.Menu.CloseTopMenu();
		Singleton<OutGameManager>.I.Menu.CloseBottomMenu();
		if (m_ChapterTitleInfo.m_EventIcon != null)
		{
			m_ChapterTitleInfo.m_EventIcon.gameObject.SetActive(false);
		}
		m_ChapterTitleInfo.m_ChapterTitle.gameObject.SetActive(true);
	}

	/// <summary>
	/// クエスト選択後（見出し表示終了時）
	/// </summary>
	private void PickupChapterTitle()
	{
		Singleton<OutGameManager>.I.Menu.OpenTopMenu();
		Singleton<OutGameManager>.I.Menu.OpenBottomMenu();
		if (m_ChapterTitleInfo.m_EventIcon != null)
		{
			m_ChapterTitleInfo.m_EventIcon.gameObject.SetActive(true);
		}
		m_ChapterTitleInfo.m_ChapterTitle.gameObject.SetActive(false);
	}

	/// <summary>
	/// チャプター見出し.
	/// </summary>
	private void OccurChapterTitle(Action onComplete = null)
	{
		// When no title is due, onComplete still runs at once, so callers can chain on it either
		// way.
		if (!HaveToOccurChapterTitle())
		{
			Debug.LogWarning("chaptertitle: no perfomance.");
			if ( onComplete != null) onComplete();
			return;
		}

		// The menus are hidden before the coroutine starts, so they stay hidden during the texture
		// load.
		PrepareChapterTitle();
		StartCoroutine(ChapterTitleCoroutine(onComplete));
	}

	/// <summary>
	/// チャプター見出し演出.
	/// </summary>
	private IEnumerator ChapterTitleCoroutine(Action onComplete = null)
	{
		var pathTitle			= GetChapterTitlePath();
		// Each early exit calls PickupChapterTitle and then onComplete, so the menus return and
		// the caller is not left waiting.
		if (string.IsNullOrEmpty(pathTitle))
		{
			PickupChapterTitle();
			Debug.LogWarning("chaptertitle: no path");
			if (onComplete != null) onComplete();
			yield break;
		}

		// Only the background shows while the texture loads.
		m_ChapterTitleInfo.m_TexTitle.gameObject.SetActive(false);
		m_ChapterTitleInfo.m_SpriteBG.gameObject.SetActive(true);

		// Waits for the async load with this UI as owner. The synchronous Load then fetches the
		// asset, and Unload with the same owner releases it.
		yield return StartCoroutine(Singleton<ResourceManager>.I.LoadAsync(pathTitle, this));

		var textureTitle		= Singleton<ResourceManager>.I.Load(pathTitle) as Texture2D;
		if (textureTitle == null)
		{
			// Releases the load even when no texture came back, before restoring the menus.
			Singleton<ResourceManager>.I.Unload(pathTitle, this);
			PickupChapterTitle();
			Debug.LogWarning("chaptertitle: no texture");
			if (onComplete != null) onComplete();
			yield break;
		}

		m_ChapterTitleInfo.m_TexTitle.gameObject.SetActive(true);
		m_ChapterTitleInfo.m_TexTitle.mainTexture = textureTitle;
		// MakePixelPerfect sizes the widget to the texture's pixels, and alpha starts at 0 so the
		// fade-in begins invisible.
		m_ChapterTitleInfo.m_TexTitle.MakePixelPerfect();
		m_ChapterTitleInfo.m_TexTitle.alpha = 0.0f;
		// Both flags are set only by the tween completion callbacks and polled by the wait loops
		// below. Each flips by comparing the final alpha against 1.
		var bVisibleTitle = false;
		var bVisibleBG = true;

		Action<float> onUpdateTitleAlpha = (val) => {
			m_ChapterTitleInfo.m_TexTitle.alpha = val;
		};
		Action onCompleteTitleAlpha = () => {
			Debug.LogWarning("oncomplete title alpha");
			// After the fade-in, alpha ends at 1 and the flag turns true; after the fade-out it
			// ends at 0 and turns false.
			bVisibleTitle = (m_ChapterTitleInfo.m_TexTitle.alpha < 1.0f) ? false : true;
		};
		Action<float> onUpdateBGAlpha = (val) => {
			m_ChapterTitleInfo.m_SpriteBG.alpha = val;
		};
		Action onCompleteBGAlpha = () => {
			Debug.LogWarning("oncomplete BG alpha");
			bVisibleBG = (m_ChapterTitleInfo.m_SpriteBG.alpha < 1.0f) ? false : true;
		};
		// Fades the title alpha from 0 to 1 over m_EaseTimeTitleIn. The loop below then waits
		// frame by frame until completion sets bVisibleTitle.
		iTween.ValueTo(m_ChapterTitleInfo.m_ChapterTitle.gameObject, iTween.Hash(
			"from", 0,
			"to", 1,
			"time", m_ChapterTitleInfo.m_EaseTimeTitleIn,
			"easeType", m_ChapterTitleInfo.m_EaseTypeTitleIn,
			"oncomplete", onCompleteTitleAlpha,
			"onupdate", onUpdateTitleAlpha));

		while (!bVisibleTitle) yield return new WaitForEndOfFrame();

		// Holds the fully visible title for m_KeepTime.
		yield return new WaitForSeconds(m_ChapterTitleInfo.m_KeepTime);

		iTween.ValueTo(m_ChapterTitleInfo.m_ChapterTitle.gameObject, iTween.Hash(
			"from", 1,
			"to", 0,
			"time", m_ChapterTitleInfo.m_EaseTimeTitleOut,
			"easeType", m_ChapterTitleInfo.m_EaseTypeTitleOut,
			"oncomplete", onCompleteTitleAlpha,
			"onupdate", onUpdateTitleAlpha));
		
		while (bVisibleTitle) yield return new WaitForEndOfFrame();

		// Starts only after the title has faded out. The tween is attached to the title root but
		// drives m_SpriteBG through onUpdateBGAlpha. With the defaults the sequence takes 0.5 +
		// 1.2 + 0.8 + 0.8 = 3.3 s plus load time.
		iTween.ValueTo(m_ChapterTitleInfo.m_ChapterTitle.gameObject, iTween.Hash(
			"from", 1,
			"to", 0,
			"time", m_ChapterTitleInfo.m_EaseTimeBGOut,
			"easeType", m_ChapterTitleInfo.m_EaseTypeBGOut,
			"oncomplete", onCompleteBGAlpha,
			"onupdate", onUpdateBGAlpha));
		
		while (bVisibleBG) yield return new WaitForEndOfFrame();

		Debug.LogWarning("oncomplete chapter title");

		// Records this area's title name as seen, so HaveToOccurChapterTitle returns false for the
		// same area afterwards.
		Singleton<GlobalDataManager>.I.m_CommonSaveData.read.SetLocationTalk(GetTitleName());

		Singleton<ResourceManager>.I.Unload(pathTitle, this);

		PickupChapterTitle();

		if (onComplete != null) onComplete();
	}

	/// <summary>
	/// チャプター見出しが必要か.
	/// </summary>
	private bool HaveToOccurChapterTitle()
	{
		// Any of these suppresses the title: no location info or quest list, the last difficulty
		// being hard, or an area id below 2.
		if (m_LocationInfo == null)									return false;
		if (m_LocationInfo.m_Quests == null)						return false;
		if (Singleton<GlobalDataManager>.I.m_CommonSaveData.isLastDifficultHard)
																	return false;
		if (Singleton<GlobalDataManager>.I.m_CurrentArea.areaId < 2)
																	return false;	//１章は表示しない
		
		//一歩目進んでいたら除外.
		var hasFirstStep = false;
		// A quest not in New status, or one with beforeRead or afterRead above 0, marks the
		// location as started. ForEach visits every quest with no early exit.
		m_LocationInfo.m_Quests.ForEach(quest =>
		{
			if (quest.QuestStatus != QuestModel.Param.Status.New)	hasFirstStep = true;
			if (quest.beforeRead > 0 || quest.afterRead > 0)		hasFirstStep = true;
		});
		if (hasFirstStep) return false;

		//既に見ていたら除外.
		hasFirstStep = Singleton<GlobalDataManager>.I.m_CommonSaveData.read.IsLocationTalk(GetTitleName());
		// True only when the title name has not been recorded as seen.
		return hasFirstStep != true;
	}

	/// <summary>エリアごと差分記録名取得.</summary>
	private string	GetTitleName()
	{
		if (Singleton<GlobalDataManager>.I.m_CurrentArea.areaId < 2)
			return string.Empty;

		// D3 pads the id to three digits, so area 12 gives "chapter_title012".
		return string.Format("chapter_title{0:D3}", Singleton<GlobalDataManager>.I.m_CurrentArea.areaId);
	}

	/// <summary>エリアごと差分テクスチャのリソースパス取得.</summary>
	private string GetChapterTitlePath()
	{
		if (Singleton<GlobalDataManager>.I.m_CurrentArea.areaId < 2)
			return string.Empty;

		// Area 5 gives "Area/005/chapter_title.png".
		return string.Format("Area/{0:D3}/chapter_title.png", Singleton<GlobalDataManager>.I.m_CurrentArea.areaId);
	}

	#endregion

	/// <summary>
	/// Inspector-serialized references and tween settings for the event select panel.
	/// SetupDefaultPos captures the rest positions that AnimateFromBackWard and AnimateToForward
	/// use as targets. Each of those two methods offsets or moves the list items and the back
	/// button, then calls onComplete from one item's tween completion. The other two animation
	/// methods call onComplete immediately.
	/// </summary>
	[Serializable]
	public class EventSelectInfo : IHasLocationPrefabObject
	{
		public UIPanel					m_EventLocationList;
		public UILabel					m_LabelNotFound;
		public List<UITexture>			m_TextureAdvertiseBG = new List<UITexture>();
		public List<BoxCollider>		m_ColliderAdvertiseBG = new List<BoxCollider>();
		public iTween.EaseType			m_EaseTypeImageOut;
		public iTween.EaseType			m_EaseTypeBGOut;
		public iTween.EaseType			m_EaseTypeListItemOut;
		public iTween.EaseType			m_EaseTypeTitleOut;
		public iTween.EaseType			m_EaseTypeButtonOut;
		public iTween.EaseType			m_EaseTypeImageIn;
		public iTween.EaseType			m_EaseTypeBGIn;
		public iTween.EaseType			m_EaseTypeListItemIn;
		public iTween.EaseType			m_EaseTypeTitleIn;
		public iTween.EaseType			m_EaseTypeButtonIn;
		public float					m_EaseTimeImageOut;
		public float					m_EaseTimeBGOut;
		public float					m_EaseTimeListItemOut;
		public float					m_EaseTimeTitleOut;
		public float					m_EaseTimeButtonOut;
		public float					m_EaseTimeImageIn;
		public float					m_EaseTimeBGIn;
		public float					m_EaseTimeListItemIn;
		public float					m_EaseTimeTitleIn;
		public float					m_EaseTimeButtonIn;
		public float					m_DelayTimeListItem;
		public float					m_EaseTitleLeft;
		public float					m_EaseListItemRight;
		public float					m_EaseListItemLeft;
		public float					m_EaseButtonDown;
		public float					m_EaseBGDown;			//Area_THR_InSubStoryGroupのBGY軸移動用定数
		public GameObject				m_LocationName;
		public GameObject				m_WindowImageBG;
		public GameObject				m_WindowImage;
		public GameObject				m_WindowList;
		public GameObject				m_BtnBack;				//Bannerは割と自由なのでクエリの戻るボタンをグループごとキーにいれた.
		public UISprite					m_ColliderBG;
		public GameObject				CommonBG;				//BG
		public int						CommonBGHeight;			//BGの高さ
		public Vector3					m_BtnBackPos;			//デフォルトの戻るボタンのY軸Pos
		public Vector3					m_BtnDetailPos;			//デフォルトのエリア詳細ボタンのY軸pos
		public Vector3					m_WindowListPos;		//デフォルトのクエスト一覧の位置
		public UIPanel					m_QuestList;
		public int						m_ShowParamIndex;
		public UISprite					m_SpriteNameBG;
		public UILabel					m_LabelName;
		public UITexture				m_TextureImage;
		public RenderTexture			m_RenderTexture;
		public Shader					m_RenderShader;
		public List<UI_EventLocationListItem>	m_EventLocationListItems = new List<UI_EventLocationListItem>();
		public string					NewsUrl					= string.Empty;
		/// <summary>
		/// Only the first this-many items, 5 by default, are offset before sliding in.
		/// </summary>
		public int						EventLocationListItemTweenCount = 5;
		/// <summary>
		/// Scales AnimateToForward's times and delays, so 0.4 makes the exit 2.5 times faster.
		/// </summary>
		private float					timescale				= 0.4f;
		public List<UI_QuestListItem>		m_QuestListItems		= new List<UI_QuestListItem>();

		public void AnimateFromBackWard(Action onComplete)
		{
			//クエストリストの裏にある戻るボタンを使う.
			m_BtnBack.transform.localPosition = m_BtnBackPos + Vector3.down * m_EaseButtonDown;

			// The title starts m_EaseTitleLeft to the left and is tweened to local x 0.
			m_LocationName.transform.localPosition += Vector3.left * m_EaseTitleLeft;
			foreach (var ew in m_EventLocationListItems.Select((v, i) => new { v, i }))
			{
				if (ew.i < EventLocationListItemTweenCount)
				{
					ew.v.transform.localPosition += Vector3.right * m_EaseListItemRight;
				}
			}
			iTween.MoveTo(m_LocationName, iTween.Hash("x", 0, "islocal", true, "time", m_EaseTimeTitleIn, "easetype", m_EaseTypeTitleIn));

			// Stops any tweens still running on the back button and items, then calls onComplete.
			Action onCompleteButton = () =>
			{
				iTween.Stop(m_BtnBack.gameObject);
				m_EventLocationListItems.ForEach(col => iTween.Stop(col.gameObject));
				onComplete();
			};
			Action onCompleteItem = () =>
			{
				//何もしない.
			};

			if (m_EventLocationListItems.Count < 1)
				onCompleteButton();
			else
			{
				// countToEnd is the index from which items carry onCompleteButton. Three items
				// give 2, and eight give 4. With eight, indices 4 to 7 all carry it, and index 4
				// finishes first because it has the shortest delay, stopping the rest.
				var countToEnd = m_EventLocationListItems.Count >= EventLocationListItemTweenCount
					? EventLocationListItemTweenCount - 1
					: m_EventLocationListItems.Count - 1;
				foreach (var ew in m_EventLocationListItems.Select((v, i) => new { v, i }))
				{
					// Each item moves to local x 0 after m_DelayTimeListItem times its index, so
					// the items arrive one after another.
					iTween.MoveTo(ew.v.gameObject, iTween.Hash("x", 0, "islocal", true, "time", m_EaseTimeListItemIn, "delay", m_DelayTimeListItem * ew.i, "easetype", m_EaseTypeListItemIn, "oncomplete", ew.i >= countToEnd ? onCompleteButton : onCompleteItem));
				}
			}
			// This tween has no completion of its own; onCompleteButton stops it.
			iTween.MoveTo(m_BtnBack.gameObject, iTween.Hash("position", m_BtnBackPos, "islocal", true, "time", m_EaseTimeButtonIn));
		}
		public void AnimateToBackward(Action onComplete)
		{
			onComplete();
		}
		public void AnimateToForward(Action onComplete)
		{
			// Items slide left by m_EaseListItemLeft from their current x.
			var vec = Vector3.left * m_EaseListItemLeft;

			Action onCompleteButton = () =>
			{
				iTween.Stop(m_BtnBack.gameObject);
				m_EventLocationListItems.ForEach(col => iTween.Stop(col.gameObject));
				onComplete();
			};
			Action onCompleteItem = () =>
			{
				//何もしない.
			};
			if (m_EventLocationListItems.Count < 1)
				onCompleteButton();
			var countToEnd = m_EventLocationListItems.Count >= EventLocationListItemTweenCount
					? EventLocationListItemTweenCount - 1
					: m_EventLocationListItems.Count - 1;
			foreach (var ew in m_EventLocationListItems.Select((v, i) => new { v, i }))
			{
				var to = ew.v.gameObject.transform.localPosition.x + vec.x;
				// Time and delay are scaled by timescale, so an m_EaseTimeListItemOut of 1.0 runs
				// in 0.4 s.
				iTween.MoveTo(ew.v.gameObject, iTween.Hash("x", to, "islocal", true, "time", m_EaseTimeListItemOut * timescale, "delay", m_DelayTimeListItem * ew.i * timescale, "easetype", m_EaseTypeListItemOut, "oncomplete", ew.i >= countToEnd ? onCompleteButton : onCompleteItem));
			}
			// Moves the back button down to the same offset that AnimateFromBackWard starts it
			// from.
			iTween.MoveTo(m_BtnBack.gameObject, iTween.Hash("position", m_BtnBackPos + Vector3.down * m_EaseButtonDown, "islocal", true, "time", m_EaseTimeButtonOut * timescale, "easetype", m_EaseTypeButtonOut));
		}
		public void AnimateFromForward(Action onComplete)
		{
			onComplete();
		}

		public void SetupDefaultPos()
		{
			// Stores the current back button and list positions as the rest positions used by the
			// tweens.
			m_BtnBackPos = m_BtnBack.transform.localPosition;
			m_WindowListPos = m_WindowList.transform.localPosition;
		}

		public void SetLocationName(string locationName)
		{
			m_LabelName.text = locationName;
			// Fits the name background to the label with 150 of padding, clamped to 450–600. Width
			// 200 gives 450, and width 500 gives 600.
			var w = Mathf.Clamp(m_LabelName.width + 150, 450, 600);
			m_SpriteNameBG.width = w;
		}
		public UITexture TextureImage
		{
			get
			{
				return m_TextureImage;
			}
		}
		public RenderTexture RenderTexture
		{
			get
			{
				return m_RenderTexture;
			}
		}
		public Shader RenderShader
		{
			get
			{
				return m_RenderShader;
			}
		}
		public GameObject LocationPrefabObject { get; set; }
	}
}
