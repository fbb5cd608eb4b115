/*
 * Request and reply shapes for placing a new building and for raising a placed one by a level;
 * each request carries its own server path.
 */
using System.Collections.Generic;

// 建設・レベルアップモデル
public class TownBuildModel : BaseModel
{
	// 建設リクエスト
	public class RequestBuild
	{
		public static string path = "ajax/city/build";
		public int	bId;				// 建てる建物
		public int	posX;				// 建てる座標
		public int	posZ;				// 建てる座標
		public int	rotation;			// 回転方向
	}

	// レベルアップリクエスト
	public class RequestLevelUp
	{
		public static string path = "ajax/city/levelup";
		public int	ubId;				// レベルアップする建物
	}

	public class Param
	{
		public	UserStatusModel.Param	userStatus;					// ユーザステータス
		/// <summary>
		/// Starts as an empty record, not null, before any reply fills it.
		/// </summary>
		public	TownModel.BuiltBuildingInfo	building = new TownModel.BuiltBuildingInfo();	// 建設(アップグレード)中になった建物
	}

	public Param result = new Param();
}
