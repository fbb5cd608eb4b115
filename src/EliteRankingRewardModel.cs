/// <summary>
/// Elite ranking rewards: whether the player received any now (they go to the presents) and the
/// present count after that.
/// </summary>
public class EliteRankingRewardModel : BaseModel
{
	public class Param
	{
		public bool receiveReward;
		public int presentNum;
	}

	public Param result = new Param();

	public static string URL = "ajax/elite/rankingreward";
}
