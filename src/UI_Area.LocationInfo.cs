/*
 * Drives the slide-and-fade transitions of an area screen's location panel (quest list) and helper
 * panel (friend list) with iTween, and the transitions between them. Each panel animates out
 * toward the next screen or back toward the previous one, and animates in from either direction.
 * The rest positions of its buttons and list must be captured by SetupDefaultPos before any
 * animation runs. The panels share a common background object whose height is tweened from one
 * panel's CommonBGHeight to the next panel's. Callers get control back through the onComplete
 * callback once the last tween in the chain finishes.
 */
using System.Linq;
using UnityEngine;
using System.Collections.Generic;

public partial class UI_Area : UIController
{
	/// <summary>
	/// Exposes what is needed to show a location image: the instantiated prefab, the UI texture
	/// that displays it, and the render texture and shader used to draw it.
	/// </summary>
	public interface IHasLocationPrefabObject
	{
		GameObject LocationPrefabObject { get; set; }
		UITexture TextureImage { get; }
		RenderTexture RenderTexture { get; }
		Shader RenderShader { get; }
	}

	/// <summary>
	/// Holds the label and texture references for the detail view, assigned in the inspector; it
	/// has no behaviour of its own.
	/// </summary>
	[System.Serializable]
	public class DetailInfo
	{
		public UILabel m_DetailLabelTitle;
		public UILabel m_DetailLabelTime;
		public UILabel m_DetailLabelDescription;
		public UITexture m_DetailTextureNPC;
		public UILabel m_DetailLabelStamina;
	}
	/// <summary>
	/// Animation settings and scene references for the quest-list panel; the same instance holds
	/// the tween parameters, the captured rest positions and the list items that are moved.
	/// </summary>
	[System.Serializable]
	public class LocationInfo : IHasLocationPrefabObject
	{
		/// <summary>
		/// Ease curves for each element group when leaving the panel (Out) and entering it (In).
		/// </summary>
		public iTween.EaseType m_EaseTypeImageOut;
		public iTween.EaseType m_EaseTypeBGOut;
		public iTween.EaseType m_EaseTypeListItemOut;
		public iTween.EaseType m_EaseTypeTitleOut;
		public iTween.EaseType m_EaseTypeButtonOut;
		
		public iTween.EaseType m_EaseTypeImageIn;
		public iTween.EaseType m_EaseTypeBGIn;
		public iTween.EaseType m_EaseTypeListItemIn;
		public iTween.EaseType m_EaseTypeTitleIn;
		public iTween.EaseType m_EaseTypeButtonIn;
		
		/// <summary>
		/// Tween durations in seconds, one per element group and direction; AnimateToForward
		/// multiplies them by timescale.
		/// </summary>
		public float m_EaseTimeImageOut;
		public float m_EaseTimeBGOut;
		public float m_EaseTimeListItemOut;
		public float m_EaseTimeTitleOut;
		public float m_EaseTimeButtonOut;
		
		public float m_EaseTimeImageIn;
		public float m_EaseTimeBGIn;
		public float m_EaseTimeListItemIn;
		public float m_EaseTimeTitleIn;
		public float m_EaseTimeButtonIn;
		
		/// <summary>
		/// Per-item stagger, where item i waits i times this value; e.g. 0.05 gives the fourth item
		/// (i = 3) a 0.15 s delay.
		/// </summary>
		public float m_DelayTimeListItem;
		
		/// <summary>
		/// Local-space distances that elements are pushed off-screen by before they slide back into
		/// place.
		/// </summary>
		public float m_EaseTitleLeft;
		public float m_EaseListItemRight;
		public float m_EaseListItemLeft;
		public float m_EaseButtonDown;
		public float m_EaseBGDown;
		
		public GameObject m_LocationName;
		public GameObject m_WindowImageBG;
		public GameObject m_WindowImage;
		public GameObject m_WindowList;
		public GameObject m_BtnBack;
		public GameObject m_BtnDetail;
		
		public GameObject m_ObjWarnNoQuest; //リストの要素がない時に表示する
		
		// Colliderを有効にする為のスプライト。
		// パネルの色がbgとsubの2回に分けて変更される都合上、colliderで背景色が変わってスキップしてしまう場合の一時対策
		public UISprite m_ColliderBG;
		
