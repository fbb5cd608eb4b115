/*
 * Holds the server reply for the achievement list endpoint, which splits achievement entries into
 * an uploaded list and a not-uploaded list, both starting empty.
 */
using UnityEngine;
using System.Collections.Generic;

using JsonFx.Serialization;

public class AchievementListModel : BaseModel
{
	[System.Serializable]
	public class Param {
		public List<AchievementModel.Param> uploaded = new List<AchievementModel.Param>();
		public List<AchievementModel.Param> notUploaded = new List<AchievementModel.Param>();
	}

	public Param		result	=	new Param();

	public static string	URL		=	"ajax/achievement/list";
}
