using System;
using UnityEngine;

/// <summary>
/// A location on the area map: where it is drawn, its background, and for epic locations the epic
/// monster shown on the map and the weapon it drops.
/// </summary>
public class LocationModel : BaseModel
{
	const string ImagePath	= "Location/{0:D5}/bg.png";
	const string PrefabPath	= "Location/Prefabs/location_{0:D5}.prefab";

	[Serializable]
	public class Param
	{
		/// <summary>
		/// エピックモンスター
		/// </summary>
		[Serializable]
		public class Epic
		{
			public int epicId;
			public int monsterId;
			public string motionName = string.Empty;
			public float monsterPosX;
			public float monsterPosY;
			public float monsterScale = 1.0f;
			public float monsterRotation;
			/// <summary>ドロップ武器</summary>
			public WeaponModel.Param weapon = new WeaponModel.Param();
		}

		public int locationId;
		public string name = string.Empty;
		/// <summary>マップ上のアイコン名</summary>
		public string iconName = string.Empty;
		public int posX;
		public int posY;
		/// <summary>足跡をたどる前のロケーション (0: なし)</summary>
		public int prevLocationId;
		/// <summary>解放に必要なBP称号</summary>
		public string lockBpName = string.Empty;
		/// <summary>1: 隠しロケーション</summary>
		public int secretFlag;
		/// <summary>イベント背景画像名 (空: ロケーションのPrefabを使う)</summary>
		public string eventBgImage = string.Empty;
		/// <summary>次に挑戦できる時刻 (UNIX秒, 0: いつでも)</summary>
		public int nextChallengeTime;
		/// <summary>null: エピックでない</summary>
		public Epic epic;

		public Vector2 Pos { get { return new Vector2( posX, posY ); } }

		public bool IsEpic() { return epic != null && epic.epicId > 0; }

		public bool IsSecret() { return secretFlag != 0; }

		public bool IsEventBgImage() { return !string.IsNullOrEmpty( eventBgImage ); }

		/// <summary>
		/// Time left until the location can be challenged again; zero or less when it can.
		/// </summary>
		public TimeSpan RemainingTime
		{
			get
			{
				if ( nextChallengeTime <= 0 )
				{
					return TimeSpan.Zero;
				}
				return GlobalDataManager.UnixEpoch.AddSeconds( nextChallengeTime ) - Singleton<GlobalDataManager>.I.m_CurrentTime;
			}
		}

		public bool IsAvailable { get { return RemainingTime <= TimeSpan.Zero; } }

		/// <summary>
		/// The background image: the event image when it has one, else the location's own.
		/// </summary>
		public string GetImageAssetPath()
		{
			return IsEventBgImage() ? AreaModel.GetEventImageAssetPath( eventBgImage ) : string.Format( ImagePath, locationId );
		}

		public string GetPrefabAssetPath()
		{
			return string.Format( PrefabPath, locationId );
		}
	}
}
