/*
 * Fills one unit list entry from a unit's data and turns presses on it into click, long-press,
 * release and drag-out callbacks. Open is the entry point. Its overloads build or gather the unit
 * and the hand units, and the last overload clears the stat labels, writes only the stats chosen
 * by ParamShowType, sets the equip mark and rarity stars, and asks IconUpdate to load the face
 * icon asynchronously. Touch state lives in three flags shared by the button handlers and by
 * Update, which times presses to fire the long press. The crusade methods read the player's
 * crusade card for the shown unit and depend on m_Unit, so they must run after Open.
 */
using UnityEngine;
using System.Linq;
using System.Collections.Generic;

public class UI_UnitListItem : MonoBehaviour
{
	#region DefineUI

	[SerializeField]
	public GameObject m_Root = null;

	[SerializeField]
	private UI_FaceIcon m_FaceIcon = null;

	[SerializeField]
	private GameObject m_WeaponObject = null;

	[SerializeField]
	private UISprite m_WeaponIcon = null;

	[SerializeField]
	private UILabel m_LabelName = null;

	[SerializeField]
	private UILabel m_LabelCost = null;

	[SerializeField]
	private UILabel m_LabelLevel = null;
	
	[SerializeField]
	private UILabel m_LabelHP = null;

	[SerializeField]
	private UILabel m_LabelSP = null;

	[SerializeField]
	private UILabel m_LabelAtk = null;

	[SerializeField]
	private UILabel m_LabelDef = null;
	
	[SerializeField]
	private UILabel m_LabelHit = null;

	[SerializeField]
	private UILabel m_LabelTotal = null;

	[SerializeField]
	private UILabel m_LabelExceed = null;

	[SerializeField]
	private UILabel m_LabelLove = null;

	[SerializeField]
	private List<UISprite> m_Starts = null;

	[SerializeField]
	private UISprite m_MarkEquip = null;

	[SerializeField]
	private UISprite m_MarkFavorite = null;

	[SerializeField]
	private Collider m_Collider = null;

	#endregion

	#region ParamUI

	/// <summary>
	/// Selects which stat label Open fills. ALL fills every stat label, a single value fills only
	/// its own label, and None leaves all of them blank; Love is further limited by the card's
	/// excludeFlag.
	/// </summary>
	public enum ParamShowType : int
	{
		None,
		ALL,
		Name,
		Level,
		HP,
		SP,
		ATK,
		DEF,
		HIT,
		Cost,
		Total,
		Exceed,
		Love,
	}

	/// <summary>
	/// Picks which card image IconUpdate requests through GetImagePath.
	/// </summary>
	[SerializeField]
	private CardModel.Param.ImageKind m_ImageKind;

	#endregion

	#region Data

	/// <summary>
	///  data
	/// </summary>
	[SerializeField]
	private UserInfoModel m_UserInfo = null;
	
	/// <summary>
	///  Unit Data
	/// </summary>
	public UnitModel.Param m_Unit = null;

	/// <summary>
	/// Rotation
	/// </summary>
	[SerializeField]
	private GameObject m_RotationJoint = null;

	/// <summary>
	/// HP・ＳＰのゲージを表示するオブジェクト
	/// </summary>
	[SerializeField]
	private GameObject m_HPSPObj = null;

	[SerializeField]
	private UISprite m_HPGauge = null;
	[SerializeField]
	private UISprite m_SPGauge = null;

	/// <summary>
	/// 文字列を表示するためのオブジェクト
	/// </summary>
	[SerializeField]
	public UILabel m_Label = null;

	/// <summary>
	/// 覚醒形態
	/// </summary>
	[SerializeField]
	private int m_EliteRank = 0;

	#endregion

	#region Touch

	/// <summary>
	/// Set by OnPressButton; while true, Update accumulates m_PressTimer.
	/// </summary>
	private bool m_IsPressing = false;
	private bool m_IsDragging = false;
	/// <summary>
	/// Arms the click, long-press and release callbacks. It is set on press and cleared by
	/// whichever of them fires, so one press raises at most one of the three.
	/// </summary>
	private bool m_IsCallEvent = false;

