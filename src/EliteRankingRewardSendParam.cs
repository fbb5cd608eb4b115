/// <summary>
/// The user whose elite ranking rewards are asked for.
/// </summary>
public class EliteRankingRewardSendParam
{
	public int userId;
}
