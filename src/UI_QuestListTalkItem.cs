using UnityEngine;

/// <summary>
/// A talk entry of a location's quest list: the quest whose before or after talk it plays.
/// </summary>
public class UI_QuestListTalkItem : MonoBehaviour
{
	public QuestModel.Param m_Quest;
}