	public System.Action<UI_UnitListItem> m_OnClick = null;
	public System.Action<UI_UnitListItem> m_OnPress = null;
	public System.Action<UI_UnitListItem> m_OnLongPress = null;
	public System.Action<bool, UI_UnitListItem> m_OnRelease = null;
	public System.Action<UI_UnitListItem> m_OnDragOut = null;
	/// <summary>
	/// Seconds the current press has lasted; reset to 0 on every frame without a press.
	/// </summary>
	public float m_PressTimer = 0.0f;
	/// <summary>
	/// Long-press threshold in seconds. With the default 0.75 at 60 frames per second, the timer
	/// passes it after about 46 frames (46 × 0.0167 ≈ 0.767).
	/// </summary>
	public float m_PressTimeMax = 0.75f;

	#endregion

	/// <summary>
	/// Card id whose icon was last requested. IconUpdate skips loading when the shown card has this
	/// id, and the retry path sets it to 0 so the next call loads again.
	/// </summary>
	private int m_iconCardId = 0;

	void Update()
	{
		// Counts only while pressed. The long-press handler clears m_IsPressing, so after it fires
		// the timer drops back to 0 on the next frame.
		m_PressTimer = m_IsPressing ? m_PressTimer + Time.deltaTime : 0;
		if (m_PressTimer > m_PressTimeMax)
		{
			OnLongPressButton();
		}
		return;
	}
	
	private void OnDestroy()
	{
		// Releases what was loaded with this item as the owner argument in IconUpdate, but only
		// while the manager still exists; the callbacks and unit reference are dropped afterwards.
		if (Singleton<ResourceManager>.IsValid())
		{
			Singleton<ResourceManager>.I.Unload(this);
		}

		m_OnClick = null;
		m_OnDragOut = null;
		m_OnLongPress = null;
		m_OnPress = null;
		m_OnRelease = null;
		m_Unit = null;
	}

	/// <summary>
	/// Unitの情報が入っていないものはなしで。
	/// </summary>
	public void Open(CardModel.Param card,
					 ParamShowType paramShowType, bool isShowMark,
					 int eliteRank = 0)
	{
		// Wraps a bare card in a new unit with no weapon and goes through the deck overload, so
		// the equip mark is judged against the current deck.
		UnitModel.Param unit = new UnitModel.Param();
		unit.Card = card;
		unit.Weapon = null;
		Open(unit, paramShowType, isShowMark, 0);
	}

	public void Open(UnitModel.Param unit,
					 ParamShowType paramShowType, bool isShowMark,
					 int eliteRank = 0)
	{
		// Takes the current deck's hand units from GlobalDataManager as the list the equip mark is
		// checked against.
		Open(unit, paramShowType, isShowMark, Singleton<GlobalDataManager>.I.m_Player.CurrentDeck.HandUnits, eliteRank);
	}

	public void Open(UnitModel.Param unit,
					 ParamShowType paramShowType, bool isShowMark,
					 UnitModel.Param[] handUnits,
					 int eliteRank = 0)
	{
		// Copies the array without its null slots, so the equip-mark query in the last overload
		// never reads ueId from a null entry.
		List<UnitModel.Param> handUnitsList = new List<UnitModel.Param>();
		for (int i = 0; i < handUnits.Length; ++i)
		{
			if (handUnits[i] != null)
			{
				handUnitsList.Add(handUnits[i]);
			}
		}

		Open(unit, paramShowType, isShowMark, handUnitsList, eliteRank);
	}