		#region public properties
		/// <summary>
		/// Next panel in the forward direction; its CommonBGHeight is the target (forward) or start
		/// (returning) of the background height tween, so it must be set before AnimateToForward or
		/// AnimateFromForward runs.
		/// </summary>
		public HelperViewInfo nextHelperViewInfo;
		public GameObject CommonBG;
		/// <summary>
		/// Background height this panel needs; the tweens grow to it on entry and shrink from it on
		/// exit.
		/// </summary>
		public int CommonBGHeight;
		public Transform m_DropWeaponLocator;
		/// <summary>
		/// Captured only by SetupDefaultPos; until then it is the zero vector, and it is restored
		/// before every drop-weapon locator move.
		/// </summary>
		private Vector3 m_DropWeaponLocatorDefaultPosition;
		/// <summary>
		/// Rest positions captured by SetupDefaultPos and used as the targets for the button and
		/// list tweens.
		/// </summary>
		public Vector3 m_BtnBackPos;
		public Vector3 m_BtnDetailPos;
		public Vector3 m_WindowListPos;
		public UIPanel m_QuestList;
		public List<QuestModel.Param> m_Quests = new List<QuestModel.Param>();
		public List<UI_QuestListItem> m_QuestListItems = new List<UI_QuestListItem>();
		public int m_ShowParamIndex;
		public UISprite m_SpriteNameBG;
		public UILabel m_LabelName;
		/// <summary>
		/// Cap on which list item signals completion on entry and forward exit, so long lists do
		/// not make the caller wait for every item.
		/// </summary>
		public int QuestListItemTweenCount = 5;
		/// <summary>
		/// Initialised to true; while it is set, AnimateToBackward and AnimateFromForward skip
		/// their tweens and call onComplete at once.
		/// </summary>
		private bool m_isShorcutAnimationBackward = true;

		public GameObject LocationPrefabObject { get; set; }
		
