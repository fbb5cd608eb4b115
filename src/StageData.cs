using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// ステージ (マップ) のデータ (asset "Stage/&lt;stageId:D8&gt;.asset"): its field model, music,
/// environment, and where the players start, enemies spawn, objects stand and the goals lead.
/// </summary>
public class StageData : ScriptableObject
{
	/// <summary>配置物の置き場所</summary>
	[System.Serializable]
	public class PlacementObject
	{
		public int id;					//!< 配置物のID (カテゴリ*10000+番号)
		public Vector3 position;
		public Vector3 rotation;		//!< オイラー角
		public Vector3 scale;			//!< ゼロはプレハブのまま
		public int eventId;
		public bool isBreakTarget;		//!< 壊すとクリアになる物か
		public bool isDefenceTarget;	//!< 守る物か
	}

	/// <summary>プレイヤーの開始位置</summary>
	[System.Serializable]
	public class StartPoint
	{
		public Vector3 position;
		public Vector3 rotation;		//!< オイラー角
	}

	/// <summary>敵の出現位置</summary>
	[System.Serializable]
	public class SpawnPoint
	{
		public int spawnId;
		public Vector3 position;
		public Vector3 rotation;
		public float radius = 1.0f;		//!< この範囲に散らばって出る
	}

	/// <summary>次のステージへのワープ (敵を倒すと現れる)</summary>
	[System.Serializable]
	public class Goal
	{
		public Vector3 position;
		public Vector3 rotation;
		public int stageId;				//!< 行き先
		public int startIndex = -1;		//!< 行き先の開始位置 (-1: 最初の位置)
	}

	public string mapModelName;						//!< フィールドのモデル (AssetModel.MapModel)
	public Vector2 fieldSize = new Vector2(50.0f, 50.0f);	//!< フィールドの大きさ (属性テクスチャの範囲)
	public bool isBoss;								//!< ボスステージか
	public string defaultBgmId = string.Empty;		//!< BGM (SoundManager.BGM の名前)
	public string defaultBgmId2 = string.Empty;		//!< ハードモードのBGM
	public Refer.StageCategory category;
	public Refer.TimeZone timeZone;
	public Refer.Weather weather;
	public List<StartPoint> startPoints = new List<StartPoint>();
	public List<SpawnPoint> spawnPoints = new List<SpawnPoint>();
	public List<PlacementObject> placementObjects = new List<PlacementObject>();
	public List<Goal> goals = new List<Goal>();

	public bool IsBoss
	{
		get { return isBoss; }
	}

	public string DefaultBgmID
	{
		get { return defaultBgmId; }
	}

	public string DefaultBgmID2
	{
		get { return defaultBgmId2; }
	}

	/// <summary>時間帯</summary>
	public Refer.TimeZone TimeZone1
	{
		get { return timeZone; }
	}

	/// <summary>
	/// ステージのデータを読む (読んだ物は GlobalDataManager.m_StageDatas に置く). Null when missing.
	/// </summary>
	public static StageData Load(int stageId)
	{
		string path = AssetModel.StageData.GetAssetPath(stageId);
		Dictionary<string, StageData> datas = Singleton<GlobalDataManager>.I.m_StageDatas;
		StageData data;
		if (datas.TryGetValue(path, out data) && data != null)
		{
			return data;
		}
		data = Singleton<ResourceManager>.I.Load(path) as StageData;
		if (data == null)
		{
			Debug.LogError("StageData not found: " + path);
			return null;
		}
		datas[path] = data;
		return data;
	}
}
