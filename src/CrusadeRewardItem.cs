using System.Collections.Generic;

/// <summary>
/// A crusade reward reached at a floor or point count: its items, shown as one box of the given
/// rarity when there are several.
/// </summary>
[System.Serializable]
public class CrusadeRewardItem
{
	/// <summary>必要な階層 / ポイント</summary>
	public int targetNum;
	/// <summary>まとめ表示の箱のレアリティ (0: 箱なし)</summary>
	public int boxRarity;
	public List<GlobalDataManager.Item> items = new List<GlobalDataManager.Item>();
}
