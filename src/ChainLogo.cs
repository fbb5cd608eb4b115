using UnityEngine;

/// <summary>
/// The chain (combo) logo of the HUD: shown by the in-game manager while hits follow each other,
/// it shows the current chain count.
/// </summary>
public class ChainLogo : MonoBehaviour
{
	[SerializeField] private UILabel m_LabelCount;

	void Update()
	{
		m_LabelCount.text = Singleton<InGameManager>.I.ChainCount.ToString();
	}
}
