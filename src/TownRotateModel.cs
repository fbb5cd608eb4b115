/*
 * Request carries two int lists, ubId and rotation, both starting empty; result holds an int
 * success field.
 */
using System.Collections.Generic;

// 配置場所変更モデル
public class TownRotateModel : BaseModel
{
	// リクエスト
	public class Request
	{
		public static string path = "ajax/city/setrotation";
		public List<int>	ubId = new List<int>();				// 保管する建設物データ
		public List<int>	rotation = new List<int>();			// 回転方向
	}

	public class Param
	{
		public	int success;
	}
	public Param result = new Param();
}
