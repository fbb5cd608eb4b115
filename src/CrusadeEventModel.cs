/// <summary>
/// The crusade event status.
/// </summary>
public class CrusadeEventModel : BaseModel
{
	public class Param
	{
		public CrusadeStatusModel crusadeStatus = new CrusadeStatusModel();
	}

	public Param result = new Param();

	public static string URL = "ajax/crusade/event";
}
