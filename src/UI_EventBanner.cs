using UnityEngine;

/// <summary>
/// The event banner on the area map; it is hidden while other panels (daily bonus, coop search)
/// are in front.
/// </summary>
public class UI_EventBanner : MonoBehaviour
{
	public void SetEnable(bool is_active)
	{
		gameObject.SetActive(is_active);
	}
}
