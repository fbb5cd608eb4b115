/*
 * Request sends an id; the response Param reports the aether added.
 */
using UnityEngine;

// エーテルを貰う
public class TownGetAetherModel : BaseModel
{
	// リクエスト
	public class RequestGetGold
	{
		public static string path = "ajax/city/aether";
		public int	id;			// cityDataId
	}

	public class Param
	{
		public int	addAether;			// エーテル追加分
	}
	public Param result = new Param();
}
