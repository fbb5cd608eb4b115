using System.Collections.Generic;

/// <summary>
/// Starts a crusade floor with the chosen cards and weapons.
/// </summary>
public class CrusadeGenerateModelSendParam
{
	/// <summary>クエストトークン (QuestGenerateModel.CreateQuestToken)</summary>
	public string questToken = string.Empty;
	public List<string> userCardIds = new List<string>();
	public List<string> userWeaponIds = new List<string>();
	public int eventId;
	public int floor;
}
