using UnityEngine;
using System;

/// <summary>
/// A talk entry of a location's quest list: the quest whose before or after talk it plays. A tap
/// hands the entry to the callback given to Open.
/// </summary>
public class UI_QuestListTalkItem : MonoBehaviour
{
	[SerializeField] private UILabel m_LabelName;

	public QuestModel.Param m_Quest;

	private Action<UI_QuestListTalkItem> m_OnClick;

	public void Open(QuestModel.Param quest, Action<UI_QuestListTalkItem> onClick)
	{
		m_Quest = quest;
		m_OnClick = onClick;
		m_LabelName.text = quest.name;
	}

	void OnClick()
	{
		if (m_OnClick != null)
		{
			m_OnClick(this);
		}
	}
}