		/// <summary>
		/// 撤退戻りボタン、移動先ボタンうま詳細からの戻りの場合に使う。
		/// ついでに戻りを徒歩出来る位置設定にしておく。
		/// </summary>
		public void AnimateFromBackWard(System.Action onComplete, bool locationImageFade = true)
		{
			// Place the list and buttons below their rest positions, pushed down by the configured
			// offsets, so the tweens below can raise them back.
			m_WindowList.transform.localPosition = m_WindowListPos + Vector3.down * m_EaseBGDown;
			m_BtnBack.transform.localPosition = m_BtnBackPos + Vector3.down * m_EaseButtonDown;
			m_BtnDetail.transform.localPosition = m_BtnDetailPos + Vector3.down * m_EaseButtonDown;
			// Relative shift from wherever the title currently sits; the later tween returns it to
			// local x 0, which is taken as its rest x.
			m_LocationName.transform.localPosition += Vector3.left * m_EaseTitleLeft;

			// Each item is pushed right by the same amount and later tweened back to local x 0.
			foreach (var v in m_QuestListItems)
			{
				v.transform.localPosition += Vector3.right * m_EaseListItemRight;
			}
			m_ColliderBG.color = new Color(0,0,0,0);
			// The image fades from fully transparent to opaque over the image-in duration, running
			// in parallel with the background growth.
			if (locationImageFade)
			{
				m_TextureImage.alpha = 0;
				iTween.ValueTo(m_TextureImage.gameObject, iTween.Hash(
					"from", 0f,
					"to", 1f,
					"time", m_EaseTimeImageIn,
					"onupdate", (System.Action<float>)((value) =>
					{
						m_TextureImage.alpha = value;
					}),
					"easetype", m_EaseTypeImageIn));
			}

			// Runs only when the background height tween finishes, so the title, list and buttons
			// start moving after the panel has opened.
			System.Action onInComplete = () =>
			{
				iTween.MoveTo(m_LocationName, iTween.Hash("x", 0, "islocal", true, "time", m_EaseTimeTitleIn, "easetype", m_EaseTypeTitleIn));

				System.Action nextAction = () => 
				{
					onComplete();
				};

				System.Action loopAction = () => {};

				// With no quests the warning object is shown and onComplete fires at once, because
				// no item tween exists to carry the callback.
				if (m_QuestListItems.Count < 1)
				{
					if (m_ObjWarnNoQuest != null)
					{
						m_ObjWarnNoQuest.SetActive(true);
					}
					nextAction();
				}
				else
				{
					// 最後を表すインデックス
					var nextActionIndex = m_QuestListItems.Count >= QuestListItemTweenCount ?
						QuestListItemTweenCount - 1 : m_QuestListItems.Count - 1;
					// Only the item at nextActionIndex carries onComplete; e.g. with a cap of 5
					// and 8 items, item 4 fires it, while with 3 items item 2 fires it; the others
					// get a no-op.
					foreach (var v in m_QuestListItems.Select((v, i) => new { v, i }))
					{
						iTween.MoveTo(v.v.gameObject, iTween.Hash(
							"x", 0,
							"islocal", true,
							"time", m_EaseTimeListItemIn,
							"delay", m_DelayTimeListItem * v.i,
							"easetype", m_EaseTypeListItemIn,
							"oncomplete", v.i == nextActionIndex ? nextAction : loopAction));
					}
				}

				// Buttons return to the rest positions captured by SetupDefaultPos.
				iTween.MoveTo(m_BtnBack.gameObject, iTween.Hash(
					"position", m_BtnBackPos,
					"islocal", true,
					"time", m_EaseTimeButtonIn));

				iTween.MoveTo(m_BtnDetail.gameObject, iTween.Hash(
					"position", m_BtnDetailPos,
					"islocal", true,
					"time", m_EaseTimeBGIn));
			};

			// HeightLocationImg is set to the final height before the tween, so only Height
			// animates from 0 to CommonBGHeight.
			var commonBG = CommonBG.GetComponent<UI_CommonBG>();

			// 現在の画像の高さに変更する
			commonBG.HeightLocationImg = CommonBGHeight;
			System.Action<float> bgAction = (float val) => 
			{
				commonBG.Height = val;
			};
			iTween.ValueTo(CommonBG.gameObject, iTween.Hash(
				"from", 0f,
				"to", CommonBGHeight,
				"time", m_EaseTimeBGIn,
				"onupdate", bgAction,
				"oncomplete", onInComplete,
				"easetype", m_EaseTypeBGIn));

			// The locator is reset to its default position and then tweened from local x 800 back
			// to it, starting after a 0.5 s delay and taking 0.25 s.
			m_DropWeaponLocator.localPosition = m_DropWeaponLocatorDefaultPosition;
			iTween.MoveFrom(m_DropWeaponLocator.gameObject, iTween.Hash(
				"time", 0.25f,
				"delay", 0.5f,
				"x", 800f,
				"islocal", true,
				"easetype", iTween.EaseType.easeInOutQuad,
				"looptype", iTween.LoopType.none));
		}
		
