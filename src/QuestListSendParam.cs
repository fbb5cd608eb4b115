/// <summary>
/// The area whose quests (and helpers) are asked for, and whether its hard quests.
/// </summary>
public class QuestListSendParam
{
	public int wid;
	public int aid;
	/// <summary>1: ハード</summary>
	public int hard;
}