	public void Open(UnitModel.Param unit,
					 ParamShowType paramShowType, bool isShowMark,
					 List<UnitModel.Param> handUnits,
					 int eliteRank = 0)
	{
		// Hides the crusade gauges and clears the status text; setCrusadeStatus turns them back on
		// when needed, so a reused item starts neutral.
		if (m_HPSPObj != null)
		{
			m_HPSPObj.SetActive(false);
		}
		if (m_Label != null)
		{
			m_Label.text = string.Empty;
		}
		

		//Unit Data
		m_Unit = unit;
		// Called before any Skilled or SkillAdd value is read below.
		m_Unit.SetupPassiveSkill();
		m_EliteRank = eliteRank;

		//WeaponIcon
		if (m_WeaponIcon != null)
		{
			m_WeaponIcon.spriteName = m_Unit.Card.GetWeaponIconSpriteName();
			m_WeaponIcon.gameObject.SetActive(true);
		}

		//WeaponObject
		if (null != m_WeaponObject)
		{
			// Stops the slide started by PlayChangUnitActing, which uses the same tween name, and
			// returns the weapon object to its origin.
			iTween.StopByName(m_WeaponObject, "PlayChangUnitActing");
			m_WeaponObject.transform.localPosition = Vector3.zero;
		}

		//Name
		if (m_LabelName != null)
		{
			// Every stat label is blanked first, so values from an earlier Open do not linger in
			// labels the current show type does not fill.
			m_LabelName.text = string.Empty;
		}

		//Level
		if (m_LabelLevel != null)
		{
			m_LabelLevel.text = string.Empty;
		}

		//Cost
		if (m_LabelCost != null)
		{
			m_LabelCost.text = string.Empty;
		}

		//HP
		if (m_LabelHP != null)
		{
			m_LabelHP.text = string.Empty;
		}

		//SP
		if (m_LabelSP != null)
		{
			m_LabelSP.text = string.Empty;
		}

		//Atk
		if (m_LabelAtk != null)
		{
			m_LabelAtk.text = string.Empty;
		}

		//Def
		if (m_LabelDef != null)
		{
			m_LabelDef.text = string.Empty;
		}

		//Hit
		if (m_LabelHit != null)
		{
			m_LabelHit.text = string.Empty;
		}

		//Total
		if (m_LabelTotal != null)
		{
			m_LabelTotal.text = string.Empty;
		}

		//Exceed
		if (m_LabelExceed != null)
		{
			m_LabelExceed.text = string.Empty;
		}

		// Love
		if (m_LabelLove != null)
		{
			m_LabelLove.text = string.Empty;
		}

		// ステータスの色
		Color normal = new Color(1.0f, 1.0f, 1.0f);
		// Colour for stats raised by skills. Labels that are not raised get normal again, because
		// a reused label may still carry the increase colour.
		Color increase = new Color(0.5019608f, 1.0f, 1.0f);

		//name
		if (m_LabelName != null)
		{
			m_LabelName.color = normal;
		}
		if (m_LabelName != null)
		{
			if (paramShowType == ParamShowType.Name || paramShowType == ParamShowType.ALL)
			{
				m_LabelName.text = m_Unit.Name;
			}
		}

		//Level
		if (m_LabelLevel != null)
		{
			if (paramShowType == ParamShowType.Level || paramShowType == ParamShowType.ALL)
			{
				m_LabelLevel.text = m_Unit.Level.ToString();
			}
		}

		//Cost
		if (m_LabelCost != null)
		{
			if (paramShowType == ParamShowType.Cost || paramShowType == ParamShowType.ALL)
			{
				m_LabelCost.text = m_Unit.Card.cost.ToString();
			}
		}

		//HP
		if (m_LabelHP != null)
		{
			if (paramShowType == ParamShowType.HP || paramShowType == ParamShowType.ALL)
			{
				// Shows the skill-adjusted value; the colour switches to increase only when
				// SkillAddHP is positive. SP, ATK, DEF and HIT follow the same pattern.
				m_LabelHP.text = m_Unit.SkilledHP.ToString();

				// 上昇している
				if (m_Unit.SkillAddHP > 0)
				{
					m_LabelHP.color = increase;
				}
				else
				{
					m_LabelHP.color = normal;
				}
			}
		}

		//SP
		if (m_LabelSP != null)
		{
			if (paramShowType == ParamShowType.SP || paramShowType == ParamShowType.ALL)
			{
				m_LabelSP.text = m_Unit.SkilledSP.ToString();

				// 上昇している
				if (m_Unit.SkillAddSP > 0)
				{
					m_LabelSP.color = increase;
				}
				else
				{
					m_LabelSP.color = normal;
				}
			}
		}

		//Atk
		if (m_LabelAtk != null)
		{
			if (paramShowType == ParamShowType.ATK || paramShowType == ParamShowType.ALL)
			{
				m_LabelAtk.text = m_Unit.SkilledAtk.ToString();

				// 上昇している
				if (m_Unit.SkillAddAtk > 0)
				{
					m_LabelAtk.color = increase;
				}
				else
				{
					m_LabelAtk.color = normal;
				}
			}
		}

		//Def
		if (m_LabelDef != null)
		{
			if (paramShowType == ParamShowType.DEF || paramShowType == ParamShowType.ALL)
			{
				m_LabelDef.text = m_Unit.SkilledDef.ToString();

				// 上昇している
				if (m_Unit.SkillAddDef > 0)
				{
					m_LabelDef.color = increase;
				}
				else
				{
					m_LabelDef.color = normal;
				}
			}
		}

		//Hit
		if (m_LabelHit != null)
		{
			if (paramShowType == ParamShowType.HIT || paramShowType == ParamShowType.ALL)
			{
				m_LabelHit.text = m_Unit.SkilledHit.ToString();

				// 上昇している
				if (m_Unit.SkillAddHit > 0)
				{
					m_LabelHit.color = increase;
				}
				else
				{
					m_LabelHit.color = normal;
				}
			}
		}

		//Total
		if (m_LabelTotal != null)
		{
			if (paramShowType == ParamShowType.Total || paramShowType == ParamShowType.ALL)
			{
				// Unlike the other stats, Total uses the isSkilledTotalParam flag rather than a
				// SkillAdd value to choose its colour.
				m_LabelTotal.text = m_Unit.SkilledTotalParam.ToString();

				// 上昇している
				if (m_Unit.isSkilledTotalParam == true)
				{
					m_LabelTotal.color = increase;
				}
				else
				{
					m_LabelTotal.color = normal;
				}
			}
		}

		//Exceed
		if (m_LabelExceed != null)
		{
			if (paramShowType == ParamShowType.Exceed || paramShowType == ParamShowType.ALL)
			{
				m_LabelExceed.text = m_Unit.Card.exceedCnt.ToString();
			}
		}

		// Love
		if (m_LabelLove != null)
		{
			if (paramShowType == ParamShowType.Love || paramShowType == ParamShowType.ALL)
			{
				// Love is written only when excludeFlag is 0; otherwise the label stays blank from
				// the clearing above.
				if (m_Unit.Card.excludeFlag == 0)
				{
					m_LabelLove.text = m_Unit.Card.love.ToString();
				}
			}
		}

		//装備中マーク
		if (m_MarkEquip != null)
		{
			if (isShowMark == true)
			{
				bool isActive = false;

				// The unit counts as equipped when any hand unit shares its ueId. For example, a
				// hand of three where one has the same ueId shows the mark.
				var units = handUnits.Where(u => u.ueId == m_Unit.ueId);

				if (units.Count() > 0)
				{
					isActive = true;
				}

				m_MarkEquip.gameObject.SetActive(isActive);
			}
			else
			{
				m_MarkEquip.gameObject.SetActive(false);
			}
		}

		//favoriteマーク
		if (m_MarkFavorite != null)
		{
			// The favourite mark is always hidden here.
			m_MarkFavorite.gameObject.SetActive(false);
		}

		//rarity
		foreach (var star in m_Starts.Select((v, i) => new { v, i}))
		{
			// Star i is shown while i is below the rarity, so rarity 3 with five stars shows stars
			// 0 to 2 and hides 3 and 4; each star also gets the rarity's sprite.
			star.v.gameObject.SetActive(star.i < m_Unit.Card.rarity);
			//星の種類を変える
			star.v.spriteName = m_Unit.Card.GetRaritySpriteName();
		}

		if (m_FaceIcon != null)
		{
			IconUpdate();
		}
	}

