using UnityEngine;

/// <summary>
/// The UI root of the game: its cameras, the parents that screens and widgets are placed under,
/// and the common UI (dialogs, talks, line dialog, loading hint). Everything is filled by the
/// UI root's prefab.
/// </summary>
public class UIManager : Singleton<UIManager>
{
	/// <summary>
	/// Indices of the common UI's object layers (UI_Common.m_ObjectLayer), back to front.
	/// </summary>
	public static class ObjectLayerIndex
	{
		public const int UI_GAMEGUI = 0;	//!< in-game HUD (virtual stick)
	}

	[SerializeField] private UICamera m_UICamera;				//!< screens' camera
	[SerializeField] private UICamera m_SystemGUICamera;		//!< camera of the system GUI (menu, dialogs)
	[SerializeField] private GameObject m_UIParent;				//!< parent of the out-game screens
	[SerializeField] private GameObject m_SystemGUIParent;		//!< parent of the menu and talks
	[SerializeField] private GameObject m_UILogoRoot;			//!< parent of logos
	[SerializeField] private UIPanel m_UIHpBars;				//!< panel of the characters' life gauges
	[SerializeField] private GameObject m_BossHpBar;			//!< parent of the boss life gauges
	[SerializeField] private GameObject m_UIEnvironmentScreenEffect;	//!< screen effect of the area (rain, snow...)
	[SerializeField] private UI_Common m_CommonUI;

	public UICamera UICamera { get { return m_UICamera; } }
	public UICamera SystemGUICamera { get { return m_SystemGUICamera; } }
	public GameObject UIParent { get { return m_UIParent; } }
	public GameObject SystemGUIParent { get { return m_SystemGUIParent; } }
	public GameObject UILogoRoot { get { return m_UILogoRoot; } }
	public UIPanel UIHpBars { get { return m_UIHpBars; } }
	public GameObject BossHpBar { get { return m_BossHpBar; } }
	public GameObject UIEnvironmentScreenEffect { get { return m_UIEnvironmentScreenEffect; } }
	public UI_Common CommonUI { get { return m_CommonUI; } }

	/// <summary>
	/// Usable width of the life gauges' panel: as the in-game HUD, capped relative to its height.
	/// </summary>
	public float HPBarsPanelWidth
	{
		get
		{
			float pw = m_UIHpBars.width;
			float ph = m_UIHpBars.height;
			return Mathf.Min(pw, ph * Mathf.Min(0.82f, ph / pw));
		}
	}

	public float HPBarsPanelHeight
	{
		get { return m_UIHpBars.height; }
	}

	/// <summary>
	/// Turns every button of the screens and the system GUI back on, after a talk or a tutorial
	/// turned some of them off.
	/// </summary>
	public void RestoreButtonsEnable()
	{
		foreach (GameObject root in new GameObject[] { m_UIParent, m_SystemGUIParent })
		{
			if (root == null)
			{
				continue;
			}
			foreach (UIButton button in root.GetComponentsInChildren<UIButton>(true))
			{
				button.isEnabled = true;
			}
		}
	}
}
