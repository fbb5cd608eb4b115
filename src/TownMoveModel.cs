/*
 * Request moves one building, given by ubId, to a new posX and posZ; result returns the user
 * status, the affected parameters and the card list, each starting non-null.
 */
using System.Collections.Generic;

// 配置場所変更モデル
public class TownMoveModel : BaseModel
{
	// リクエスト
	public class RequestMoveBuilding
	{
		public static string path = "ajax/city/move";
		public int	ubId;				// 保管する建設物データ
		public int	posX;				// 移動先の座標
		public int	posZ;				// 移動先の座標
	}

	public class Param
	{
		public	UserStatusModel.Param	userStatus	= new UserStatusModel.Param();		// ユーザステータス
		public	UserStatusModel.AddParameter	addParameter	= new UserStatusModel.AddParameter();		// 影響を与えたパラメータ
		public	List<CardModel.Param>	cards	= new List<CardModel.Param>();			// 更新した影響を受けたキャラクターのモデルデータ
	}

	public Param result = new Param();
}
