/*
 * Town carpenter panel that shows idle and total carpenters and enables the add button only while
 * the town is below its maximum. It slides in and out from the left and opens the add dialog on
 * demand. Open and Close both hide the add dialog, so the panel always starts and ends with it
 * hidden.
 */
using UnityEngine;

public class CarpenterMenu : MonoBehaviour {
	[SerializeField]
	GameObject carpenterObject;
		
	[SerializeField]
	UIButton addCarpenterButton;
	
	[SerializeField]
	UILabel carpenterValueLabel;
	
	[SerializeField]
	CarpenterAddMenu carpenterAddMenu;
	
	public void Open()
	{
		gameObject.SetActive(true);
		carpenterAddMenu.gameObject.SetActive(false);
	}
	
	public void Close()
	{
		gameObject.SetActive(false);
		carpenterAddMenu.gameObject.SetActive(false);
	}

	public void ScreenIn(float time = 1.0f)
	{
		// A time of zero snaps the panel to its final position with no tween. Otherwise the panel
		// starts 300 units to the left and eases to the origin.
		if (0 == time)
		{
			carpenterObject.transform.localPosition = Vector3.zero;
			return;
		}
		carpenterObject.transform.localPosition = new Vector3(-300.0f, 0.0f);
		iTween.MoveTo(carpenterObject.gameObject, iTween.Hash("position", Vector3.zero , "islocal", true, "time", time, "easetype", iTween.EaseType.easeOutExpo, "oncomplete", (System.Action) (() =>
		{
			foreach (UIPanel panel in carpenterObject.gameObject.GetComponentsInChildren<UIPanel>())
			{
				panel.Refresh();
			}			
		})));
	}
	
	public void ScreenOut(float time = 1.0f)
	{
		if (0 == time)
		{
			carpenterObject.transform.localPosition = new Vector3(-300.0f, 0.0f);
			return;
		}
		carpenterObject.transform.localPosition = Vector3.zero;
		iTween.MoveTo(carpenterObject.gameObject, iTween.Hash("position", new Vector3(-300.0f, 0.0f) , "islocal", true, "time", time, "easetype", iTween.EaseType.easeOutExpo));
	}
	
	public void Refresh()
	{
		// Adding is allowed only while carpenterNum is below carpenterNumMax; when the two values
		// are equal the button is disabled.
		if (Singleton<GlobalDataManager>.I.townMaster.carpenterNumMax > Singleton<GlobalDataManager>.I.m_Player.town.carpenterNum)
		{
			addCarpenterButton.isEnabled = addCarpenterButton.collider.enabled = true;
		}
		else
		{
			addCarpenterButton.isEnabled = addCarpenterButton.collider.enabled = false;
		}
		
		// Shows idle over total carpenters, so 3 carpenters with 1 at work gives "2/3".
		carpenterValueLabel.text = (Singleton<GlobalDataManager>.I.m_Player.town.carpenterNum - Singleton<TownManager>.I.GetWorkCarpenters()).ToString() + "/" + Singleton<GlobalDataManager>.I.m_Player.town.carpenterNum.ToString();
	}
	
	void OnButtonCarpenter()
	{
		carpenterAddMenu.Open();
	}
}
