/*
 * Bulk form of collecting sales: the request takes a ubIds list that starts empty, and the result
 * returns only the user status.
 */
using System.Collections.Generic;

// 複数の売上を受け取るモデル
public class TownGetGoldsModel : BaseModel
{
	// リクエスト
	public class RequestGetGolds
	{
		public static string path = "ajax/city/bulkmoneys";
		public List<int>	ubIds = new List<int>();
	}

	public class Param
	{
		public		UserStatusModel.Param userStatus;	// ユーザステータス
	}

	public Param result = new Param();
}
