/// <summary>
/// Reply to the crusade reset; only BaseModel's fields are read.
/// </summary>
public class CrusadeResetModel : BaseModel
{
	public static string URL = "ajax/crusade/reset";
}
