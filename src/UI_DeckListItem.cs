using UnityEngine;

/// <summary>
/// One deck page of the quest's deck select: the deck's party (up to four units) and the helper,
/// each as a unit icon. A tap on one of the player's units opens its unit menu.
/// </summary>
public class UI_DeckListItem : MonoBehaviour
{
	[SerializeField] private GameObject[] m_UnitIconParents;		//!< the party's four slots
	[SerializeField] private GameObject m_HelperIconParent;

	private GameObject m_Place;		//!< the area's deck place the item belongs to
	private HelperInfo m_Helper;
	private int m_DeckIndex;

	/// <summary>
	/// Shows deck with helper (null: none); parent is the deck place the item belongs to.
	/// </summary>
	public void Open(DeckModel.Param deck, HelperInfo helper, GameObject parent)
	{
		m_Place = parent;
		m_Helper = helper;
		m_DeckIndex = Singleton<GlobalDataManager>.I.m_Player.decks.IndexOf(deck);
		var units = deck.HandUnits;
		for (int i = 0; i < m_UnitIconParents.Length; i++)
		{
			SetIcon(m_UnitIconParents[i], i < units.Count ? units[i] : null, true);
		}
		SetIcon(m_HelperIconParent, helper != null && !helper.IsNobody ? helper.Unit : null, false);
	}

	private void SetIcon(GameObject iconParent, UnitModel.Param unit, bool isOwn)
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
		UI_UnitListItem item = obj.GetComponent<UI_UnitListItem>();
		item.Open(unit, UI_UnitListItem.ParamShowType.None, false);
		if (isOwn)
		{
			// The party edit acts on this page's deck; weapon and party changes show on every page
			// once the menu or the party edit closes (the reply replaces all decks).
			item.m_OnClick = (i) => Singleton<OutGameManager>.I.Menu.OpenUnitDetail(i.m_Unit, RefreshPages, () =>
			{
				Singleton<GlobalDataManager>.I.m_CommonSaveData.deckNo = m_DeckIndex;
				m_Place.transform.GetComponentInParent<UI_Area>().OpenUnitEditList(RefreshPages);
			});
		}
	}

	private void RefreshPages()
	{
		foreach (UI_DeckListItem page in transform.parent.GetComponentsInChildren<UI_DeckListItem>(true))
		{
			page.Refresh();
		}
	}

	private void Refresh()
	{
		Open(Singleton<GlobalDataManager>.I.m_Player.decks[m_DeckIndex], m_Helper, m_Place);
	}
}
