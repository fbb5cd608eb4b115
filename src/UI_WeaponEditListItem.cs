using UnityEngine;
using System;

/// <summary>
/// One weapon in a weapon list: its picture, rarity and the value the list sorts by, with marks
/// for equipped, favourite, exchanged and selected, and a dimming overlay. A tap calls m_OnClick,
/// or m_OnClickDisable when the weapon was opened as not selectable.
/// </summary>
public class UI_WeaponEditListItem : MonoBehaviour
{
	/// <summary>
	/// Which value the info label shows.
	/// </summary>
	public enum InfoType
	{
		None,
		Lv,
		AtkParam,
		DefParam,
		HitParam,
		Price,
	}

	[SerializeField] private UITexture m_TextureWeapon;
	[SerializeField] private UISprite m_SpriteRarity;
	[SerializeField] private UILabel m_LabelInfo;
	[SerializeField] private GameObject m_Equiped;
	[SerializeField] private GameObject m_Favorite;
	[SerializeField] private GameObject m_Exchanged;
	[SerializeField] private GameObject m_Select;
	[SerializeField] private GameObject m_Overlay;

	public WeaponModel.Param m_Weapon;
	public UnitModel.Param m_EquipedUnit;
	public Action<UI_WeaponEditListItem> m_OnClick;
	public Action<UI_WeaponEditListItem> m_OnClickDisable;

	private bool m_IsEnable = true;
	private string m_LoadedPath;
	private bool m_IsLoading;

	/// <summary>
	/// Shows weapon (an id of 0 or less is an empty slot); with isEnable false a tap goes to
	/// m_OnClickDisable.
	/// </summary>
	public void Open(WeaponModel.Param weapon, bool isEnable)
	{
		m_Weapon = weapon;
		m_IsEnable = isEnable;
		bool exists = weapon.weaponId > 0;
		m_TextureWeapon.gameObject.SetActive(false);
		m_SpriteRarity.gameObject.SetActive(exists);
		m_SpriteRarity.spriteName = string.Format("icn_raritystar_{0:D2}", weapon.rar);
		m_LabelInfo.text = string.Empty;
		m_Favorite.SetActive(exists && weapon.favorite);
		m_Equiped.SetActive(false);
		m_Exchanged.SetActive(false);
		m_Select.SetActive(false);
		m_Overlay.SetActive(!isEnable);
	}

	public void PutLabel(InfoType type)
	{
		switch (type)
		{
			case InfoType.Lv:
				m_LabelInfo.text = "Lv" + m_Weapon.level;
				break;
			case InfoType.AtkParam:
				m_LabelInfo.text = m_Weapon.atk.ToString();
				break;
			case InfoType.DefParam:
				m_LabelInfo.text = m_Weapon.def.ToString();
				break;
			case InfoType.HitParam:
				m_LabelInfo.text = m_Weapon.hit.ToString();
				break;
			case InfoType.Price:
				m_LabelInfo.text = m_Weapon.sMoney.ToString("#,0");
				break;
			default:
				m_LabelInfo.text = string.Empty;
				break;
		}
	}

	/// <summary>
	/// Loads the weapon's picture (nothing for an empty slot); IsFinishLoading tells when it is in.
	/// </summary>
	public void LoadWeaponObject()
	{
		UnloadWeaponObject();
		if (m_Weapon == null || m_Weapon.weaponId <= 0)
		{
			return;
		}
		string path = WeaponModel.GetImagePath(m_Weapon.weaponId);
		m_LoadedPath = path;
		m_IsLoading = true;
		Singleton<ResourceManager>.I.LoadAsyncRequest(path, this, (asset) =>
		{
			// A later load or unload may have replaced this one.
			if (m_LoadedPath != path || m_TextureWeapon == null)
			{
				return;
			}
			m_IsLoading = false;
			m_TextureWeapon.gameObject.SetActive(true);
			m_TextureWeapon.mainTexture = asset.asset as Texture2D;
		}, false, false, false);
	}

	public bool IsFinishLoading()
	{
		return !m_IsLoading;
	}

	public void UnloadWeaponObject()
	{
		if (m_LoadedPath != null)
		{
			Singleton<ResourceManager>.I.Unload(m_LoadedPath, this);
			m_LoadedPath = null;
		}
		m_IsLoading = false;
		m_TextureWeapon.mainTexture = null;
		m_TextureWeapon.gameObject.SetActive(false);
	}

	public void SetEquiped(bool isEquiped, UnitModel.Param unit)
	{
		m_EquipedUnit = unit;
		m_Equiped.SetActive(isEquiped);
	}

	public void SetOverlay(bool isOverlay)
	{
		m_Overlay.SetActive(isOverlay);
	}

	public void SetExchanged(bool isExchanged)
	{
		m_Exchanged.SetActive(isExchanged);
	}

	public void SetFavorite(bool isFavorite)
	{
		m_Favorite.SetActive(isFavorite);
	}

	public void OnSelect(bool isSelect)
	{
		m_Select.SetActive(isSelect);
	}

	void OnClick()
	{
		if (m_Weapon == null || m_Weapon.weaponId <= 0)
		{
			return;
		}
		Action<UI_WeaponEditListItem> onClick = m_IsEnable ? m_OnClick : m_OnClickDisable;
		if (onClick != null)
		{
			onClick(this);
		}
	}
}
