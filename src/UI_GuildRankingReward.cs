using UnityEngine;
using System;

/// <summary>
/// The crusade's guild ranking reward notice (rankingId of the crusade status); its close button
/// calls m_OnClose.
/// </summary>
public class UI_GuildRankingReward : MonoBehaviour
{
	[SerializeField] private UILabel m_LabelRanking;

	public Action m_OnClose;

	public void Open(int rankingId)
	{
		m_LabelRanking.text = rankingId.ToString();
		gameObject.SetActive(true);
	}

	void OnButtonClose()
	{
		if (m_OnClose != null)
		{
			m_OnClose();
		}
	}
}