	void IconUpdate()
	{
		// Returns early when this card's icon was already requested, so reopening with the same
		// card does not reload.
		if (m_iconCardId == m_Unit.Card.cardId) { return; }

		// The id is recorded before loading, so a failed load is retried only through the dialog
		// below, which clears m_iconCardId before calling IconUpdate again.
		m_iconCardId = m_Unit.Card.cardId;

		List<string> paths = new List<string>();
		// The request order fixes the indices read back in the callback: the image at paths[0] and
		// the mask at paths[1].
		paths.Add(m_Unit.Card.GetImagePath(m_ImageKind));
		paths.Add(m_Unit.Card.GetIconMaskPath());

		// Hidden until both textures arrive, so the previous card's face is not shown while the
		// new one loads.
		m_FaceIcon.gameObject.SetActive(false);

		Singleton<ResourceManager>.I.LoadAsyncRequest(paths, this,
			delegate(AssetsModel assets)
			{
				// Any error other than Default opens a Yes/No dialog. Yes clears the id and loads
				// again, and No moves to the Fatal scene.
				if(assets.Error != Constant.Server.ErrorAPI.Default)
				{
					Singleton<UIManager>.I.CommonUI.OpenDialog(
						Dialog.Type.YesNo,
						assets.Error,
						(Dialog.Result sel) => {
							if(sel == Dialog.Result.Yes)
							{
								m_iconCardId = 0;
								IconUpdate();
							}
							else
							{
								SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
							}
						}
					);
					return;
				}
				
				AssetModel iconImage = assets.results[paths[0]];
				// If either texture is missing, the icon stays hidden.
				if(iconImage == null) { return; }
				
				AssetModel maskImage = assets.results[paths[1]];
				if(maskImage == null) { return; }


				if (m_FaceIcon != null)
				{
					m_FaceIcon.Setup(iconImage.asset as Texture2D, maskImage.asset as Texture2D, 1);
					// These read m_Unit when the load finishes, not when it was requested.
					m_FaceIcon.SetBG(m_Unit.Card.WeaponType);
					m_FaceIcon.SetEvol((int)m_Unit.Card.evolveStep);
					m_FaceIcon.SetRare(m_Unit.Card.rarity);
					m_FaceIcon.SetElite(m_EliteRank);
					m_FaceIcon.gameObject.SetActive(true);
				}
			},
			true, false, true
		);
	}

