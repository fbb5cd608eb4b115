using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// ランクアップ演出: the new rank, a message and the buildings the rank opened, until a tap;
/// m_OnComplete then. The out-game prefab (UI_OutGameRankUp) carries the same script.
/// </summary>
public class UI_RankUp : MonoBehaviour
{
	[SerializeField] private UILabel m_LabelRank;
	[SerializeField] private UILabel m_LabelMessage;
	[SerializeField] private UILabel m_LabelOpenBuilding;

	public Action m_OnComplete;

	public void Open(string message, List<BuildingCompleteModel.OpenBuilding> openBuildList, bool isOutGame)
	{
		m_LabelRank.text = Singleton<GlobalDataManager>.I.m_Player.status.level.ToString();
		m_LabelMessage.text = message;
		// Each opened building on its own line.
		List<string> names = new List<string>();
		if (openBuildList != null)
		{
			openBuildList.ForEach(b => names.Add(b.name));
		}
		m_LabelOpenBuilding.text = string.Join("\n", names.ToArray());
		m_LabelOpenBuilding.gameObject.SetActive(names.Count > 0);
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
