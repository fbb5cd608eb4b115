/*
 * Town info with a static path. Param holds scene model names, the BGM name, carpenter counts,
 * friend-visit fields, built buildings, walking characters, mission flags and badges, with each
 * list starting empty. WalkCardInfo keeps ucId as a string with a ulong view, and a separate
 * request class asks for a friend's town by user id.
 */
using System.Collections.Generic;

/// <summary>
///  街情報を取得するモデル
/// </summary>
public class TownModel : BaseModel
{
	public Param result = new Param();

	public static string path = "ajax/city/info";

	public class Param
	{
		public	string shipModel;
		public	string skyModel;						// 空モデル
		public	List<string> regionModels = new List<string>();// エリアモデル
		public	string bgmName;							// BGM

		public	int carpenterNum;						// 所持大工数
		public	int crystalForCarpenter;				// 次に大工が配置できるクリスタル数

		// フレンド_街探訪時拡張用
		public	int	regionId;							// (requestパラメータがセットされている場合はリクエストされた所属エリアIDが入っている模様)
		public	int enableFriendCity;					// あれば、招待中のキャンペーン

		public	List<BuiltBuildingInfo>	userCityBuildingArr = new List<BuiltBuildingInfo>();	// 建物データリスト
		public	List<WalkCardInfo>	walkCardArr = new List<WalkCardInfo>();					// 街歩きキャラ

		public	int	hasTownMission;
		public	int hasTownMissionNew;
		public	int hasTownMissionClear;

		public	UserStatusModel.BadgeParam	badgeStatus = new UserStatusModel.BadgeParam();		// バッジの情報
	}

	// 建物情報
	public class BuiltBuildingInfo
	{
		public int	ubId;
		public int	bId;
		public int	bLevel;
		public int	posX;
		public int	posZ;
		public int	status;	// 0.正常 1.未完成 2.アップグレード中
		public string	buildRestTime;
		public string	spendTime;
		public int	rotation;

		/// <summary>
		/// Copies ubId, bId, bLevel, position, status and both time strings from info; rotation
		/// keeps its current value.
		/// </summary>
		public void Copy( BuiltBuildingInfo info )
		{
			ubId			= info.ubId;
			bId				= info.bId;
			bLevel			= info.bLevel;
			posX			= info.posX;
			posZ			= info.posZ;
			status			= info.status;
			buildRestTime	= info.buildRestTime;
			spendTime		= info.spendTime;
		}
	}

	// 街歩きキャラ情報
	public class WalkCardInfo
	{
		public string	ucId = 0.ToString();					// カードユーザデータ
		/// <summary>
		/// Parses ucId with ulong.Parse, which throws on non-numeric text; the setter stores the
		/// number back as a string.
		/// </summary>
		public ulong	UcId { get { return ulong.Parse( ucId ); } set { ucId = value.ToString(); } }// カードユーザデータ
		public CardModel.Param		card;		// カード

		public bool						evolevFlag;			// 進化可能フラグ
		public List<EvoluCosts>			costs = new List<EvoluCosts>();	// 進化素材（進化可能フラグに関わらず表示します）
		public int						greetFlag;			// 挨拶可能フラグ
	}

	public class EvoluCosts
	{
		public int		iId;			// アイテムID
		public string	name;			// アイテム名
		public int		num;			// アイテムの個数
	}

	// フレンドの街の情報
	public class RequestFriendTownInfo
	{
		public static string path = "ajax/city/friendinfo";
		public int	friendUserId;		// 訪問先のフレンドUser.id
	}
}
