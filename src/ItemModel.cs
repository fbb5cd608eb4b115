/// <summary>
/// An item (rune, material) as held in the player's stock or given as a reward.
/// </summary>
public class ItemModel : BaseModel
{
	const string ImagePath = "Item/Textures/icn_item_{0:D8}.png";
	const string ModelPath = "Item/Prefabs/item_{0:D8}.prefab";

	public static string GetImagePath( int iId )
	{
		return string.Format( ImagePath, iId );
	}

	public static string GetModelPath( int iId )
	{
		return string.Format( ModelPath, iId );
	}

	[System.Serializable]
	public class Param
	{
		/// <summary>アイテムID</summary>
		public int iId;
		/// <summary>所持数</summary>
		public int num;
	}
}
