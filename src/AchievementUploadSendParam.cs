/*
 * Request body for an achievement upload, carrying one achievement id string.
 */
using JsonFx.Serialization;

public class	AchievementUploadSendParam
{
	public string	achievementId	= null;
}
