using UnityEngine;

using JsonFx.Serialization;

public class AreaModel : BaseModel
{
	public Param		result	=	new Param();

	/// <summary>
	/// {0:D3} pads the area id to three digits: area 7 gives "Area/007/bg.png", and area 1234 gives
	/// "Area/1234/bg.png".
	/// </summary>
	const	string	ImageBGPath			= "Area/{0:D3}/bg.png";
	const	string	ImageSeaDepthPath	= "Area/{0:D3}/SeaDepth.png";
	const	string	ImageMapPath		= "Area/{0:D3}/map.png";
	const	string	ImageHolizonPath	= "Area/{0:D3}/horizon.png";
	/// <summary>
	/// Icons sit in the area's own folder, and iconName is used as given, e.g. (12, "boss") gives
	/// "Area/012/boss.png".
	/// </summary>
	const	string	ImageIconPath		= "Area/{0:D3}/{1}.png";
	const	string	ImageCommonPath		= "Area/Common/{0}.png";
	const	string	ImageEventPath		= "Area/Event/{0}.png";

	public static string GetImageBGPath( int areaId )
	{
		return string.Format( ImageBGPath, areaId );
	}

	public static string GetImageSeaDepthPath( int areaId )
	{
		return string.Format( ImageSeaDepthPath, areaId );
	}

	public static string GetImageMapPath( int areaId )
	{
		return string.Format( ImageMapPath, areaId );
	}


	public static string GetImageHolizonPath( int areaId )
	{
		return string.Format( ImageHolizonPath, areaId );
	}

	public static string GetImageIconPath( int areaId, string iconName )
	{
		return string.Format( ImageIconPath, areaId, iconName );
	}

	/// <summary>
	/// Shared and event images are not numbered; the name goes into the path unpadded and
	/// unchanged.
	/// </summary>
	public static string GetCommonImageAssetPath( string name )
	{
		return string.Format( ImageCommonPath, name );
	}

	public static string GetEventImageAssetPath( string name )
	{
		return string.Format( ImageEventPath, name );
	}



	/// <summary>
	/// Fields missing from the reply keep these defaults: areaId -1, a 1024 by 1024 map, no event,
	/// and an endDate with no date.
	/// </summary>
	[System.Serializable]
	public class Param
	{
		/// <summary>エリアID</summary>
		public int areaId = -1;

		/// <summary>エリア名</summary>
		public string	name = string.Empty;

		/// <summary>
		/// Read-only alias of name.
		/// </summary>
		public string	title { get { return name; } }

		/// <summary>クエスト</summary>
		public QuestListModel.Param	questList = new QuestListModel.Param();

		/// <summary>
		/// ワールドマップに表示する座標Ｘ
		/// </summary>
		public int	posX = 0;
		/// <summary>
		/// ワールドマップに表示する座標Ｙ
		/// </summary>
		public int	posY = 0;

		/// <summary>
		/// ワールドマップのサイズ
		/// </summary>
		public int	sizeX = 1024;
		/// <summary>
		/// ワールドマップのサイズ
		/// </summary>
		public int	sizeY = 1024;
		/// <summary>
		/// エリアアイコンのポジション
		/// </summary>
		public	Vector2	Pos	{ get{ return new Vector2( posX, posY ); } }

		/// <summary>
		/// ワールドマップのサイズ
		/// </summary>
		public	Vector2	Size { get{ return new Vector2( sizeX, sizeY ); } }


		/// <summary>
		/// エリアステータス. 
		/// </summary>
		/// <remarks> 0:ロックされた状態, 1:NEWエリア(遊んでない), 2:通常状態, 3:クリア済, 10: 閉鎖エリア, 11: UPDATE REQUIRED</remarks>
		public int	areaStatus = 0;

		/// <summary>
		/// エリアステータス. 
		/// </summary>
		/// <remarks> 0:ロックされた状態, 1:NEWエリア(遊んでない), 2:通常状態, 3:クリア済, 10: 閉鎖エリア, 11: UPDATE REQUIRED</remarks>
		public	Status	AreaStatus	{ get{ return (Status)areaStatus; } }

		/// <summary>
		/// ノーマル報酬取得率
		/// </summary>
		public int	normalPercent = 0;

		/// <summary>
		/// ノーマル報酬名
		/// </summary>
		/// <remarks> ノーマルの報酬を取得した時の名前</remarks>
		public string	normalRewardName = null;

		/// <summary>
		/// ノーマル報酬種別
		/// </summary>
		/// <remarks> ノーマルの報酬を取得した時の種類</remarks>
		public int	normalRewardType = 0;
		

