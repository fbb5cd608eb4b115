/*
 * Copies the player's gold and crystal totals into two labels every frame, reading the player
 * model cached in Start.
 */
using UnityEngine;

/// <summary>
/// 所持ゴールド・クリスタル表示
/// </summary>
public class TopInfoMenu : MonoBehaviour
{
	[SerializeField]
	private UILabel	goldText;
	[SerializeField]
	private UILabel	crystalText;
	
	private PlayerModel.Param player;
	
	void Start()
	{
		player = Singleton<GlobalDataManager>.I.m_Player;
	}

	void Update()
	{
		goldText.text = player.status.gold.ToString();
		crystalText.text = player.status.crystal.ToString();
	}
}
