using UnityEngine;

/// <summary>
/// One quest of a location's quest list, in one of two views (pinch or the view button switches
/// them): the quest's name and clear condition, or its sub missions.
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

	public QuestModel.Param m_Quest;

	public void ChangeViewMode(ViewMode mode)
	{
		m_PageName.SetActive(mode == ViewMode.Name);
		m_PageSubMission.SetActive(mode == ViewMode.SubMission);
	}
}
