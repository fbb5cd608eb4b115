using System.Collections.Generic;

/// 建物のモデル
/// The town master's buildings (TownMasterModel.cityBuildingMasterArr): one Param a building with
/// one BuildingInfo a level.
public class BuildingModel : BaseModel
{
	const string ImagePath = "Town/Building/Textures/icn_{0}.png";
	const string ModelPath = "Town/Building/Prefabs/{0}.prefab";

	// Param.category の値 (Refer.BuildingCategory)
	public const int kCategoryHouse			= (int)Refer.BuildingCategory.House;
	public const int kCategoryTraining		= (int)Refer.BuildingCategory.TrainingField;
	public const int kCategoryDecoration	= (int)Refer.BuildingCategory.Decoration;

	/// <summary>
	/// TownModel.BuiltBuildingInfo.status の値
	/// </summary>
	public enum Status
	{
		Normal = 0,		//!< 正常 (配置済み)
		Construct = 1,	//!< 建設中・アップグレード中
		Storage = 2,	//!< 倉庫に保管中
	}

	public class Param
	{
		public int		bId;
		public int		category;		//!< Refer.BuildingCategory
		public int		shop;			//!< 0: ショップに並ばない
		public string	name;
		public string	description;
		public List<BuildingInfo> cityBuildlingLevelMasterArr = new List<BuildingInfo>();	//!< レベル毎の情報
	}

	/// <summary>
	/// One level of a building: its model, price, construction time and production.
	/// </summary>
	public class BuildingInfo
	{
		public int		bId;
		public int		bLevel;
		public string	modelId;
		public int		money;				//!< 建設に必要なゴールド
		public int		crystal;			//!< 建設に必要なクリスタル (0: ゴールドで建てる)
		public int		buildTime;			//!< 建設時間 (秒)
		public int		productionValue;	//!< 一回の生産量 (家: ゴールド, 資源: エーテル)
		public int		productionTime;		//!< 一回の生産にかかる秒数 (0: 生産しない)
		public int		productionMax;		//!< 溜められる生産量

		public string GetImagePath()
		{
			return GetImagePath(modelId);
		}

		public static string GetImagePath(string modelId)
		{
			return string.Format(ImagePath, modelId);
		}

		public static string GetModelPath(string modelId)
		{
			return string.Format(ModelPath, modelId);
		}
	}
}
