/*
 * Town mission list result with a static URL. Param gives counts, paging, a log flag and warning
 * string, badges and the missions, where townMissions is the same list as userTownMissions.
 */
using System.Collections.Generic;

public class TownMissionListModel : BaseModel
{
	public Param result = new Param();

	public static string URL = "ajax/citymission/list";

	public class Param
	{
		public	int					userTownMissionNum;			// 所持数
		public	int					pageNumMax;					// 最大ページ数
		public	bool				isLog;						// ログ取得者か。
		public	int					isEnableGetAll;
		public	List<TownMissionModel.Param>		userTownMissions = new List<TownMissionModel.Param>();
		public	string				logWarn = string.Empty;
		public	UserStatusModel.BadgeParam badgeStatus = new UserStatusModel.BadgeParam();
		public	List<TownMissionModel.Param>	townMissions { get { return userTownMissions; } }
	}
}
