/*
 * Reply and request shapes for finishing a building expansion. The reply reports experience before
 * and after, the region id, money added, the current crystal count, user status, raised
 * parameters, received cards, badge status, and newly unlocked buildings, each with its before and
 * after state. RequestCompleteBuilding carries the expansion id and crystal counts along with its
 * server path.
 */
using System.Collections.Generic;
using JsonFx.Serialization;


public class BuildingCompleteModel : BaseModel
{
	public	Param	result	= new Param();

	[System.Serializable]
	public class Param
	{
		public	int		expPrev			= 0;	// リクエスト前
		public	int		expNext			= 0;	// 取得経験値

		public	int		regionId		= 0;	// 増える部屋の数.
		public int		addMoney		= 0;	// marasuu
		/// <summary>
		/// This is the only reply field without an initializer, but as an int field it still starts
		/// at zero.
		/// </summary>
		public	int		crystal			;		// 現在のクリスタル

		public	UserStatusModel.Param	userStatus =	new UserStatusModel.Param();
		public	UserStatusModel.AddParameter	addParameter	= new UserStatusModel.AddParameter();	// 上がったや晩あｒお
		public	List<CardModel.Param>	cards	= new List<CardModel.Param>();

		public	List<OpenBuilding>	openBuildList	= new List<OpenBuilding>();	// 解禁されたレシピ詳細一覧

		public	UserStatusModel.BadgeParam	badgeStatus	= new UserStatusModel.BadgeParam();
	}

	public class	OpenBuilding
	{
		public	int		bId		=	0;
		public	string	name	=	null;	// Name

		public	OpenBuildingItem	before	=	null;
		public	OpenBuildingItem	after	=	null;
	}

	public class	OpenBuildingItem
	{
		public	string	modelId	= null;	// For Resource
		public	int		level	= 0;	// Level
		public	int		num		= 0;	// MAX
	}


	/// <summary>部屋拡張するパラメータ</summary>
	public class	RequestCompleteBuilding
	{
		/// <summary>ユーザ拡張部位ID</summary>
		public int			ubId = 0;
		/// <summary>部屋拡張に使用したクリスタル</summary>
		public int			bUseCrystal = 0;
		/// <summary>現在のクリスタル数</summary>
		public int			nowCrystal = 0;

		/// <summary>サーバURL</summary>
		public	static	string	path	= "ajax/city/complete";
	}
}
