using UnityEngine;

/// <summary>
/// One deck page of the quest's deck select: the deck's party (up to four units) and the helper,
/// each as a unit icon.
/// </summary>
public class UI_DeckListItem : MonoBehaviour
{
	[SerializeField] private GameObject[] m_UnitIconParents;		//!< the party's four slots
	[SerializeField] private GameObject m_HelperIconParent;

	/// <summary>
	/// Shows deck with helper (null: none); parent is the deck place the item belongs to.
	/// </summary>
	public void Open(DeckModel.Param deck, HelperInfo helper, GameObject parent)
	{
		var units = deck.HandUnits;
		for (int i = 0; i < m_UnitIconParents.Length; i++)
		{
			SetIcon(m_UnitIconParents[i], i < units.Count ? units[i] : null);
		}
		SetIcon(m_HelperIconParent, helper != null && !helper.IsNobody ? helper.Unit : null);
	}

	private void SetIcon(GameObject iconParent, UnitModel.Param unit)
	{
		foreach (Transform child in iconParent.transform)
		{
			Destroy(child.gameObject);
		}
		if (unit == null)
		{
			return;
		}
		GameObject obj = Instantiate(Resources.Load("UI/Prefabs/UI_UnitListItem")) as GameObject;
		obj.transform.parent = iconParent.transform;
		obj.transform.localPosition = Vector3.zero;
		obj.transform.localScale = Vector3.one;
		obj.GetComponent<UI_UnitListItem>().Open(unit, UI_UnitListItem.ParamShowType.None, false);
	}
}
