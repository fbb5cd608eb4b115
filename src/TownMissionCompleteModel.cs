/*
 * Town mission completion result with a static URL. Param holds counts, paging, an int get-all
 * flag, user status, the mission list and badge status, and townMissions returns the same list as
 * userTownMissions.
 */
using UnityEngine;
using System.Collections.Generic;

public class TownMissionCompleteModel : BaseModel
{
	public Param result = new Param();

	public static string URL = "ajax/citymission/complete";

	public class Param
	{
		public	int					completeTownMissionNum;
		public	int					userTownMissionNum;
		public	int					pageNumMax;
		public	int					page;
		public	int					isEnableGetAll;
		public	UserStatusModel.Param		userStatus	= new UserStatusModel.Param();
		public	List<TownMissionModel.Param>	userTownMissions	= new List<TownMissionModel.Param>();
		public	UserStatusModel.BadgeParam	badgeStatus	= new UserStatusModel.BadgeParam();
		public	List<TownMissionModel.Param>	townMissions { get { return userTownMissions; } }
	}
}
