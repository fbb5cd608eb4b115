/// <summary>
/// Result of a weapon gacha. The last presentCnt weapons went to the presents (stock full); the
/// others are in stock.
/// </summary>
public class GachaWeaponExeModel : BaseModel
{
	[System.Serializable]
	public class Param : DeckAllListModel.Param
	{
		/// <summary>残りクリスタル</summary>
		public int crystal;
		public int presentNum;
		/// <summary>プレゼントに送られた数</summary>
		public int presentCnt;
	}

	public Param result = new Param();

	public static string URL = "ajax/gacha/weaponexe";
	public static string MAP_URL = "ajax/gacha/mapweaponexe";
}
