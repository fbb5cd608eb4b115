using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// A reward icon (town missions, crusade rewards): one item's picture or sprite with its count, or
/// a box of the given rarity standing for several items. When dialog info is set, a tap shows the
/// items in a dialog.
/// </summary>
public class UI_TownMissionIcon : UI_RewardIcon
{
	private string m_DialogTitle;
	private string m_DialogMessage;
	private List<GlobalDataManager.Item> m_DialogItems;
	private Action m_OnDialogClose;

	public void setIcon(GlobalDataManager.Item item, bool isShowNum)
	{
		string texturePath = null;
		string spriteName = null;
		switch (item.eType)
		{
			case GlobalDataManager.Item.Type.CHARA:
				texturePath = CardModel.Param.GetImagePath(CardModel.Param.ImageKind.Icon, item.id);
				break;
			case GlobalDataManager.Item.Type.WEAPON:
				texturePath = WeaponModel.GetImagePath(item.id);
				break;
			case GlobalDataManager.Item.Type.ITEM:
				texturePath = ItemModel.GetImagePath(item.id);
				break;
			case GlobalDataManager.Item.Type.GOLD:
				spriteName = "icn_gold";
				break;
			case GlobalDataManager.Item.Type.JEWEL:
				spriteName = "icn_crystal";
				break;
			case GlobalDataManager.Item.Type.SOUL:
				spriteName = "icn_soul";
				break;
			case GlobalDataManager.Item.Type.EXP:
				spriteName = "icn_exp";
				break;
			default:
				spriteName = "icn_ornament";
				break;
		}
		SetIcon(texturePath, spriteName, isShowNum, item.num);
	}

	/// <summary>
	/// A box of the given rarity, standing for several items.
	/// </summary>
	public void setSumIcon(int boxRarity)
	{
		SetSprite(string.Format("icn_box_{0:D2}", boxRarity));
		m_TextureIcon.gameObject.SetActive(false);
		m_LabelNum.gameObject.SetActive(false);
	}

	/// <summary>
	/// A tap then shows title, message and one line per item in a dialog; onClose after it.
	/// </summary>
	public void setDialogInfo(string title, string message, List<GlobalDataManager.Item> items, Action onClose)
	{
		m_DialogTitle = title;
		m_DialogMessage = message;
		m_DialogItems = items;
		m_OnDialogClose = onClose;
	}

	public void SetLabelColor(Color color)
	{
		m_LabelNum.color = color;
	}

	void OnClick()
	{
		if (m_DialogItems == null)
		{
			return;
		}
		List<string> lines = new List<string>();
		if (!string.IsNullOrEmpty(m_DialogTitle))
		{
			lines.Add(m_DialogTitle);
		}
		if (!string.IsNullOrEmpty(m_DialogMessage))
		{
			lines.Add(m_DialogMessage);
		}
		foreach (GlobalDataManager.Item item in m_DialogItems)
		{
			lines.Add(item.eType + " " + item.id + " x" + item.num);
		}
		Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, string.Join("\n", lines.ToArray()), (r) =>
		{
			if (m_OnDialogClose != null)
			{
				m_OnDialogClose();
			}
		}, false);
	}
}
