using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// One quest of a location's quest list, in one of two views (pinch or the view button switches
/// them): the quest's name and clear condition, or its sub missions with their crowns. A tap hands
/// the row to the callback given to Open.
/// </summary>
public class UI_QuestListItem : MonoBehaviour
{
	public enum ViewMode
	{
		Name,			//!< 名前とクリア条件
		SubMission,		//!< サブミッション
	}

	[SerializeField] private GameObject m_PageName;
	[SerializeField] private GameObject m_PageSubMission;
	[SerializeField] private UILabel m_LabelName;
	[SerializeField] private UILabel m_LabelClearCondition;
	[SerializeField] private GameObject m_NewMark;
	[SerializeField] private GameObject m_ClearMark;
	[SerializeField] private List<UILabel> m_LabelSubMissions = new List<UILabel>();
	[SerializeField] private List<UISprite> m_Crowns = new List<UISprite>();

	public QuestModel.Param m_Quest;

	private Action<UI_QuestListItem> m_OnClick;

	public void Open(QuestModel.Param quest, Action<UI_QuestListItem> onClick)
	{
		m_Quest = quest;
		m_OnClick = onClick;
		m_LabelName.text = quest.name;
		m_LabelClearCondition.text = quest.clearRequirement;
		m_NewMark.SetActive(quest.QuestStatus == QuestModel.Param.Status.New);
		m_ClearMark.SetActive(quest.IsCleared);
		List<QuestModel.Param.SubMission> subMissions = quest.SubMissions;
		for (int i = 0; i < m_LabelSubMissions.Count && i < subMissions.Count; i++)
		{
			m_LabelSubMissions[i].text = subMissions[i].name.Replace("\n", string.Empty);
		}
		for (int i = 0; i < m_Crowns.Count && i < subMissions.Count; i++)
		{
			m_Crowns[i].spriteName = subMissions[i].IsCleared ? "icn_bonus_s_on" : "icn_bonus_s_off";
		}
	}

	public void ChangeViewMode(ViewMode mode)
	{
		m_PageName.SetActive(mode == ViewMode.Name);
		m_PageSubMission.SetActive(mode == ViewMode.SubMission);
	}

	void OnClick()
	{
		if (m_OnClick != null)
		{
			m_OnClick(this);
		}
	}
}
