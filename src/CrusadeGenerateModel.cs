/// <summary>
/// Generates a crusade floor. The reply is a generated quest like any other
/// (QuestGenerateModel); only the address differs.
/// </summary>
public class CrusadeGenerateModel : QuestGenerateModel
{
	public static new string URL = "ajax/crusade/generate";
}
