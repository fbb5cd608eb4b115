/// <summary>
/// 購入が可能かどうかを 調べるために、webAPIを叩くためのデータ
/// </summary>
using UnityEngine;

public class UserCanPurchaseModel : BaseModel
{
	/// <summary>
	/// Relative endpoint path; Param below has no fields, so a response carries nothing into
	/// result.
	/// </summary>
	public static string URL = "ajax/gold/canpurchase";

	public class Param
	{
	}

	//実データ
	public Param result = new Param();
}

public class UserCanPurchaseSendParam
{
	//商品ID
	public string productId = null;
	public string safetyLockPassword = null;
}