	#region 再編成用演出

	/// <summary>
	/// Slides the weapon object to local y -160 over the given seconds, under the tween name that
	/// Open stops. Returns false when there is no weapon object, meaning nothing will move.
	/// </summary>
	public bool PlayChangUnitActing(float time)
	{
		if (null == m_WeaponObject)	{
			return false;
		}

		iTween.MoveTo(m_WeaponObject, iTween.Hash(
			"name",		"PlayChangUnitActing",
			"y",		-160.0f,
			"islocal",	true,
			"time",		time,
			"easetype",	iTween.EaseType.easeInOutQuad
		));

		return true;
	}
	#endregion

	#region TouchEvent

	/// <summary>
	/// Touch の有効無効をセット.
	/// </summary>
	public void SetTouchEnable(bool enable)
	{
		// With the collider off, the item no longer receives the touches that drive the handlers
		// below.
		m_Collider.enabled = enable;
	}

	public void SetColorEnable(bool enable)
	{
		// Tints the character white when enabled and grey when not; touch is left as it is.
		m_FaceIcon.SetCharaColor(enable ? Color.white : Color.gray);
	}

	/// <summary>
	/// Raises the button event.
	/// </summary>
	public void OnButton(GameObject buttonObj)
	{
		// Clicks are ignored during the tutorial, and also when the guild tutorial has ended but
		// the guild quest tutorial has not.
		if (Singleton<GlobalDataManager>.I.m_Tutorial.IsTutorial()) { return; }
		if (Singleton<GlobalDataManager>.I.m_Tutorial.IsGuildQuestEnd() == false && Singleton<GlobalDataManager>.I.m_Tutorial.IsGuildEnd()) { return; }

		// Fires only after a press armed m_IsCallEvent and no long press or release consumed it.
		// The finger guide is removed first, then all touch flags reset.
		if (m_IsCallEvent == true && m_OnClick != null)
		{
			Singleton<OutGameManager>.I.Menu.UIFingerDestroyFinger();	// パーティ編成画面は指があるので、それを消します。
			m_OnClick(this);
			m_IsPressing = false;
			m_IsDragging = false;
			m_IsCallEvent = false;
		}
	}
	
	/// <summary>
	/// Raises the press button event.
	/// </summary>
	public void OnPressButton(GameObject buttonObj)
	{
		if (Singleton<GlobalDataManager>.I.m_Tutorial.IsTutorial()) { return; }

		// Starts a new press: arms the callbacks and lets Update begin timing.
		m_IsPressing = true;
		m_IsDragging = false;
		m_IsCallEvent = true;
		if (m_OnPress != null)
		{
			m_OnPress(this);
		}
	}

	/// <summary>
	/// Raises the long press button event.
	/// </summary>
	public void OnLongPressButton()
	{
		if (Singleton<GlobalDataManager>.I.m_Tutorial.IsTutorial()) { return; }

		// Called from Update once the timer passes m_PressTimeMax. Clearing m_IsPressing resets
		// the timer, and clearing m_IsCallEvent keeps the following release and click from firing.
		if (m_IsCallEvent == true && m_OnLongPress != null)
		{
			m_OnLongPress(this);
			m_IsPressing = false;
			m_IsDragging = false;
			m_IsCallEvent = false;
		}
	}