		/// <summary>
		/// 撤退戻りボタン、移動先ボタンうま詳細からの戻りの場合に使う
		/// </summary>
		public void AnimateToBackward(System.Action onComplete)
		{
			// Shortcut path: the warning is hidden and the caller continues immediately, with no
			// exit animation.
			if (this.m_isShorcutAnimationBackward)
			{
				if (m_ObjWarnNoQuest != null)
				{
					m_ObjWarnNoQuest.SetActive(false);
				}
				onComplete();
				return;
			}
			
			// Title slides left by m_EaseTitleLeft relative to local x 0.
			iTween.MoveTo(m_LocationName, iTween.Hash("x", -m_EaseTitleLeft, "islocal", true, "time", m_EaseTimeTitleOut, "easetype", m_EaseTypeTitleOut));
			
			Vector3 offset = Vector3.right * m_EaseListItemRight;
			
			// Second stage of the exit: the image fades out, and the background collapses to 0 and
			// then hands control to onComplete.
			System.Action onListItem = () =>
			{
				m_TextureImage.alpha = 1;

				if (m_ObjWarnNoQuest != null)
				{
					m_ObjWarnNoQuest.SetActive(false);
				}
				
				System.Action<float> onUpdate = (float value) =>
				{
					m_TextureImage.alpha = value;
				};
				// The fade starts from alpha 1, which is set just above so that it does not jump
				// from a partial value.
				iTween.ValueTo(m_TextureImage.gameObject, iTween.Hash(
					"from", 1f,
					"to", 0f,
					"time", m_EaseTimeImageOut,
					"onupdate", onUpdate,
					"easetype", m_EaseTypeImageOut));
				
				
				var commonBG = CommonBG.GetComponent<UI_CommonBG>();

				// 現在の画像の高さを入れ直す
				commonBG.HeightLocationImg = CommonBGHeight;
				System.Action<float> bgAction = (float val) => 
				{
					commonBG.Height = val;
				};
				iTween.ValueTo(CommonBG.gameObject, iTween.Hash(
					"from", CommonBGHeight,
					"to", 0,
					"time", m_EaseTimeBGOut,
					"onupdate", bgAction,
					"oncomplete", onComplete,
					"easetype", m_EaseTypeBGOut));
			};
			// With an empty list no item tween would reach onListItem, so it is started directly;
			// the loop below then does nothing.
			if (this.m_QuestListItems.Count == 0)
			{
				onListItem();
			}
			
			System.Action emptyAction = () => {};
			// Each item moves right by m_EaseListItemRight from its current x; unlike entry, the
			// last item (Count - 1) triggers the next stage, not a capped index.
			foreach (var v in this.m_QuestListItems.Select((v, i) => new { v, i }))
			{
				float x = v.v.gameObject.transform.localPosition.x + offset.x;
				iTween.MoveTo(v.v.gameObject, iTween.Hash(
					"x", x,
					"islocal", true,
					"time", m_EaseTimeListItemOut,
					"delay", m_DelayTimeListItem * v.i,
					"easetype", m_EaseTypeListItemOut,
					"oncomplete", v.i >= this.m_QuestListItems.Count - 1 ? onListItem : emptyAction));
			}
			
			// Buttons drop below their rest positions by m_EaseButtonDown.
			iTween.MoveTo(m_BtnBack.gameObject, iTween.Hash(
				"position", m_BtnBackPos + Vector3.down * m_EaseButtonDown,
				"islocal", true,
				"time", m_EaseTimeButtonOut));
			
			iTween.MoveTo(m_BtnDetail.gameObject, iTween.Hash(
				"position", m_BtnDetailPos + Vector3.down * m_EaseButtonDown,
				"islocal", true,
				"time", m_EaseTimeButtonOut));
		}
		/// <summary>
		/// Multiplier applied to the forward-exit durations and delays; e.g. an ease time of 1.0 s
		/// becomes 0.4 s.
		/// </summary>
		private float timescale = 0.4f;
		public void AnimateToForward(System.Action onComplete)
		{
			// Forward exit uses the same slide-out as the backward exit, but faster through
			// timescale.
			iTween.MoveTo(m_LocationName, iTween.Hash(
				"x", -m_EaseTitleLeft,
				"islocal", true,
				"time", m_EaseTimeTitleOut * timescale,
				"easetype", m_EaseTypeTitleOut));
			
			Vector3 offset = Vector3.left * m_EaseListItemLeft;
			
			// Instead of collapsing to 0, the background is resized from this panel's height to
			// the next helper panel's, driving both height properties each frame.
			System.Action onListItem = () =>
			{
				var commonBG = CommonBG.GetComponent<UI_CommonBG>();
				System.Action<float> bgAction = (float val) =>
				{
					commonBG.Height = val;
					commonBG.HeightLocationImg = val;
				};
				iTween.ValueTo(CommonBG.gameObject, iTween.Hash(
					"from", CommonBGHeight,
					"to", this.nextHelperViewInfo.CommonBGHeight,
					"time", m_EaseTimeBGOut * timescale,
					"onupdate", bgAction,
					"oncomplete", onComplete,
					"easetype", m_EaseTypeBGOut));
			};
			
			// As on the way back, with no items the background collapse is started directly.
			if (this.m_QuestListItems.Count == 0)
			{
				onListItem();
			}
			
			System.Action emptyAction = () => {};
			
			// Same cap rule as entry: with 2 items index 1 fires the background resize; with 10
			// items index 4 does.
			int nextActionIndex = this.m_QuestListItems.Count >= QuestListItemTweenCount ?
				QuestListItemTweenCount - 1 : this.m_QuestListItems.Count - 1;

			// Items slide left by m_EaseListItemLeft, the opposite of the backward exit.
			foreach (var v in this.m_QuestListItems.Select((v, i) => new { v, i }))
			{
				float x = v.v.gameObject.transform.localPosition.x + offset.x;
				iTween.MoveTo(v.v.gameObject, iTween.Hash(
					"x", x,
					"islocal", true,
					"time", m_EaseTimeListItemOut * timescale,
					"delay", m_DelayTimeListItem * v.i * timescale,
					"easetype", m_EaseTypeListItemOut,
					"oncomplete", v.i == nextActionIndex ? onListItem : emptyAction));
			}
			
			iTween.MoveTo(m_BtnBack.gameObject, iTween.Hash(
				"position", m_BtnBackPos + Vector3.down * m_EaseButtonDown,
				"islocal", true,
				"time", m_EaseTimeButtonOut * timescale,
				"easetype", m_EaseTypeButtonOut));
			
			iTween.MoveTo(m_BtnDetail.gameObject, iTween.Hash(
				"position", m_BtnDetailPos + Vector3.down * m_EaseButtonDown,
				"islocal", true,
				"time", m_EaseTimeButtonOut * timescale,
				"easetype", m_EaseTypeButtonOut));

			// The locator is put back at its default position without animation.
			this.m_DropWeaponLocator.localPosition = this.m_DropWeaponLocatorDefaultPosition;
		}
		
