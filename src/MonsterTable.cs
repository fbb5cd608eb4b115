/*
 * Keeps the monster rows by id, built on the first read of Datas from a JSON text asset through
 * Json.NET and cached for every later read.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

/// <summary>
/// モンスターのテーブル.
/// The rows come from the text asset Data/MonsterTable (a JSON array of Data), read on first use.
/// </summary>
public class MonsterTable
{
	[System.Serializable]
	public class Data
	{
		public int id;
		public string monsterName;
		public int modelId;
		public float height;
		/// <summary>
		/// Fields absent from a JSON row keep these initial values: speed 1, skillBlock 100 and an
		/// empty skill list.
		/// </summary>
		public float speed = 1.0f;
		public int race;
		public int race2;
		public int race3;
		public List<int> skills = new List<int>();	//!< アクションスキルID

		// 属性耐性
		public int fireBlock;
		public int waterBlock;
		public int thunderBlock;
		public int darkBlock;
		public int lightBlock;
		// 武器属性耐性
		public int slashBlock;
		public int beatBlock;
		public int stabBlock;
		public int magicBlock;
		// 状態異常耐性
		public int knockBack1;
		public int knockBack2;
		public int knockBack3;
		public int faint;
		public int flame;
		public int slow;
		public int shock;
		public int poison;
		public int dark;
		public int freeze;
		public int sleep;
		public int skillBlock = 100;
	}

	private static Dictionary<int, Data> datas;

	public static Dictionary<int, Data> Datas
	{
		get
		{
			if (datas == null)
			{
				datas = new Dictionary<int, Data>();
				TextAsset asset = Resources.Load("Data/MonsterTable") as TextAsset;
				// A missing asset leaves an empty table, which is still cached, so later reads
				// don't try again.
				List<Data> rows = (asset == null) ? new List<Data>() : JsonConvert.DeserializeObject<List<Data>>(asset.text);
				foreach (Data data in rows)
				{
					// When two rows share an id, the later one wins.
					datas[data.id] = data;
				}
			}
			return datas;
		}
	}
}
