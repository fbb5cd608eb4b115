/// <summary>
/// Reply model for the area reset endpoint, which adds only its URL.
/// </summary>
public class AreaResetModel : BaseModel
{
	public static	string	URL = "ajax/area/newgame";
}
