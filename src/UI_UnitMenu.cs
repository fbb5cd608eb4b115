/*
 * Shows a menu for one unit, with name, weapon and level labels, a preview list item, and buttons
 * for weapon change, the soul board, join and leave. Open fills the labels and rebuilds the
 * preview only when the unit's ucId differs from the one shown. It then sets button visibility
 * from tutorial progress and their enabled state from its flags. Presses arrive through OnButton,
 * OnButtonJoin and OnButtonLeave and are forwarded to the public callbacks; join and leave also
 * raise m_OnClose afterwards.
 */
using UnityEngine;

public class UI_UnitMenu : MonoBehaviour
{
	#region DefineUI

	[SerializeField]
	private GameObject m_ParentUnitListItem = null;

	[SerializeField]
	private UILabel m_NameLabel = null;

	[SerializeField]
	private UILabel m_WeaponLabel = null;

	[SerializeField]
	private UILabel m_LvLabel = null;

	[SerializeField]
	public UIButton m_ButtonChangeWeapon = null;

	[SerializeField]
	public UIButton m_ButtonSoulBoard = null;

	[SerializeField]
	public UIButton m_ButtonJoin = null;

	[SerializeField]
	public UIButton m_ButtonLeave = null;

	#endregion

	#region Delegate

	/// <summary>
	/// 武器変更ボタンが押された
	/// </summary>
	public System.Action<UI_UnitMenu> m_OnClickWeaponChange = null;

	/// <summary>
	/// 魂の碑を表示するボタンが押された
	/// </summary>
	public System.Action<UI_UnitMenu> m_OnClickShowEnhanceTree = null;

	/// <summary>
	/// ユニットを加えるボタンが押された
	/// </summary>
	public System.Action<UI_UnitMenu> m_OnClickButtonJoin = null;

	/// <summary>
	/// ユニットを外すボタンが押された
	/// </summary>
	public System.Action<UI_UnitMenu> m_OnClickButtonLeave = null;

	/// <summary>
	/// メニュー閉じるボタンが押された
	/// </summary>
	public System.Action<UI_UnitMenu> m_OnClose = null;

	#endregion

	#region Data

	/// <summary>
	/// インスペクタで表示するユニットの情報
	/// </summary>
	public UnitModel.Param m_Unit = null;

	/// <summary>
	/// ユニットを画面に表示するためのクラス（ダミー）
	/// </summary>
	private UI_UnitListItem m_UnitListItem = null;

	#endregion

	/// <summary>
	/// ユニットメニュー表示処理
	/// </summary>
	public void Open(UnitModel.Param unit, bool enableJoin, bool enableLeave, bool disableButton = false, bool diableSoul = false)
	{
		m_Unit = unit;

		// 名前
		m_NameLabel.text = m_Unit.Name;

		// 武器名前
		m_WeaponLabel.text = m_Unit.Weapon.name;

		// 現在のレベルを表示
		m_LvLabel.text = m_Unit.Level.ToString();


		// ユニットを画面に表示している場合
		if ((m_UnitListItem == null) || (m_UnitListItem.m_Unit.ucId != m_Unit.ucId))
		{
			// A different unit replaces the preview: the old item's object is destroyed before a
			// fresh one is loaded from Resources and parented under m_ParentUnitListItem.
			if (m_UnitListItem != null)
			{
				// 削除
				Destroy(m_UnitListItem.gameObject);
				m_UnitListItem = null;
			}

			// 生成
			GameObject resource = Resources.Load("UI/Prefabs/UI_UnitListItem") as GameObject;
			GameObject obj = Instantiate(resource) as GameObject;
			obj.transform.parent = m_ParentUnitListItem.transform;
			// Scale and position are reset after parenting, so the item sits at the parent's
			// origin at unit scale.
			obj.transform.localScale = Vector3.one;
			obj.transform.localPosition = Vector3.zero;
			m_UnitListItem = obj.GetComponent<UI_UnitListItem>();
			// None shows no stats and false hides the equip mark; clicking the preview opens the
			// unit detail screen.
			m_UnitListItem.Open(m_Unit, UI_UnitListItem.ParamShowType.None, false, 0);
			m_UnitListItem.m_OnClick = (UI_UnitListItem item) => {
				Singleton<OutGameManager>.I.Menu.OpenUnitDetail(item.m_Unit, null);
			};
		}

		// 押下時に装備変更したりする
		m_ButtonChangeWeapon.gameObject.SetActive(Singleton<GlobalDataManager>.I.m_Tutorial.IsEnableInnWeaponChange());
		m_ButtonSoulBoard.gameObject.SetActive(Singleton<GlobalDataManager>.I.m_Tutorial.IsEnableInnUnitEnhance());
		// All four buttons are re-enabled first, because an earlier Open may have disabled some of
		// them; join and leave then follow the caller's flags.
		EnableButtons();
		EnableButton(m_ButtonJoin, enableJoin);
		EnableButton(m_ButtonLeave, enableLeave);

		// チュートリアル中は特定の場合は不許可
		if (disableButton)
		{
			// With disableButton set, diableSoul keeps weapon change enabled and disables only the
			// soul board; otherwise both are disabled. Join and leave keep the states set above.
			if (diableSoul)
			{
				// 魔石変更は許可する
				EnableButton(m_ButtonChangeWeapon, true);
				DisableSoulButtons();
			}
			else
			{
				DisableButtons();
			}
		}
	}

