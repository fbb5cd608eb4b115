using UnityEngine;

/// <summary>
/// The quest's drop list on the deck screen: shown folded or unfolded; clearObjects empties its
/// grid of drop icons.
/// </summary>
public class UI_QuestDropLIst : MonoBehaviour
{
	[SerializeField] private UIGrid m_Grid;
	[SerializeField] private GameObject m_Detail;		//!< the unfolded part

	public void Open(bool isDetail)
	{
		gameObject.SetActive(true);
		m_Detail.SetActive(isDetail);
		m_Grid.Reposition();
	}

	public void clearObjects()
	{
		foreach (Transform child in m_Grid.transform)
		{
			Destroy(child.gameObject);
		}
	}
}
