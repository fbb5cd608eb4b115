using UnityEngine;

/// <summary>
/// The area's normal/hard switch (shown once the area is cleared): it shows the difficulty chosen
/// last; a tap switches it and reopens the area in that difficulty.
/// </summary>
public class UI_AreaDifficultButton : MonoBehaviour
{
	[SerializeField] private UISprite m_SpriteDifficult;

	void OnEnable()
	{
		m_SpriteDifficult.spriteName = Singleton<GlobalDataManager>.I.m_CommonSaveData.isLastDifficultHard ? "area_btn_hard" : "area_btn_normal";
	}

	void OnClick()
	{
		Singleton<GlobalDataManager>.I.m_CommonSaveData.isLastDifficultHard = !Singleton<GlobalDataManager>.I.m_CommonSaveData.isLastDifficultHard;
		Singleton<OutGameManager>.I.ChangeScene(OutGameManager.Scene.Area);
	}

	/// <summary>
	/// The area screen is going: any running tween on the button stops.
	/// </summary>
	public void CleanUp()
	{
		iTween.Stop(gameObject);
	}
}
