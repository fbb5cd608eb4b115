/*
 * Shows the results of a multi-weapon draw as a row of icons, one per weapon, with a badge and
 * crystal cost taken from the owner's last draw info. Open fills the icons, the badge and the
 * crystal count, then fades in. Clicking an icon hides the list and buttons and opens a
 * UI_GachaWeaponResult as a child for that weapon. The child's completion callback restores the
 * list and buttons and destroys it, and m_WeaponResult keeps at most one such detail view alive.
 * The back and retry handlers pass false or true to the callback given to Open.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class UI_GachaWeaponResultMulti : MonoBehaviour
{
	[Serializable]
	public class GachaWeaponResultInfo
	{
		[SerializeField]
		public UI_WeaponEditListItem m_Icon;
	}

	/// <summary>
	/// One displayed digit and its shadow. Setting Num picks sprites named from the digit, so 7
	/// gives txt_7 and txt_7_shadow, and Enable shows or hides both sprites.
	/// </summary>
	[Serializable]
	public class DigitSprite
	{
		[SerializeField]
		public UISprite m_Sprite;

		[SerializeField]
		public UISprite m_SpriteShadow;

		private int num;

		private bool enable;

		public int Num
		{
			get
			{
				return num;
			}
			set
			{
				num = value;
				if (m_Sprite != null)
				{
					m_Sprite.spriteName = string.Format("txt_{0}", num);
				}
				if (m_SpriteShadow != null)
				{
					m_SpriteShadow.spriteName = string.Format("txt_{0}_shadow", num);
				}
			}
		}

		public bool Enable
		{
			get
			{
				return enable;
			}
			set
			{
				enable = value;
				if (m_Sprite != null)
				{
					m_Sprite.gameObject.SetActive(enable);
				}
				if (m_SpriteShadow != null)
				{
					m_SpriteShadow.gameObject.SetActive(enable);
				}
			}
		}
	}

	[Serializable]
	public class NumSprite
	{
		[SerializeField]
		public List<DigitSprite> digitList;

		private int num;

		public int Num
		{
			get
			{
				return num;
			}
			// digitList holds digits from least significant at index 0. Index 0 always shows, so a
			// value of 0 displays a single 0, and later indices hide once the remaining value
			// reaches 0. For example, 305 across four digits shows 5, 0 and 3 and hides the
			// fourth. Digits beyond the list's length are dropped.
			set
			{
				num = value;
				if (digitList != null)
				{
					int rest = this.num;
					for (int i = 0; i < digitList.Count; i++)
					{
						if (i != 0 && rest == 0)
						{
							digitList[i].Enable = false;
						}
						else
						{
							int digit = rest % 10;
							digitList[i].Enable = true;
							digitList[i].Num = digit;
							rest /= 10;
						}
					}
				}
			}
		}
	}

	[SerializeField]
	private List<GachaWeaponResultInfo> m_GachaWeaponResultInfoList;

	[SerializeField]
	public UIButton m_ButtonBack;

	[SerializeField]
	public UIButton m_ButtonOnceMore;

	[SerializeField]
	public GameObject m_WeaponListRoot;

	[SerializeField]
	public GameObject m_ButtonRoot;

	[SerializeField]
	private UISprite m_SpriteRenzoku;

	[SerializeField]
	private UILabel m_LabelCrystalNum;

	[SerializeField]
	private NumSprite m_NumJewel;

	/// <summary>
	/// Set by Open and called by the back and retry handlers.
	/// </summary>
	private Action<bool> completeCallback;

	/// <summary>
	/// The detail view currently open, or null; CloseGachaWeaponResult and the view's own callback
	/// both destroy it and clear this field.
	/// </summary>
	private UI_GachaWeaponResult m_WeaponResult;

	public UI_Gacha Owner
	{
		get;
		set;
	}

	/// <summary>
	/// Runs synchronously, unlike the single-result Open; the input block raised at its start is
	/// cleared at its end.
	/// </summary>
	public void Open(List<WeaponModel.Param> weapons, Action<bool> onComplete)
	{
		Singleton<UIManager>.I.CommonUI.FrontalCollider = true;
		completeCallback = onComplete;
		CreateWeaponList(weapons);
		SetupButtonSprite();
		RefreshCrystalNum();
		Singleton<SoundManager>.I.Play(SoundManager.BGM.Menu, true, null, false);
		float time = 0.3f;
		Singleton<TransitionManager>.I.FadeIn(0f, time, null, null);
		Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
	}

	/// <summary>
	/// Slots with no matching weapon are hidden, so weapons beyond the slot count are not shown.
	/// The click handler captures the loop's own weapon local, so each icon opens its own weapon.
	/// </summary>
	private void CreateWeaponList(List<WeaponModel.Param> weapons)
	{
		if (m_GachaWeaponResultInfoList == null)
		{
			return;
		}
		foreach (var item in m_GachaWeaponResultInfoList.Select((GachaWeaponResultInfo v, int i) => new { v, i }))
		{
			int i = item.i;
			GachaWeaponResultInfo v = item.v;
			if (weapons.Count <= i)
			{
				v.m_Icon.gameObject.SetActive(false);
				continue;
			}
			v.m_Icon.gameObject.SetActive(true);
			WeaponModel.Param weapon = weapons[i];
			UI_WeaponEditListItem m_Icon = v.m_Icon;
			if (m_Icon != null)
			{
				m_Icon.Open(weapon, true);
				m_Icon.SetEquiped(false, null);
				m_Icon.LoadWeaponObject();
				m_Icon.m_OnClick = delegate(UI_WeaponEditListItem Item)
				{
					OpenGachaWeaponResult(weapon);
				};
			}
		}
		// More than five weapons keep the root at the origin; five or fewer shift it 160 along x.
		if (m_WeaponListRoot != null)
		{
			if (weapons.Count > 5)
			{
				m_WeaponListRoot.transform.localPosition = Vector3.zero;
			}
			else
			{
				m_WeaponListRoot.transform.localPosition = new Vector3(160f, 0f, 0f);
			}
		}
	}

	/// <summary>
	/// Any earlier detail view is destroyed first, and the prefab path depends on
	/// IsEnableWeaponSkill. ButtonEnable is cleared before Open so the view shows its short base
	/// instead of the crystal count. isPresent and doNotify are false, so no dialog appears.
	/// </summary>
	private void OpenGachaWeaponResult(WeaponModel.Param weapon)
	{
		CloseGachaWeaponResult();
		if (m_ButtonRoot != null)
		{
			m_ButtonRoot.gameObject.SetActive(false);
		}
		if (m_WeaponListRoot != null)
		{
			m_WeaponListRoot.gameObject.SetActive(false);
		}
		string path = (!Singleton<GlobalDataManager>.I.m_Player.IsEnableWeaponSkill) ? "UI/Prefabs/Gacha/UI_GachaWeaponResult" : "UI/Prefabs/Gacha/UI_GachaWeaponResult_v2";
		GameObject gameObject = UnityEngine.Object.Instantiate(Resources.Load(path)) as GameObject;
		gameObject.transform.parent = base.transform;
		gameObject.transform.localPosition = Vector3.zero;
		gameObject.transform.localScale = Vector3.one;
		gameObject.transform.localRotation = Quaternion.identity;
		UI_GachaWeaponResult weaponResult = gameObject.GetComponent<UI_GachaWeaponResult>();
		weaponResult.Owner = Owner;
		weaponResult.ButtonEnable = false;
		// Runs when the detail view's back or retry handler fires; either way it restores the list
		// and buttons and destroys the view.
		weaponResult.Open(weapon, false, false, delegate(bool ret)
		{
			if (m_ButtonRoot != null)
			{
				m_ButtonRoot.gameObject.SetActive(true);
			}
			if (m_WeaponListRoot != null)
			{
				m_WeaponListRoot.gameObject.SetActive(true);
			}
			UnityEngine.Object.Destroy(m_WeaponResult.gameObject);
			m_WeaponResult = null;
		});
		m_WeaponResult = weaponResult;
	}

	private void CloseGachaWeaponResult()
	{
		if (m_WeaponResult != null)
		{
			UnityEngine.Object.Destroy(m_WeaponResult.gameObject);
		}
		m_WeaponResult = null;
	}

	/// <summary>
	/// Does nothing when the owner has no last draw info. A num of 5 or 11 picks a badge sprite and
	/// resizes it with MakePixelPerfect; any other value hides the badge.
	/// </summary>
	private void SetupButtonSprite()
	{
		GachaWeaponInfoModel.Param.Info info = Owner.LastWeaponGachaInfo;
		if (info != null)
		{
			if (m_SpriteRenzoku != null)
			{
				m_SpriteRenzoku.gameObject.SetActive(true);
				switch (info.num)
				{
				case 5:
					m_SpriteRenzoku.spriteName = "gacha_icn_5ren";
					m_SpriteRenzoku.MakePixelPerfect();
					break;
				case 11:
					m_SpriteRenzoku.spriteName = "gacha_icn_10ren";
					m_SpriteRenzoku.MakePixelPerfect();
					break;
				default:
					m_SpriteRenzoku.gameObject.SetActive(false);
					break;
				}
			}
			if (m_NumJewel != null)
			{
				m_NumJewel.Num = info.crystalNum;
			}
		}
	}

	private void Start()
	{
	}

	private void Update()
	{
	}

	/// <summary>
	/// Same crystal text as the single-result view, built from the player's current count.
	/// </summary>
	public void RefreshCrystalNum()
	{
		m_LabelCrystalNum.text = string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.GACHA_HOLD_CRYSTAL), Singleton<GlobalDataManager>.I.m_Player.status.crystal);
	}

	private void OnButtonGacha()
	{
		if (completeCallback != null)
		{
			completeCallback(true);
		}
	}

	private void OnButtonBack()
	{
		if (completeCallback != null)
		{
			completeCallback(false);
		}
	}
}
