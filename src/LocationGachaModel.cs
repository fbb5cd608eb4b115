/// <summary>
/// A map gacha: a gacha placed on the area map, by itself or at a location, that unlocks with
/// the location.
/// </summary>
public class LocationGachaModel : BaseModel
{
	[System.Serializable]
	public class Param
	{
		public enum GachaType
		{
			Character	= 1,
			Weapon		= 2,
		}

		/// <summary>マップガチャID</summary>
		public int id;
		/// <summary>置かれているロケーション</summary>
		public int locationId;
		public string locationName = string.Empty;
		public int gachaType;
		public int posX;
		public int posY;
		public float scale = 1.0f;
		/// <summary>マップに置くモデル名</summary>
		public string prefabName = string.Empty;
		public string effectName = string.Empty;

		public bool isCharacter() { return gachaType == (int)GachaType.Character; }

		public bool isWeapon() { return gachaType == (int)GachaType.Weapon; }

		public string getPrefabString()
		{
			return string.Format( "Area/MapGacha/Prefabs/{0}.prefab", prefabName );
		}

		public string getEffectPrefabString()
		{
			return string.Format( "Area/MapGacha/Prefabs/{0}.prefab", effectName );
		}
	}
}
