using UnityEngine;
using System;

/// <summary>
/// A location on the area map: its name and state marks (new, cleared, all sub missions, secret),
/// its picture (texture mode) or the prefab's sprite, the current-location cursor and a tutorial
/// finger. The locators hold the epic monster and the location's effect. A tap hands the location
/// to the callback given to Open.
/// </summary>
public class UI_AreaLocation : MonoBehaviour
{
	[SerializeField] private bool m_IsEventLocation;		//!< the event icon's prefab (UI_AreaLocationEvent)
	[SerializeField] private UILabel m_LabelName;
	[SerializeField] private UITexture m_TextureIcon;
	[SerializeField] private GameObject m_SpriteIcon;
	[SerializeField] private GameObject m_NewMark;
	[SerializeField] private GameObject m_ClearMark;
	[SerializeField] private GameObject m_CompleteMark;
	[SerializeField] private GameObject m_SecretMark;
	[SerializeField] private GameObject m_LockMark;
	[SerializeField] private GameObject m_Cursor;
	[SerializeField] private GameObject m_TutorialFinger;
	[SerializeField] private Collider m_Collider;

	public Transform m_EffectLocator;
	public Transform m_MonsterLocator;

	public LocationModel.Param m_Location;
	public bool isLock;			//!< BP が足りず入れない
	public bool isAvailable;	//!< 再挑戦の待ち時間が過ぎている

	private QuestModel.Param.Status m_Status;
	private Action<UI_AreaLocation> m_OnClick;

	public bool IsEventLocation { get { return m_IsEventLocation; } }
	public bool IsTextureMode { get; private set; }

	public void Open(LocationModel.Param location, QuestModel.Param.Status status, bool isCompletedAndSubMissionComplete, bool isSecret, Texture2D tex, Camera camera3D, Action<UI_AreaLocation> onClick)
	{
		m_Location = location;
		m_Status = status;
		m_OnClick = onClick;
		isLock = location != null && !string.IsNullOrEmpty(location.lockBpName);
		isAvailable = location == null || location.IsAvailable;

		if (m_LabelName != null)
		{
			m_LabelName.text = location != null ? location.name : string.Empty;
		}
		IsTextureMode = tex != null;
		m_TextureIcon.gameObject.SetActive(IsTextureMode);
		m_TextureIcon.mainTexture = tex;
		m_SpriteIcon.SetActive(!IsTextureMode);
		m_NewMark.SetActive(status == QuestModel.Param.Status.New);
		m_ClearMark.SetActive(status == QuestModel.Param.Status.ClearedHalfway);
		m_CompleteMark.SetActive(isCompletedAndSubMissionComplete);
		m_SecretMark.SetActive(isSecret);
		m_LockMark.SetActive(isLock);
		m_Cursor.SetActive(false);
		m_TutorialFinger.SetActive(false);

		BillBoard billBoard = GetComponent<BillBoard>();
		if (billBoard != null)
		{
			billBoard.m_Camera = camera3D;
		}
	}

	public void SetButtonEnable(bool isEnable)
	{
		m_Collider.enabled = isEnable;
	}

	/// <summary>
	/// During the tutorial a finger points at a location not tried yet.
	/// </summary>
	public void SetTutorialFingerEnable(bool is_enable)
	{
		m_TutorialFinger.SetActive(is_enable && m_Status == QuestModel.Param.Status.New && Singleton<GlobalDataManager>.I.m_Tutorial.IsTutorial());
	}

	//! 現在地の強調
	public void PlayAnimation()
	{
		m_Cursor.SetActive(true);
	}

	public void StopAnimation()
	{
		m_Cursor.SetActive(false);
	}

	void OnClick()
	{
		if (m_OnClick != null)
		{
			m_OnClick(this);
		}
	}
}
