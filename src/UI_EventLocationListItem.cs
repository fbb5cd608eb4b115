using UnityEngine;
using System;

/// <summary>
/// One event location in the event select list: its name; a tap hands the event location to the
/// callback given to Open.
/// </summary>
public class UI_EventLocationListItem : MonoBehaviour
{
	[SerializeField] private UILabel m_LabelName;

	private LocationEventModel.Param m_Location;
	private Action<LocationEventModel.Param> m_OnClick;

	public void Open(LocationEventModel.Param location, Action<LocationEventModel.Param> onClick)
	{
		m_Location = location;
		m_OnClick = onClick;
		m_LabelName.text = location.name;
	}

	void OnClick()
	{
		if (m_OnClick != null)
		{
			m_OnClick(m_Location);
		}
	}
}
