/*
 * Declares a request that pairs a static URL with a serial id and code, and a result whose Param
 * holds the response message string.
 */
using UnityEngine;

// シリアル入力
public class SerialInputModel : BaseModel
{
	#region get
	//------------------------------------------
	// リクエスト
	//------------------------------------------
	public class Request
	{
		public static string URL = "ajax/serial/input";
		public int	id;			// シリアルID
		public string code;		// コード
	}
	#endregion

	#region set
	public Param result = new Param();
	#endregion
	//------------------------------------------
	// レスポンス
	//------------------------------------------
	public class Param
	{
		public string message;	// メッセージ
	}
}