		public void AnimateFromForward(System.Action onComplete)
		{
			// Shortcut path: only the locator is reset before control returns.
			if (this.m_isShorcutAnimationBackward)
			{
				this.m_DropWeaponLocator.localPosition = this.m_DropWeaponLocatorDefaultPosition;
				onComplete();
				return;
			}
			// Final stage: buttons return to rest and the caller is notified, without waiting for
			// the button tweens.
			System.Action onCompleteListItem = () =>
			{
				
				iTween.MoveTo(m_BtnBack.gameObject, iTween.Hash(
					"position", m_BtnBackPos,
					"islocal", true,
					"time", m_EaseTimeButtonIn));
				
				iTween.MoveTo(m_BtnDetail.gameObject, iTween.Hash(
					"position", m_BtnDetailPos,
					"islocal", true,
					"time", m_EaseTimeButtonIn));
				
				onComplete();
			};
			
			Vector3 offset = Vector3.left * m_EaseListItemLeft;
			
			// Items start pushed left, matching where AnimateToForward left them, and slide back
			// to local x 0 in the action below.
			foreach (var v in m_QuestListItems.Select((v, i) => new { v, i }))
			{
				v.v.gameObject.transform.localPosition += offset;
			}
			
			// Started when the title tween finishes; the last item (Count - 1) runs
			// onCompleteListItem.
			System.Action action = () =>
			{
				System.Action emptyAction = () => {};
				
				foreach (var v in m_QuestListItems.Select((v, i) => new { v, i }))
				{
					iTween.MoveTo(v.v.gameObject, iTween.Hash(
						"x", 0,
						"islocal", true,
						"time", m_EaseTimeListItemIn,
						"delay", m_DelayTimeListItem * v.i,
						"easetype", iTween.EaseType.easeInBack,
						"oncomplete", v.i >= m_QuestListItems.Count - 1 ? onCompleteListItem : emptyAction));
				}
			};
			
			var commonBG = CommonBG.GetComponent<UI_CommonBG>();
			System.Action<float> bgAction = (float val) =>
			{
				commonBG.Height = val;
				commonBG.HeightLocationImg = val;
			};
			// The background resize has no completion callback; the sequence advances through the
			// title tween instead, with both running in parallel.
			iTween.ValueTo(CommonBG.gameObject, iTween.Hash(
				"from", this.nextHelperViewInfo.CommonBGHeight,
				"to", CommonBGHeight,
				"time", m_EaseTimeBGIn,
				"onupdate", bgAction,
				"easetype", m_EaseTypeBGIn));
			
			// The title returning to x 0 starts the list-item stage.
			iTween.MoveTo(m_LocationName, iTween.Hash(
				"x", 0,
				"islocal", true,
				"time", m_EaseTimeTitleIn,
				"easetype", iTween.EaseType.easeInBack,
				"oncomplete", action));

			this.m_DropWeaponLocator.localPosition = this.m_DropWeaponLocatorDefaultPosition;
		}
		