	/// <summary>
	/// Raises the release button event.
	/// </summary>
	public void OnReleaseButton(GameObject buttonObj)
	{
		if (Singleton<GlobalDataManager>.I.m_Tutorial.IsTutorial()) { return; }

		if (m_IsCallEvent == true && m_OnRelease != null)
		{
			// Passes whether a drag-out happened during this press, so the receiver can tell a
			// drop from a plain release.
			m_OnRelease(m_IsDragging, this);
			m_IsPressing = false;
			m_IsDragging = false;
			m_IsCallEvent = false;
		}
	}
	
	/// <summary>
	/// Raises the drag out event.
	/// </summary>
	private void OnDragOut()
	{
		// Fires once per press. It ends the press, which stops the long-press timer, and marks
		// dragging, but leaves m_IsCallEvent set so the release still fires with true.
		if (m_IsPressing == true
			&& m_IsDragging == false
			&& m_OnDragOut != null)
		{
			m_OnDragOut(this);
			m_IsPressing = false;
			m_IsDragging = true;
		}
	}

	#endregion



	/// <summary>
	/// ソート種類から、現在の格が何かを表示する列挙型を返す
	/// </summary>
	public static ParamShowType SortTypeToShowType(ConfigModel.Param.SortTypeCharacter s)
	{
		// Date and Rare map to None, as does any unlisted value, so sorting by them shows no stat.
		switch (s)
		{
			case ConfigModel.Param.SortTypeCharacter.Date:      return ParamShowType.None;
			case ConfigModel.Param.SortTypeCharacter.Level:     return ParamShowType.Level;
			case ConfigModel.Param.SortTypeCharacter.HP:        return ParamShowType.HP;
			case ConfigModel.Param.SortTypeCharacter.SP:        return ParamShowType.SP;
			case ConfigModel.Param.SortTypeCharacter.ATK:       return ParamShowType.ATK;
			case ConfigModel.Param.SortTypeCharacter.DEF:       return ParamShowType.DEF;
			case ConfigModel.Param.SortTypeCharacter.HIT:       return ParamShowType.HIT;
			case ConfigModel.Param.SortTypeCharacter.Cost:      return ParamShowType.Cost;
			case ConfigModel.Param.SortTypeCharacter.Rare:      return ParamShowType.None;
			case ConfigModel.Param.SortTypeCharacter.Total:     return ParamShowType.Total;
            case ConfigModel.Param.SortTypeCharacter.Exceed:    return ParamShowType.Exceed;
            case ConfigModel.Param.SortTypeCharacter.Love:      return ParamShowType.Love;
        }
        return ParamShowType.None;
    }

    // クルセ関連のメソッド

    public void setCrusadeStatus()
    {
        // Matches the player's crusade card by userCardId against the shown unit's ucId; with no
        // match, the item stays as Open left it.
        CrusadeCardModel crusadeCard = Singleton<GlobalDataManager>.I.m_Player.crusadeCards.Find(c => c.userCardId == m_Unit.ucId);
        if( crusadeCard != null)
        {
            // A dead unit loses its gauges and touch, gets a grey face and shows the text Dead.
            if( crusadeCard.isDead == true)
            {
                if (m_HPSPObj != null)
                {
                    m_HPSPObj.SetActive(false);
                }
                collider.enabled = false;
                if (m_FaceIcon != null)
                {
                    m_FaceIcon.chara.color = Color.gray;
                }
                if (m_Label != null)
                {
                    m_Label.text = "Dead";
                }
            }
            else
            {
                collider.enabled = true;
                if ( m_HPSPObj != null)
                {
                    m_HPSPObj.SetActive(true);

                }
                // While the gauges are shown, the first rarity star is hidden.
                m_Starts[0].gameObject.SetActive(false);
                setHPSPBar(crusadeCard);
            }
        }
    }

    public void setHPSPBar(CrusadeCardModel card)
    {
        // Crusade hp and sp are divided by the skill-adjusted maxima and capped at 1. For example,
        // hp 450 of SkilledHP 600 gives 0.75, so the HP gauge is scaled to three quarters width.
        float HPRatio = (float) card.hp / (float) m_Unit.SkilledHP;
        float SPRatio = (float) card.sp / (float) m_Unit.SkilledSP;
        if( HPRatio > 1)
        {
            HPRatio = 1;
        }
        if( SPRatio > 1)
        {
            SPRatio = 1;
        }
        if( m_HPGauge != null)
        {
            m_HPGauge.transform.localScale = new Vector3(HPRatio, 1, 1);
        }
        if( m_SPGauge != null)
        {
            m_SPGauge.transform.localScale = new Vector3(SPRatio, 1, 1);
        }
    } 

}
