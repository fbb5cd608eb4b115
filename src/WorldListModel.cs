using System.Collections.Generic;

/// <summary>
/// The worlds the player can go to.
/// </summary>
public class WorldListModel : BaseModel
{
	public class Param
	{
		public List<WorldModel.Param> worlds = new List<WorldModel.Param>();
	}

	public Param result = new Param();

	public static string URL = "ajax/world/list";
}
