/// <summary>
/// Achievements reached but not yet uploaded, by kind, for the badge on the menu.
/// </summary>
[System.Serializable]
public class AchievementCount
{
	public int normal;
	public int daily;
	public int eventCount;

	public int getAllCount()
	{
		return normal + daily + eventCount;
	}
}
