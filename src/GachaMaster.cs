using System.Collections.Generic;

/// <summary>
/// One character gacha of the gacha list: its price and draw count, the button and banner images,
/// where the banner links to, and the cards it advertises.
/// </summary>
[System.Serializable]
public class GachaMaster
{
	public enum GACHA_INDEX
	{
		/// <summary>チュートリアルのガチャ</summary>
		TUTORIAL = 1,
	}

	public enum LINK_TYPE
	{
		NONE		= 0,
		/// <summary>お知らせを開く</summary>
		NEWS		= 1,
		/// <summary>ガチャを引く</summary>
		EXE_GACHA	= 2,
		/// <summary>会話を再生する</summary>
		STORY		= 3,
	}

	/// <summary>
	/// Where the banner goes: right above this gacha's button, or all together at the top of the
	/// list.
	/// </summary>
	public enum AD_PLACEMENT_TYPE
	{
		ImmediatelyAbove	= 0,
		ImmediatelyBelow	= 1,
	}

	/// <summary>
	/// A card the gacha advertises, with its maximum stats for the preview.
	/// </summary>
	[System.Serializable]
	public class CardAd
	{
		public int cId;
		public string name = string.Empty;
		public string preName = string.Empty;
		public int rar;
		public int motionType;
		public int maxHp;
		public int maxSp;
		public int maxAtk;
		public int maxDef;
		public int maxHit;
		public int maxAgi;

		/// <summary>
		/// The weapon type is the card id's 100000s digit.
		/// </summary>
		public Refer.WeaponType WeaponType()
		{
			return (Refer.WeaponType)( cId / 100000 % 10 );
		}
	}

	public int id;
	/// <summary>1回に引く数 (1 または 11)</summary>
	public int num;
	public int crystalNum;
	public string description = string.Empty;
	public string bannerImg = string.Empty;
	public string buttonImg = string.Empty;
	public int linkType;
	/// <summary>リンク先 (NEWS は APP_HOST からのパス, STORY は会話のパス)</summary>
	public string linkUrl = string.Empty;
	public int adPlacementType;
	public List<CardAd> cardAds = new List<CardAd>();

	public GACHA_INDEX Id { get { return (GACHA_INDEX)id; } }
	public LINK_TYPE LinkType { get { return (LINK_TYPE)linkType; } }
	public AD_PLACEMENT_TYPE AdPlacementType { get { return (AD_PLACEMENT_TYPE)adPlacementType; } }

	public string PathBannerImg { get { return "Gacha/Banner/" + bannerImg + ".png"; } }
	public string PathButtonImg { get { return "Gacha/Button/" + buttonImg + ".png"; } }

	/// <summary>
	/// The news page of a NEWS link.
	/// </summary>
	public string NewsLinkUrl
	{
		get { return Singleton<NotificationManager>.I.ReplaceUrl( App.Network.NetworkManager.APP_HOST + linkUrl ); }
	}
}
