/*
 * Request stores one building by ubId; result returns the user status, the affected parameters and
 * the updated cards, each starting non-null, the same shape as TownMoveModel's result.
 */
using System.Collections.Generic;

// 保管モデル
public class TownStorageModel : BaseModel
{
	// リクエスト
	public class RequestStorageBuilding
	{
		public static string path = "ajax/city/keep";
		public int	ubId;				// 保管する建設物データ
	}

	public class Param
	{
		public	UserStatusModel.Param	userStatus	= new UserStatusModel.Param();		// ユーザステータス
		public	UserStatusModel.AddParameter	addParameter	= new UserStatusModel.AddParameter();		// 影響を与えたパラメータ
		public	List<CardModel.Param>	cards	= new List<CardModel.Param>();			// 更新した影響を受けたキャラクターのモデルデータ
	}

	public Param result = new Param();
}
