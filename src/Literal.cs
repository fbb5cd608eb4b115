/// <summary>
/// 定数
/// </summary>
public static class Literal
{
	/// <summary>
	/// 建物の種類 (BuildingModel.Param.category, as Refer.BuildingCategory). A house is a shop: it
	/// makes sales (gold).
	/// </summary>
	public enum BUILD_CATEGORY
	{
		SHOP = (int)Refer.BuildingCategory.House,
	}
}
