using UnityEngine;
using System;

/// <summary>
/// Result: the guild ranking points before and after the quest and the rewards they reached,
/// until a tap; m_OnComplete then.
/// </summary>
public class UI_ResultGuildRanking : MonoBehaviour
{
	[SerializeField] private UILabel m_LabelBeforePoint;
	[SerializeField] private UILabel m_LabelAfterPoint;
	[SerializeField] private UILabel m_LabelRewardNum;

	public Action m_OnComplete;

	public void Open(QuestCompleteModel.GuildRankingReward reward)
	{
		m_LabelBeforePoint.text = reward.beforePoint.ToString("#,0");
		m_LabelAfterPoint.text = reward.afterPoint.ToString("#,0");
		m_LabelRewardNum.text = reward.totalGuildRankingRewards.Count.ToString();
		gameObject.SetActive(true);
	}

	void OnClick()
	{
		if (m_OnComplete != null)
		{
			m_OnComplete();
		}
	}
}
