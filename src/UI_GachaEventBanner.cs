using UnityEngine;
using System;

/// <summary>
/// A gacha event banner: its image and where a tap leads (news, draw, story), set by the gacha
/// screen, which also sets m_OnButton.
/// </summary>
public class UI_GachaEventBanner : MonoBehaviour
{
	public class BannerInfo<T> where T : GachaMaster
	{
		public GachaMaster.LINK_TYPE LinkType;
		public string LinkUrl = string.Empty;
		public T master;
	}

	[SerializeField] private UITexture m_TextureBanner;
	[SerializeField] private Collider m_Collider;

	public BannerInfo<GachaMaster> charaBannerInfo = new BannerInfo<GachaMaster>();
	public BannerInfo<GachaWeaponInfoModel.Param.Info> weaponBannerInfo = new BannerInfo<GachaWeaponInfoModel.Param.Info>();
	public Action<UI_GachaEventBanner> m_OnButton;

	public float Height { get { return m_TextureBanner.height; } }

	public void Setup(AssetModel asset)
	{
		m_TextureBanner.mainTexture = asset.asset as Texture2D;
		m_TextureBanner.MakePixelPerfect();
	}

	public void SetEnableHit(bool isEnable)
	{
		m_Collider.enabled = isEnable;
	}

	void OnClick()
	{
		if (m_OnButton != null)
		{
			m_OnButton(this);
		}
	}
}
