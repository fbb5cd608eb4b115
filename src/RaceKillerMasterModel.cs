using System.Collections.Generic;

/// <summary>
/// 種族キラーのマスタ (Data/RaceKillerMaster.json): for each killer group, the races it is strong
/// against and by how much.
/// </summary>
public class RaceKillerMasterModel : BaseModel
{
	[System.Serializable]
	public class RaceParam
	{
		public int race;
		/// <summary>倍率 (百分率, 150 = 1.5倍)</summary>
		public int ratio;
	}

	[System.Serializable]
	public class TargetGroup
	{
		public int groupId;
		public List<RaceParam> raceParams = new List<RaceParam>();
	}

	[System.Serializable]
	public class Param
	{
		public List<TargetGroup> groups = new List<TargetGroup>();
	}
}
