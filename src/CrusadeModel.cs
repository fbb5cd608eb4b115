/// <summary>
/// The crusade event running now.
/// </summary>
public class CrusadeModel : BaseModel
{
	public class Param
	{
		/// <summary>0以下: 開催なし</summary>
		public int eventId;
	}

	public Param result = new Param();

	public static string URL = "ajax/crusade/info";
}
