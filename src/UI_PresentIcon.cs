using UnityEngine;

/// <summary>
/// The icon of a reward (present): a card, weapon, item or building picture, or the gold, crystal,
/// soul and elite point sprites, with the count.
/// </summary>
public class UI_PresentIcon : UI_RewardIcon
{
	/// <summary>
	/// What the icon shows: the kind, the id (card, weapon or item id) and, for a building, its
	/// model id.
	/// </summary>
	public class IconInfo
	{
		public PresentModel.Param.TypeIndex type;
		public int id;
		public string idString = string.Empty;
	}

	public static IconInfo ToIconInfo(QuestCompleteModel.SubMissionReward.ClearIds.Info info)
	{
		QuestCompleteModel.RewardTypeIndex rewardType = (QuestCompleteModel.RewardTypeIndex)info.rewardType;
		// The two numberings agree up to Sum; Elite has its own number in each.
		PresentModel.Param.TypeIndex type = rewardType == QuestCompleteModel.RewardTypeIndex.Elite ? PresentModel.Param.TypeIndex.Elite : (PresentModel.Param.TypeIndex)info.rewardType;
		return Create(type, info.rewardId);
	}

	public static IconInfo ToIconInfo(CardModel.Param card)
	{
		return Create(PresentModel.Param.TypeIndex.Card, card.cardId);
	}

	public static IconInfo ToIconInfo(WeaponModel.Param weapon)
	{
		return Create(PresentModel.Param.TypeIndex.Weapon, weapon.weaponId);
	}

	public static IconInfo ToIconInfo(ItemModel.Param item)
	{
		return Create(PresentModel.Param.TypeIndex.Item, item.iId);
	}

	public static IconInfo CreateGoldIconInfo()
	{
		return Create(PresentModel.Param.TypeIndex.Gold, 0);
	}

	public static IconInfo CreateCrystalIconInfo()
	{
		return Create(PresentModel.Param.TypeIndex.Crystal, 0);
	}

	public static IconInfo CreateSoulIconInfo()
	{
		return Create(PresentModel.Param.TypeIndex.Soul, 0);
	}

	public static IconInfo CreateEliteIconInfo()
	{
		return Create(PresentModel.Param.TypeIndex.Elite, 0);
	}

	public static IconInfo CreateBuildingIconInfo()
	{
		return Create(PresentModel.Param.TypeIndex.Building, 0);
	}

	private static IconInfo Create(PresentModel.Param.TypeIndex type, int id)
	{
		IconInfo info = new IconInfo();
		info.type = type;
		info.id = id;
		return info;
	}

	/// <summary>
	/// Shows info; num above 0 is shown as the count.
	/// </summary>
	public void SetPresent(IconInfo info, int num)
	{
		string texturePath = null;
		string spriteName = null;
		switch (info.type)
		{
			case PresentModel.Param.TypeIndex.Card:
				texturePath = CardModel.Param.GetImagePath(CardModel.Param.ImageKind.Icon, info.id);
				break;
			case PresentModel.Param.TypeIndex.Weapon:
				texturePath = WeaponModel.GetImagePath(info.id);
				break;
			case PresentModel.Param.TypeIndex.Item:
				texturePath = ItemModel.GetImagePath(info.id);
				break;
			case PresentModel.Param.TypeIndex.Building:
				texturePath = BuildingModel.BuildingInfo.GetImagePath(info.idString);
				break;
			case PresentModel.Param.TypeIndex.Gold:
				spriteName = "icn_gold";
				break;
			case PresentModel.Param.TypeIndex.Crystal:
				spriteName = "icn_crystal";
				break;
			case PresentModel.Param.TypeIndex.Soul:
			case PresentModel.Param.TypeIndex.Eather:
				spriteName = "icn_soul";
				break;
			case PresentModel.Param.TypeIndex.Elite:
				spriteName = "icn_elite";
				break;
		}
		SetIcon(texturePath, spriteName, num > 0, num);
	}
}
