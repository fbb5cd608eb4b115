using System.Collections.Generic;

/// 建物のモデル
public class BuildingModel : BaseModel
{
	public class Param
	{
	}

	public class BuildingInfo
	{
	}
}
