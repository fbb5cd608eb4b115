using UnityEngine;

/// <summary>
/// Asks for a store review: Review opens the game's store page, both buttons close the dialog.
/// </summary>
public class UI_ReviewDialog : MonoBehaviour
{
	public void Open()
	{
		gameObject.SetActive(true);
	}

	void OnButtonReview()
	{
		Native.launchMyselfMarket();
		Destroy(gameObject);
	}

	void OnButtonClose()
	{
		Destroy(gameObject);
	}
}
