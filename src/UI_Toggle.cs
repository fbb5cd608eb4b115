using UnityEngine;

/// <summary>
/// An on/off switch of the options: SetValid shows the on or the off sprite.
/// </summary>
public class UI_Toggle : MonoBehaviour
{
	[SerializeField] private GameObject m_On;
	[SerializeField] private GameObject m_Off;

	public void SetValid(bool isValid)
	{
		m_On.SetActive(isValid);
		m_Off.SetActive(!isValid);
	}
}