		/// <summary>
		/// Records the current local positions as the rest positions; it must run while the
		/// elements are in place, before any animation offsets them.
		/// </summary>
		public void SetupDefaultPos()
		{
			m_BtnBackPos = m_BtnBack.transform.localPosition;
			m_BtnDetailPos = m_BtnDetail.transform.localPosition;
			m_WindowListPos = m_WindowList.transform.localPosition;

			m_DropWeaponLocatorDefaultPosition = m_DropWeaponLocator.transform.localPosition;
		}
		
		/// <summary>
		/// Resizes the name plate to the text: width is 150 plus the label width, clamped to
		/// 450..600; e.g. a 200 label gives 450, 400 gives 550, 500 gives 600.
		/// </summary>
		public void SetLocationName(string locationName)
		{
			m_LabelName.text = locationName;
			int width = Mathf.Clamp(150 + m_LabelName.width, 450, 600);
			m_SpriteNameBG.width = width;
		}



		#endregion

		#region ex2Dの代わりに

		/// <summary>
		/// Interface members backed by the serialized fields below.
		/// </summary>
		public UITexture TextureImage { get { return m_TextureImage; } }
		public RenderTexture RenderTexture { get { return m_RenderTexture; } }
		public Shader RenderShader { get { return m_RenderShader; } }

		public UITexture m_TextureImage;
		public RenderTexture m_RenderTexture;
		public Shader m_RenderShader;

		#endregion
	}

	/// <summary>
	/// Friend-list panel that follows the location panel; it mirrors its transitions, with
	/// nextDeckInfo taking the role of the next panel.
	/// </summary>
	[System.Serializable]
	public class HelperViewInfo
	{
		public UIPanel m_FriendList;

		public List<HelperInfo> m_HelperInfos = new List<HelperInfo>();
		public List<UI_FriendListItem> m_FriendListItems = new List<UI_FriendListItem>();



		/// <summary>
		/// Next panel forward; its CommonBGHeight is the background target when leaving forward and
		/// the start height when returning.
		/// </summary>
		public DeckInfo nextDeckInfo;
		public iTween.EaseType m_EaseTypeImageOut;
		public iTween.EaseType m_EaseTypeBGOut;
		public iTween.EaseType m_EaseTypeListItemOut;
		public iTween.EaseType m_EaseTypeTitleOut;
		public iTween.EaseType m_EaseTypeButtonOut;
		
		public iTween.EaseType m_EaseTypeImageIn;
		public iTween.EaseType m_EaseTypeBGIn;
		public iTween.EaseType m_EaseTypeListItemIn;
		public iTween.EaseType m_EaseTypeTitleIn;
		public iTween.EaseType m_EaseTypeButtonIn;

		public float m_EaseTimeImageOut;
		public float m_EaseTimeBGOut;
		public float m_EaseTimeListItemOut;
		public float m_EaseTimeTitleOut;
		public float m_EaseTimeButtonOut;
		
		public float m_EaseTimeImageIn;
		public float m_EaseTimeBGIn;
		public float m_EaseTimeListItemIn;
		public float m_EaseTimeTitleIn;
		public float m_EaseTimeButtonIn;
		 
		 public float m_DelayTimeListItem;

		public float m_EaseTitleLeft;
		public float m_EaseListItemRight;
		public float m_EaseListItemLeft;
		public float m_EaseButtonDown;
		public float m_EaseBGDown;

		public GameObject CommonBG;
		public int CommonBGHeight;

		public GameObject m_LocationName;
		public GameObject m_WindowList;
		public GameObject m_BtnBack;

		public Vector3 m_BtnBackPos;
		public Vector3 m_WindowListPos;

		/// <summary>
		/// Same shortcut flag and speed multiplier as in LocationInfo, kept per panel.
		/// </summary>
		private bool m_isShorcutAnimationBackward = true;
		private float timescale = 0.4f;

