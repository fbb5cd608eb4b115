/// <summary>
/// Result of a skipped quest; the same result a played quest gets.
/// </summary>
public class QuestSkipCompleteModel : BaseModel
{
	public QuestCompleteModel.Param result = new QuestCompleteModel.Param();
}
