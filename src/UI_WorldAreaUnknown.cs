//
//  World Areaが開放されていない
//
using UnityEngine;

public class UI_WorldAreaUnknown : MonoBehaviour
{
	System.Action<UI_WorldAreaUnknown> m_OnClick;
	
	public void OpenImmediate (System.Action<UI_WorldAreaUnknown> onClick)
	{
		m_OnClick = onClick;
	}

	/// <summary>
	/// The switch matches no button names, so any button passes the same click to the callback
	/// stored by OpenImmediate.
	/// </summary>
	public void OnButton(GameObject buttonObj)
	{
		switch(buttonObj.name)
		{
			default: break;
		}
		if(m_OnClick != null)
			m_OnClick(this);
	}
}
