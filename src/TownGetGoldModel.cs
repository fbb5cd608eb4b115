/*
 * Collects sales for one building by ubId; result returns the user status and the money added.
 */
using UnityEngine;

// 売上を受け取るモデル
public class TownGetGoldModel : BaseModel
{
	// リクエスト
	public class RequestGetGold
	{
		public static string path = "ajax/city/money";
		public int	ubId;			// 建物の商売中ID
	}

	public class Param
	{
		public		UserStatusModel.Param userStatus;	// ユーザステータス
		public		int			addMoney;				// 增やしたお金
	}

	public Param result = new Param();
}
