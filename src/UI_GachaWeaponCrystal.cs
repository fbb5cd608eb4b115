/*
 * Fills one weapon gacha's draw button from its info and, when pressed, hands that same info back
 * to the callback given to Setup. The texture, bottom sprite, enabled state and finger setters are
 * independent of Setup and of each other, so the gacha screen may call them in any order.
 */
using UnityEngine;
using System;

/// <summary>
/// One weapon gacha's draw button: description, crystal cost, draw count and the button image;
/// pressing it hands the gacha to the callback given to Setup.
/// </summary>
public class UI_GachaWeaponCrystal : UIController
{
	[SerializeField] private UISprite m_SpriteBG = null;
	[SerializeField] private UIButton m_ButtonExec = null;
	[SerializeField] private UITexture m_TextureButtonOverlay = null;
	[SerializeField] private UISprite m_SpriteBottom = null;
	[SerializeField] private UILabel m_LabelDescription = null;
	[SerializeField] private UILabel m_JewelNumText = null;
	[SerializeField] private UISprite m_SpriteRenzokuEleven = null;

	private GachaWeaponInfoModel.Param.Info m_GachaInfo;
	private Action<GachaWeaponInfoModel.Param.Info> m_OnButton;

	public float Height { get { return m_SpriteBG.height; } }

	public void Setup(GachaWeaponInfoModel.Param.Info info, Action<GachaWeaponInfoModel.Param.Info> onButton)
	{
		m_GachaInfo = info;
		m_OnButton = onButton;
		m_LabelDescription.text = info.description;
		m_JewelNumText.text = info.crystalNum.ToString();
		if (m_SpriteRenzokuEleven != null)
		{
			// The eleven-draw sprite shows only when info.num is exactly 11. The field may be left
			// unassigned, so it is null-checked.
			m_SpriteRenzokuEleven.gameObject.SetActive(info.num == 11);
		}
	}

	public void SetupButtonTexture(AssetModel asset)
	{
		// A null asset hides the overlay and leaves its old texture in place. A non-null asset
		// that is not a Texture2D sets the texture to null.
		m_TextureButtonOverlay.gameObject.SetActive(asset != null);
		if (asset != null)
		{
			m_TextureButtonOverlay.mainTexture = asset.asset as Texture2D;
		}
	}

	public void SetupSpriteBottom(bool isDisplay)
	{
		m_SpriteBottom.gameObject.SetActive(isDisplay);
	}

	public void SetButton(bool state)
	{
		m_ButtonExec.isEnabled = state;
	}

	public void CreateFinger()
	{
		// Points the finger at the execute button itself, with zero offset.
		CreateFinger(m_ButtonExec.gameObject, true, true, true, 0.0f, 0.0f);
	}

	private void OnButton(GameObject buttonObj)
	{
		// A press before Setup has given a callback does nothing.
		if (m_OnButton != null)
		{
			m_OnButton(m_GachaInfo);
		}
	}
}
