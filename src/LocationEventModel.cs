/// <summary>
/// An event location of the event select list, with the news page it links to.
/// </summary>
public class LocationEventModel : BaseModel
{
	[System.Serializable]
	public class Param : LocationModel.Param
	{
		/// <summary>お知らせのパス (APP_HOST からの相対)</summary>
		public string newsUrl = string.Empty;

		/// <summary>
		/// Shown when there is no event.
		/// </summary>
		public static string GetAdvertiseNotFoundImgPath()
		{
			return AreaModel.GetEventImageAssetPath( "advertise_notfound" );
		}
	}
}