		/// <summary>ノーマル報酬種類を enum にして返す</summary>
		public	RewardTypeIndex	NormalRewardType { get{ return (RewardTypeIndex)normalRewardType; } }

		/// <summary>
		/// ノーマル報酬ID
		/// </summary>
		/// <remarks> exある場合はカードID,武器IDが設定される</remarks>
		public	int	normalRewardId = 0;
		
		/// <summary>
		/// ノーマル報酬標準枚数
		/// </summary>
		public int	normalRewardNum = 0;

		/// <summary>
		/// ハード報酬取得率
		/// </summary>
		public int	hardPercent = 0;

		/// <summary>
		/// ハード報酬名
		/// </summary>
		/// <remarks> ハードの報酬を取得した時の名前</remarks>
		public	string	hardRewardName = null;

		/// <summary>
		/// ハード報酬種別
		/// </summary>
		/// <remarks> ハードの報酬を取得した時の種類</remarks>
		public	int hardRewardType = 0;


		/// <summary>ハード報酬種類を enum にして返す</summary>
		public	RewardTypeIndex	HardRewardType	{ get{ return (RewardTypeIndex)hardRewardType; } }

		/// <summary>
		/// ハード報酬ID
		/// </summary>
		/// <remarks> exある場合はカードID,武器IDが設定される</remarks>
		public	int hardRewardId = 0;

		/// <summary>
		/// ハード報酬数
		/// </summary>
		public	int	hardRewardNum = 0;

		/// <summary>
		/// エリアアップデートフラグ
		/// </summary>
		/// <remarks> バージョンアップが行われた際の新エリアに対して表示を行う</remarks>
		public bool	recommendUpdate = false;

		/// <summary>
		/// エリアがイベントか否か
		/// </summary>
		public int	eventFlag = 0;	// 0: not event area, 1: event area.

		/// <summary>
		/// エリアがイベントか否か
		/// </summary>
		public bool	IsEvent	{ get{ return eventFlag != 0; } }


		/// <summary>
		/// エリアアイコンのポジション
		/// </summary>
		public Vector2	eventIconPos	{ get{ return new Vector2( eventIconPosX, eventIconPosY ); } }


		/// <summary>
		/// エリアアイコンのポジション
		/// </summary>
		public int	eventIconPosX = 0;

		/// <summary>
		/// エリアアイコンのポジション
		/// </summary>
		public int	eventIconPosY = 0;

		/// <summary>
		/// ワールドマップにおけるアイコン名
		/// </summary>
		public string	eventIconName = string.Empty;


		/// <summary>
		/// Date object in the shape the server sends it: a date string plus timezone_type and a
		/// timezone name.
		/// </summary>
		[System.Serializable]
		public class WcatDateTime
		{
			public string	date = null;
			public int		timezone_type = 0;
			public string	timezone = null;
		}

		/// <summary>
		/// エリア有効期限
		/// </summary>
		public WcatDateTime	endDate = new WcatDateTime();

		/// <summary>
		/// エリア有効期限を DateTime で.
		/// </summary>
		public System.DateTime	endDateUTC
		{
			// A missing endDate or an empty date string means no expiry and yields
			// DateTime.MaxValue, so the area never compares as past its end.
			get
			{
				if ( endDate == null || string.IsNullOrEmpty(endDate.date) )
				{
					return System.DateTime.MaxValue;
				}
				// Parses with the current culture and does not read timezone or timezone_type. A
				// string that does not parse throws FormatException.
				return System.DateTime.Parse( endDate.date );
			}
		}


		/// <summary>
		/// エリアのステータス
		/// </summary>
		public enum Status
		{
			/// <summary>解放条件未達の状態</summary>
			Lock		= 0,
			/// <summary>フロンティアミッションに対応したページのアイコン （解放直後の状態）</summary>
			New			= 1,
			/// <summary>フロンティアミッションに対応したページのアイコン （２回目以降）</summary>
			Normal		= 2,
			/// <summary>フロンティアミッションに対応したページのアイコン （クリア済み）</summary>
			Cleared		= 3,
			/// <summary>閉鎖エリア</summary>
			Closed		= 10,
			/// <summary>アップデート必須</summary>
			UpdateRequired	= 11
		}
	}


	/// <summary>
	/// 報酬種別
	/// </summary>
	public enum RewardTypeIndex
	{
		/// <summary>
		/// Numbering starts at 1, so a reward type of 0 (the field default) casts to a value that
		/// has no name here.
		/// </summary>
		Card = 1,
		Gold = 2,
		Eather = 3,
		Mate = 4,
		Crystal = 5,
		Weapon = 6,
		Building = 7,
		Item = 8,
		Soul = 9,
	};

}