		/// <summary>
		/// Entry from the previous panel: the button is lowered, the title pushed left and items
		/// pushed right, then all are tweened back at timescale speed.
		/// </summary>
		public void AnimateFromBackWard(System.Action onComplete)
		{
			m_BtnBack.transform.localPosition = m_BtnBackPos + Vector3.down * m_EaseButtonDown;
			m_LocationName.transform.localPosition += Vector3.left * m_EaseTitleLeft;
			
			foreach (var v in m_FriendListItems)
			{
				v.transform.localPosition += Vector3.right * m_EaseListItemRight;
			}
			
			// Built as a closure but invoked right away, so the entry tweens start immediately
			// without waiting on a background tween.
			System.Action action = () =>
			{
				iTween.MoveTo(m_LocationName, iTween.Hash(
					"x", 0,
					"islocal", true,
					"time", m_EaseTimeTitleIn * this.timescale,
					"easetype", m_EaseTypeTitleIn));
				
				System.Action onComplete2 = () =>
				{
					onComplete();
				};
				System.Action loopAction = () => { };
				
				// The last friend item (Count - 1) carries onComplete; the others get a no-op.
				foreach (var v in m_FriendListItems.Select((v, i) => new { v, i }))
				{
					iTween.MoveTo(v.v.gameObject, iTween.Hash(
						"x", 0,
						"islocal", true,
						"time", m_EaseTimeListItemIn * this.timescale,
						"delay", m_DelayTimeListItem * v.i * this.timescale,
						"easetype", m_EaseTypeListItemIn,
						"oncomplete", v.i >= m_FriendListItems.Count - 1 ? onComplete2 : loopAction));
				}
				
				iTween.MoveTo(m_BtnBack.gameObject, iTween.Hash(
					"position", m_BtnBackPos,
					"islocal", true,
					"time", m_EaseTimeButtonIn * this.timescale));
			};
			
			action();
		}
		
		/// <summary>
		/// Shortcut path: returns immediately when the flag is set.
		/// </summary>
		public void AnimateToBackward(System.Action onComplete)
		{
			if (this.m_isShorcutAnimationBackward)
			{
				onComplete();
				return;
			}
			
			// Unlike LocationInfo, the title duration here is scaled by timescale.
			iTween.MoveTo(m_LocationName, iTween.Hash("x", -m_EaseTitleLeft, "islocal", true, "time", m_EaseTimeTitleOut * timescale, "easetype", m_EaseTypeTitleOut));
			
			Vector3 offset = Vector3.right * m_EaseListItemRight;
			
			System.Action onListItem = () =>
			{
				onComplete();
			};
			
			// With no friend items the callback is started directly, as no item tween would reach
			// it.
			if (this.m_FriendListItems.Count == 0)
			{
				onListItem();
			}
			
			System.Action emptyAction = () => {};
			foreach (var v in this.m_FriendListItems.Select((v, i) => new { v, i }))
			{
				float x = v.v.gameObject.transform.localPosition.x + offset.x;
				// Here only the stagger delay is scaled by timescale; each item's own duration
				// uses m_EaseTimeListItemOut as is.
				iTween.MoveTo(v.v.gameObject, iTween.Hash(
					"x", x,
					"islocal", true,
					"time", m_EaseTimeListItemOut,
					"delay", m_DelayTimeListItem * v.i * this.timescale,
					"easetype", m_EaseTypeListItemOut,
					"oncomplete", v.i >= this.m_FriendListItems.Count - 1 ? onListItem : emptyAction));
			}
			
			iTween.MoveTo(m_BtnBack.gameObject, iTween.Hash(
				"position", m_BtnBackPos + Vector3.down * m_EaseButtonDown,
				"islocal", true,
				"time", m_EaseTimeButtonOut));
		}
		
