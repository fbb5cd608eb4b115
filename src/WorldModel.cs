using System.Collections.Generic;

/// <summary>
/// One world and its areas; the reply to the area list request (AreaListSendParam).
/// </summary>
public class WorldModel : BaseModel
{
	const string ImageAreaPath		= "World/area_{0:D3}.png";
	const string ImageAreaNamePath	= "World/area_name_{0:D3}.png";

	public static string GetImageAreaPath( int areaId )
	{
		return string.Format( ImageAreaPath, areaId );
	}

	public static string GetImageAreaNamePath( int areaId )
	{
		return string.Format( ImageAreaNamePath, areaId );
	}

	[System.Serializable]
	public class Param
	{
		/// <summary>ワールドID</summary>
		public int worldId;
		public List<AreaModel.Param> areas = new List<AreaModel.Param>();

		public int id { get { return worldId; } }
	}

	public Param result = new Param();

	public static string URL = "ajax/area/list";
}
