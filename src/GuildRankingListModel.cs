/// <summary>
/// Guild ranking list. Only the next total reward, shown on the result screen, is used.
/// </summary>
public class GuildRankingListModel : BaseModel
{
	public class Param
	{
		/// <summary>
		/// 次の累計報酬; nothing reads its contents yet.
		/// </summary>
		[System.Serializable]
		public class NextTotalReward
		{
		}
	}
}
