using UnityEngine;
using System.Collections;

/// <summary>
/// 酒場: the inn screen group. It is made once and kept (hidden) across scenes; its background is
/// loaded before each out-game scene opens, and its weapon UI is refreshed after weapon changes.
/// </summary>
public class UI_Inn : UIController
{
	private const string BGPath = "OutGame/Inn/Prefabs/InnBG.prefab";

	[SerializeField] private GameObject m_BGRoot;
	[SerializeField] private UI_WeaponEditList m_WeaponEditList;

	private GameObject m_BG;

	/// <summary>
	/// Loads the inn background once; later calls find it loaded.
	/// </summary>
	public IEnumerator LoadAsyncBG()
	{
		if (m_BG != null)
		{
			yield break;
		}
		// Run by OutGameManager's coroutine: the inn itself is hidden then and cannot run one.
		yield return Singleton<ResourceManager>.I.LoadAsync(BGPath, this, (asset) =>
		{
			GameObject prefab = asset.asset as GameObject;
			if (prefab != null)
			{
				m_BG = Instantiate(prefab) as GameObject;
				m_BG.transform.parent = m_BGRoot.transform;
				m_BG.transform.localPosition = Vector3.zero;
				m_BG.transform.localScale = Vector3.one;
			}
		});
	}

	/// <summary>
	/// Shows the player's money and the units' equipment again in the inn's weapon list.
	/// </summary>
	public void InitWeaponUI()
	{
		if (m_WeaponEditList != null && m_WeaponEditList.gameObject.activeSelf)
		{
			m_WeaponEditList.UpdateMoney();
			m_WeaponEditList.UpdateUnitEquipIcons();
		}
	}
}