	/// <summary>
	/// ボタン有効
	/// </summary>
	private void EnableButtons()
	{
		EnableButton(m_ButtonChangeWeapon, true);
		EnableButton(m_ButtonSoulBoard, true);
		EnableButton(m_ButtonJoin, true);
		EnableButton(m_ButtonLeave, true);
	}

	/// <summary>
	/// 装備変更、魂の碑ボタンを無効にする
	/// </summary>
	private void DisableButtons()
	{
		EnableButton(m_ButtonChangeWeapon, false);
		EnableButton(m_ButtonSoulBoard, false);
	}
	
	/// <summary>
	/// 魂の碑ボタンを無効にする
	/// </summary>
	private void DisableSoulButtons()
	{
		EnableButton(m_ButtonSoulBoard, false);
	}

	/// <summary>
	/// ボタンの描画と画像
	/// </summary>
	private void EnableButton(UIButton button, bool enable)
	{
		// Sets the enabled state and tints every child sprite with the button's default or
		// disabled colour to match.
		button.isEnabled = enable;

		// ボタンに含まれるスプライトの描画を変更
		foreach (UISprite sprite in button.GetComponentsInChildren<UISprite>())
		{
			sprite.color = enable ? button.defaultColor : button.disabledColor;
		}
	}

	/// <summary>
	/// ボタンが押された
	/// </summary>
	private void OnButton(GameObject buttonObj)
	{
		// Dispatch is by the pressed object's name, so a button whose name matches no case is
		// ignored.
		switch (buttonObj.name)
		{
			// 武器変更ボタン
			case "Button Weapon Change":
				if (m_OnClickWeaponChange != null)
				{
					m_OnClickWeaponChange(this);
				}
				break;

			// 魂の碑を表示する
			case "Button Show Enhance Tree":
				if (m_OnClickShowEnhanceTree != null)
				{
					m_OnClickShowEnhanceTree(this);
				}
				break;

			// 閉じる
			case "Button Close":
				if (m_OnClose != null)
				{
					m_OnClose(this);
				}
				break;

			default:
				break;
		}
	}

	/// <summary>
	/// ユニットを加えるボタンが押された
	/// </summary>
	private void OnButtonJoin(GameObject buttonObj)
	{
		if (m_OnClickButtonJoin != null)
		{
			m_OnClickButtonJoin(this);
		}

		// The join callback runs before m_OnClose, so it still sees this menu's unit.
		if (m_OnClose != null)
		{
			m_OnClose(this);
		}
	}

	/// <summary>
	/// ユニットを外すボタンが押された
	/// </summary>
	private void OnButtonLeave(GameObject buttonObj)
	{
		if (m_OnClickButtonLeave != null)
		{
			m_OnClickButtonLeave(this);
		}

		if (m_OnClose != null)
		{
			m_OnClose(this);
		}
	}
}
