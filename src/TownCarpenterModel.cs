/*
 * Request sends the current carpenter and crystal counts; result returns the new carpenter count,
 * crystals and crystalForCarpenter.
 */
using UnityEngine;

// 大工追加モデル
public class TownCarpenterModel : BaseModel
{
	// リクエスト
	public class RequestAddCarpenter
	{
		public static string path = "ajax/city/carpenter";
		public int	nowCarpenterNum;	// 所持大工数
		public int	nowCrystal;			// 現在のクリスタル数
	}

	public class Param
	{
		public int	carpenterNum;			// 大工数
		public int	crystal;				// クリスタル数
		public int	crystalForCarpenter;	// 次の大工マスタデータ
	}
	public Param result = new Param();
}
