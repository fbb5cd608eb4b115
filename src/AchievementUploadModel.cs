/*
 * Reply model for the achievement upload endpoint; its result carries no fields.
 */
using UnityEngine;

using JsonFx.Serialization;

public class AchievementUploadModel : BaseModel
{
	public class Param {
	}

	public Param		result	=	new Param();

	public static string	URL	=	"ajax/achievement/upload";
}
