using UnityEngine;

/// <summary>
/// The player's settings (sound, camera, layout, graphics). Kept in the save data, not sent by the
/// server.
/// </summary>
public class ConfigModel : BaseModel
{
	[System.Serializable]
	public class Param
	{
		public enum HandednessType
		{
			R = 0,
			L = 1,
		}

		/// <summary>
		/// Unknown: never chosen, the handedness side is used.
		/// </summary>
		public enum MiniMapPos
		{
			Unknown = 0,
			R = 1,
			L = 2,
		}

		public enum FriendIconPos
		{
			Unknown = 0,
			R = 1,
			L = 2,
		}

		/// <summary>
		/// Unknown: never chosen, the side opposite the handedness is used.
		/// </summary>
		public enum SkillButtonPos
		{
			Unknown = 0,
			R = 1,
			L = 2,
		}

		public enum GraphicsModeType
		{
			Performance = 0,
			Quality = 1,
			/// <summary>推奨設定の呼び名</summary>
			Natural = Performance,
			Kawaii = Quality,
		}

		public enum CameraShakeType
		{
			None = 0,
		}

		public enum SortOrder
		{
			Desc = 0,
			Asc = 1,
			Ascending = Asc,
		}

		public enum SortTypeWeapon
		{
			Date,
			Rare,
			Level,
			Evol,
			ATK,
			DEF,
			HIT,
			AGI,
			Total,
			Sell,
			Style,
		}

		public enum SortTypeCharacter
		{
			Date,
			Level,
			HP,
			SP,
			ATK,
			DEF,
			HIT,
			Cost,
			Rare,
			Total,
			Exceed,
			Love,
		}

		/// <summary>
		/// Weapon type filters have the values of Refer.WeaponType; rarity r has the value r + 10.
		/// </summary>
		public enum FilterTypeWeapon
		{
			Sword		= (int)Refer.WeaponType.Sword,
			Axe			= (int)Refer.WeaponType.Axe,
			Bow			= (int)Refer.WeaponType.Bow,
			Rod			= (int)Refer.WeaponType.Rod,
			Glove		= (int)Refer.WeaponType.Glove,
			Spear		= (int)Refer.WeaponType.Spear,
			DoubleSword	= (int)Refer.WeaponType.DoubleSword,
			RiderLance	= (int)Refer.WeaponType.RiderLance,
			Rare1		= RarityFilterBase + 1,
			Rare2		= RarityFilterBase + 2,
			Rare3		= RarityFilterBase + 3,
			Rare4		= RarityFilterBase + 4,
			Rare5		= RarityFilterBase + 5,
		}

		/// <summary>
		/// Same values as FilterTypeWeapon: the unit's weapon type, and rarity r as r + 10.
		/// </summary>
		public enum FilterTypeCharacter
		{
			Sword		= (int)Refer.WeaponType.Sword,
			Axe			= (int)Refer.WeaponType.Axe,
			Bow			= (int)Refer.WeaponType.Bow,
			Rod			= (int)Refer.WeaponType.Rod,
			Glove		= (int)Refer.WeaponType.Glove,
			Spear		= (int)Refer.WeaponType.Spear,
			DoubleSword	= (int)Refer.WeaponType.DoubleSword,
			RiderLance	= (int)Refer.WeaponType.RiderLance,
			Rare1		= RarityFilterBase + 1,
			Rare2		= RarityFilterBase + 2,
			Rare3		= RarityFilterBase + 3,
			Rare4		= RarityFilterBase + 4,
			Rare5		= RarityFilterBase + 5,
		}

		const int RarityFilterBase = 10;

		public static bool IsWeaponFilter_Of_FilterTypeWeapon( FilterTypeWeapon type )
		{
			return (int)type <= RarityFilterBase;
		}

		public static bool IsRarityFilter_Of_FilterTypeWeapon( FilterTypeWeapon type )
		{
			return (int)type > RarityFilterBase;
		}

		// サウンド (0..1)
		public float volumeBgm = 1.0f;
		public float volumeSe = 1.0f;
		public float volumeVoice = 1.0f;

		// カメラ
		public float cameraRotate = 0.5f;
		public float cameraSlide = 0.5f;
		/// <summary>揺れの強さ (0: 揺れない)</summary>
		public int cameraShake = 3;
		public bool cameraAttackHitZoomIn = true;
		public float cameraDefaultDistanceRate = 0.5f;
		public bool cameraZoom = true;

		// 画面
		public bool isValidSkillProduction = true;
		public HandednessType handednessType = HandednessType.R;
		public MiniMapPos miniMap = MiniMapPos.Unknown;
		public FriendIconPos friendIcon = FriendIconPos.Unknown;
		public SkillButtonPos skillButton = SkillButtonPos.Unknown;

		// 画質
		public GraphicsModeType graphicsMode = GraphicsModeType.Performance;
		/// <summary>フレームレート (0: 30fps .. 1: 60fps)</summary>
		public float qualityFPS = 0.0f;

		public CameraShakeType CameraShake { get { return (CameraShakeType)cameraShake; } }

		public bool IsMiniMapLeft
		{
			get { return miniMap == MiniMapPos.Unknown ? handednessType == HandednessType.L : miniMap == MiniMapPos.L; }
		}

		public bool IsFriendIconLeft
		{
			get { return friendIcon == FriendIconPos.Unknown ? handednessType == HandednessType.L : friendIcon == FriendIconPos.L; }
		}

		public bool IsSkillButtonLeft
		{
			get { return skillButton == SkillButtonPos.Unknown ? handednessType == HandednessType.R : skillButton == SkillButtonPos.L; }
		}

		/// <summary>
		/// 30 to 60 frames a second by qualityFPS, in steps of 10.
		/// </summary>
		public int GetTargetFrameRate()
		{
			return 30 + Mathf.RoundToInt( Mathf.Clamp01( qualityFPS ) * 3 ) * 10;
		}
	}
}
