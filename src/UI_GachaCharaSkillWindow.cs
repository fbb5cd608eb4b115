using UnityEngine;

/// <summary>
/// The skill window of a featured gacha character. The featured card (GachaMaster.CardAd) carries
/// no skill data, so the window shows what its prefab holds; Setup shows it, Close hides it.
/// </summary>
public class UI_GachaCharaSkillWindow : MonoBehaviour
{
	public void Setup(GachaMaster.CardAd card)
	{
		gameObject.SetActive(true);
	}

	public void Close()
	{
		gameObject.SetActive(false);
	}
}
