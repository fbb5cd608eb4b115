using UnityEngine;
using System;

/// <summary>
/// Confirmation of a building from the town shop or of a building's level up: its title, picture,
/// description, cost and build time. OK (only when the player can pay) reports true, Cancel false.
/// During the build tutorial a finger points at OK and Cancel is off. The save name is the key
/// under which the building's "seen" flag is kept (empty when the building is not in the town
/// master).
/// </summary>
public class UI_BuildingConfirm : UIController
{
	[SerializeField] private UI_BuildingConfirmTitle m_Title;
	[SerializeField] private UITexture m_TextureImage;
	[SerializeField] private UILabel m_LabelDescription;
	[SerializeField] private UILabel m_LabelCost;
	[SerializeField] private UILabel m_LabelTime;
	[SerializeField] private UIButton m_ButtonOK;
	[SerializeField] private UIButton m_ButtonCancel;

	private Action<bool> m_OnComplete;

	//!< The building last opened.
	public int BuildingId { get; private set; }

	public static string GetBuildingItemSaveName(int buildingId)
	{
		BuildingModel.Param master = Singleton<GlobalDataManager>.I.townMaster.cityBuildingMasterArr.Find(o => o.bId == buildingId);
		return master == null ? string.Empty : "building_" + buildingId;
	}

	/// <summary>
	/// Shows building buildingId at level (the level it is built at, or reaches by the level up).
	/// </summary>
	public void Open(int buildingId, int level, bool isLevelUp, Action<bool> onComplete)
	{
		BuildingId = buildingId;
		m_OnComplete = onComplete;
		BuildingModel.Param data = Singleton<GlobalDataManager>.I.townMaster.cityBuildingMasterArr.Find(o => o.bId == buildingId);
		BuildingModel.BuildingInfo info = data.cityBuildlingLevelMasterArr.Find(o => o.bLevel == level);
		float posY = 0f;
		m_Title.Setup(ref posY, data, info, isLevelUp);
		m_LabelDescription.text = data.description;
		m_LabelCost.text = info.crystal > 0 ? info.crystal.ToString("#,0") : info.money.ToString("#,0");
		// 建設時間 h:mm:ss
		m_LabelTime.text = TimeSpan.FromSeconds(info.buildTime).ToString();
		UserStatusModel.Param status = Singleton<GlobalDataManager>.I.m_Player.status;
		m_ButtonOK.isEnabled = status.money >= info.money && status.crystal >= info.crystal;
		m_TextureImage.gameObject.SetActive(false);
		Singleton<ResourceManager>.I.LoadAsyncRequest(info.GetImagePath(), this, (asset) =>
		{
			if (m_TextureImage != null)
			{
				m_TextureImage.gameObject.SetActive(true);
				m_TextureImage.mainTexture = asset.asset as Texture2D;
			}
		}, true, false, true);
		gameObject.SetActive(true);
	}

	public void SetTutorial(bool isTutorial)
	{
		m_ButtonCancel.isEnabled = !isTutorial;
		DestroyFinger(true);
		if (isTutorial)
		{
			CreateFinger(m_ButtonOK.gameObject);
		}
	}

	void OnButtonOK()
	{
		Close(true);
	}

	void OnButtonCancel()
	{
		Close(false);
	}

	private void Close(bool result)
	{
		DestroyFinger(true);
		gameObject.SetActive(false);
		Action<bool> onComplete = m_OnComplete;
		m_OnComplete = null;
		if (onComplete != null)
		{
			onComplete(result);
		}
	}
}
