/*
 * Town master data: Param holds the static path, field limits, carpenter cap, crystal skip rate
 * and master lists for buildables, buildings, regions and positions. IsValid tests three of those
 * lists for content, and RegionInfo maps a carpenter index to one of five stored coordinate pairs.
 */
using System.Collections.Generic;

/// 街情報を取得するモデル
public class TownMasterModel : BaseModel
{
	public Param result = new Param();

	public class Param
	{
		public static string path = "ajax/city/master";

		/// <summary>
		/// 街の拡張時の拡張値
		/// </summary>
		public int fieldXMax, fieldZMax;

		/// <summary>
		/// 大工の最大数
		/// </summary>
		public int carpenterNumMax;

		/// <summary>
		/// 200クリスタルで短縮できる秒数
		/// </summary>
		public int skipCrystalPerSecond;

		/// <summary>
		/// 建設物の最大数値モデル
		/// </summary>
		public List<Buildable> cityBuildableMasterArr = new List<Buildable>();

		/// <summary>
		/// studio建物マスタモデル
		/// </summary>
		public List<BuildingModel.Param> cityBuildingMasterArr = new List<BuildingModel.Param>();

		/// <summary>
		/// エリアマスタモデル
		/// </summary>
		public List<TownMasterModel.RegionInfo> cityRegionMasterArr = new List<TownMasterModel.RegionInfo>();

		/// <summary>
		/// ポジマスタモデル
		/// </summary>
		public List<RegionPos> cityPosMasterArr = new List<RegionPos>();

		/// <summary>
		/// Returns false as soon as the buildable, building or position list is empty; the region
		/// list is not part of the test, so it may be empty and still pass.
		/// </summary>
		public bool IsValid()
		{
			if (cityBuildableMasterArr.Count == 0) return false;
			if (cityBuildingMasterArr.Count == 0) return false;
			if (cityPosMasterArr.Count == 0) return false;
			return true;
		}
	}

	public class Buildable
	{
		public int level;
		public int bId;
		public int bLevel;
		public int bNum;
	}

	public class RegionInfo
	{
		public int id;
		public int carpenterNum;
		public int carpenter1PosX;
		public int carpenter1PosZ;
		public int carpenter2PosX;
		public int carpenter2PosZ;
		public int carpenter3PosX;
		public int carpenter3PosZ;
		public int carpenter4PosX;
		public int carpenter4PosZ;
		public int carpenter5PosX;
		public int carpenter5PosZ;

		/// <summary>
		/// Index is zero-based: 0 gives carpenter1PosX and carpenter1PosZ, and 4 gives carpenter5's
		/// pair. Any other index, such as 5 or -1, sets both outputs to -1.
		/// </summary>
		public void GetCarpenterPos(int index, out int posX, out int posZ)
		{
			switch (index)
			{
				case 0:
					posX = carpenter1PosX;
					posZ = carpenter1PosZ;
					break;
				case 1:
					posX = carpenter2PosX;
					posZ = carpenter2PosZ;
					break;
				case 2:
					posX = carpenter3PosX;
					posZ = carpenter3PosZ;
					break;
				case 3:
					posX = carpenter4PosX;
					posZ = carpenter4PosZ;
					break;
				case 4:
					posX = carpenter5PosX;
					posZ = carpenter5PosZ;
					break;
				default:
					posX = -1;
					posZ = -1;
					break;
			}
		}
	}

	public class RegionPos
	{
		/// <summary>
		/// Values for the int status field below; the field stays an int, so compare against these
		/// values by casting.
		/// </summary>
		public enum Status
		{
			Valid = 0,
			Road = 1,
		}
		public int regionId;
		public int posX;
		public int posZ;
		public int status;
	}
}
