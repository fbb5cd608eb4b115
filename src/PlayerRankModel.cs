/// <summary>
/// Holds a player's name, rank and maximum stamina as the result.
/// </summary>
public class PlayerRankModel : BaseModel
{
	public class Param
	{
		public string name = string.Empty;

		public int rank;

		public int stamina_max;
	}

	public PlayerRankModel.Param result;
}
