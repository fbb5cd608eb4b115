using UnityEngine;
using System;

/// <summary>
/// エリアクリア演出: the unit given for clearing the area, until a tap; the callback given to Open
/// then.
/// </summary>
public class UI_AreaClear : MonoBehaviour
{
	[SerializeField] private GameObject m_UnitIconParent;
	[SerializeField] private UILabel m_LabelName;

	private Action m_OnComplete;

	public void Open(UnitModel.Param unit, Action onComplete)
	{
		m_OnComplete = onComplete;
		m_LabelName.text = unit.Card.name;
		GameObject obj = Instantiate(Resources.Load("UI/Prefabs/UI_UnitListItem")) as GameObject;
		obj.transform.parent = m_UnitIconParent.transform;
		obj.transform.localPosition = Vector3.zero;
		obj.transform.localScale = Vector3.one;
		obj.GetComponent<UI_UnitListItem>().Open(unit, UI_UnitListItem.ParamShowType.None, false);
		gameObject.SetActive(true);
	}

	void OnClick()
	{
		Action onComplete = m_OnComplete;
		m_OnComplete = null;
		if (onComplete != null)
		{
			onComplete();
		}
	}
}
