/*
 * Pairs a cancel request, a static path plus ubId, with a result giving user status and money
 * added back.
 */
using UnityEngine;

// 建設キャンセルモデル
public class TownCancelModel : BaseModel
{
	// リクエスト
	public class RequestCancel
	{
		public static string path = "ajax/city/cancel";
		public int	ubId;			// 建設中の建物ユーザーID
	}

	public class Param
	{
		public		UserStatusModel.Param userStatus;	// ユーザステータス
		public		int			addMoney;				// キャンセルで増えたお金
	}

	public Param result = new Param();
}