		/// <summary>
		/// Forward exit toward the deck panel: title, items and button slide out, then the
		/// background resizes.
		/// </summary>
		public void AnimateToForward(System.Action onComplete)
		{
			iTween.MoveTo(m_LocationName, iTween.Hash(
				"x", -m_EaseTitleLeft,
				"islocal", true,
				"time", m_EaseTimeTitleOut * timescale,
				"easetype", m_EaseTypeTitleOut));
			
			Vector3 offset = Vector3.left * m_EaseListItemLeft;
			
			System.Action onListItem = () =>
			{
				var commonBG = CommonBG.GetComponent<UI_CommonBG>();
				System.Action<float> bgAction = (float val) =>
				{
					commonBG.Height = val;
					commonBG.HeightLocationImg = val;
				};
				// Resizes from this panel's height to the deck panel's height, updating both
				// height properties every frame, and calls onComplete at the end.
				iTween.ValueTo(CommonBG.gameObject, iTween.Hash(
					"from", CommonBGHeight,
					"to", this.nextDeckInfo.CommonBGHeight,
					"time", m_EaseTimeBGOut * timescale,
					"onupdate", bgAction,
					"oncomplete", onComplete,
					"easetype", m_EaseTypeBGOut));
			};
			
			System.Action emptyAction = () => {};
			foreach (var v in this.m_FriendListItems.Select((v, i) => new { v, i }))
			{
				float x = v.v.gameObject.transform.localPosition.x + offset.x;
				iTween.MoveTo(v.v.gameObject, iTween.Hash(
					"x", x,
					"islocal", true,
					"time", m_EaseTimeListItemOut * timescale,
					"delay", m_DelayTimeListItem * v.i * this.timescale,
					"easetype", m_EaseTypeListItemOut,
					"oncomplete", v.i >= this.m_FriendListItems.Count - 1 ? onListItem : emptyAction));
			}
			
			iTween.MoveTo(m_BtnBack.gameObject, iTween.Hash(
				"position", m_BtnBackPos + Vector3.down * m_EaseButtonDown,
				"islocal", true,
				"time", m_EaseTimeButtonOut * this.timescale,
				"easetype", m_EaseTypeButtonOut));
		}
		
		/// <summary>
		/// Return from the deck panel: the background grows back while the title slides in, then
		/// the items follow and the button returns.
		/// </summary>
		public void AnimateFromForward(System.Action onComplete)
		{
			if (this.m_isShorcutAnimationBackward)
			{
				onComplete();
				return;
			}
			System.Action onCompleteListItem = () =>
			{
				
				iTween.MoveTo(m_BtnBack.gameObject, iTween.Hash(
					"position", m_BtnBackPos,
					"islocal", true,
					"time", m_EaseTimeButtonIn));
				
				onComplete();
			};
			
			Vector3 offset = Vector3.left * m_EaseListItemLeft;
			
			foreach (var v in m_FriendListItems.Select((v, i) => new { v, i }))
			{
				v.v.gameObject.transform.localPosition += offset;
			}
			
			System.Action action = () =>
			{
				System.Action emptyAction = () => {};
				
				foreach (var v in m_FriendListItems.Select((v, i) => new { v, i }))
				{
					iTween.MoveTo(v.v.gameObject, iTween.Hash(
						"x", 0,
						"islocal", true,
						"time", m_EaseTimeListItemIn,
						"delay", m_DelayTimeListItem * v.i,
						"easetype", iTween.EaseType.easeInBack,
						"oncomplete", v.i >= m_FriendListItems.Count - 1 ? onCompleteListItem : emptyAction));
				}
			};
			
			var commonBG = CommonBG.GetComponent<UI_CommonBG>();
			System.Action<float> bgAction = (float val) =>
			{
				commonBG.Height = val;
				commonBG.HeightLocationImg = val;
			};
			// The background resize has no callback; completion comes from the title-then-items
			// chain.
			iTween.ValueTo(CommonBG.gameObject, iTween.Hash(
				"from", this.nextDeckInfo.CommonBGHeight,
				"to", CommonBGHeight,
				"time", m_EaseTimeBGIn,
				"onupdate", bgAction,
				"easetype", m_EaseTypeBGIn));
			
			iTween.MoveTo(m_LocationName, iTween.Hash(
				"x", 0,
				"islocal", true,
				"time", m_EaseTimeTitleIn,
				"easetype", iTween.EaseType.easeInBack,
				"oncomplete", action));
		}

		/// <summary>
		/// Captures the rest positions of the back button and the list; as with LocationInfo, it
		/// must run before the offsets are applied.
		/// </summary>
		public void SetupDefaultPos()
		{
			m_BtnBackPos = m_BtnBack.transform.localPosition;
			m_WindowListPos = m_WindowList.transform.localPosition;
		}
	}
}
