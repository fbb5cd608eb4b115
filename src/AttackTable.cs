using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

/// <summary>
/// 攻撃データのテーブル.
/// The rows come from the text asset Data/AttackTable (a JSON array of Data), read on first use.
/// </summary>
public class AttackTable
{
	/// <summary>
	/// 当たり判定1つ分のデータ
	/// </summary>
	[System.Serializable]
	public class HitData
	{
		/// <summary>Values of target (Refer.AttackTarget numbering).</summary>
		public static class Target
		{
			public const int Others = (int)Refer.AttackTarget.FriendWithoutMyself;
			public const int Another = (int)Refer.AttackTarget.AllWithoutMyself;
		}

		public int attackId;
		public int orderId;
		public int knockBack;
		public int knockBackSpeed;
		public int faint;
		public int stat;			//!< 状態異常 (Refer.AbnormalState)
		public int statGain;
		public int statVal1;
		public int statVal2;
		public int value;			//!< 威力 (type により固定値か率)
		public int targetType;		//!< 種族指定 (0 は指定なし)
		public int target;			//!< 効果対象 (Refer.AttackTarget)
		public int effect;			//!< 効果 (Refer.Status)
		public int type;			//!< 値の種類 (Refer.ValueType)
		public int placementObjectId;
		public int elem;
		public int elemAtk;
		public int attribute;

		// ブレンドデータの汎用値
		public float Num0;
		public float Num1;
		public float Num2;
		/// <summary>
		/// The int views truncate the stored float toward zero, so 1.7 in Num0 reads as 1.
		/// </summary>
		public int num0 { get { return (int)Num0; } set { Num0 = value; } }
		public int num1 { get { return (int)Num1; } set { Num1 = value; } }
		public int num2 { get { return (int)Num2; } set { Num2 = value; } }
	}

	/// <summary>
	/// 攻撃1つ分のデータ
	/// </summary>
	[System.Serializable]
	public class Data
	{
		public int id;
		public string actionId;		//!< アクション (Action/<actionId>.asset)
		public List<HitData> hitDatas = new List<HitData>();
	}

	private static Dictionary<int, Data> datas;

	public static Dictionary<int, Data> Datas
	{
		get
		{
			if (datas == null)
			{
				// The dictionary exists before the asset is read, so a missing asset leaves the
				// table empty for good. It is not loaded again.
				datas = new Dictionary<int, Data>();
				TextAsset asset = Resources.Load("Data/AttackTable") as TextAsset;
				List<Data> rows = (asset == null) ? new List<Data>() : JsonConvert.DeserializeObject<List<Data>>(asset.text);
				foreach (Data data in rows)
				{
					// Each hit knows its attack and its index in hitDatas.
					for (int i = 0; i < data.hitDatas.Count; i++)
					{
						// attackId and orderId are always overwritten here, so any values for them
						// in the JSON are ignored.
						data.hitDatas[i].attackId = data.id;
						data.hitDatas[i].orderId = i;
					}
					// A later row with the same id replaces an earlier one.
					datas[data.id] = data;
				}
			}
			return datas;
		}
	}

	/// <summary>
	/// クエストで使うアクションスキルの攻撃が出すエフェクトのID.
	/// RaceKillerAdd and RevengeBarrier hits name their effect in num2.
	/// </summary>
	public static List<int> GetEffectIds(QuestGenerateModel.Param quest)
	{
		List<int> ids = new List<int>();
		// A null quest or a quest with no action skills gives an empty list.
		if (quest == null || quest.actionSkills == null)
		{
			return ids;
		}
		foreach (QuestGenerateModel.ActionSkill actionSkill in quest.actionSkills)
		{
			ActionSkillTable.Data skill;
			// Unknown skills and unknown attacks are skipped.
			if (!ActionSkillTable.Datas.TryGetValue(actionSkill.skillId, out skill))
			{
				continue;
			}
			foreach (int attackId in skill.attackIds)
			{
				Data data;
				if (!Datas.TryGetValue(attackId, out data))
				{
					continue;
				}
				foreach (HitData hit in data.hitDatas)
				{
					bool hasEffect = hit.effect == (int)Refer.Status.RaceKillerAdd || hit.effect == (int)Refer.Status.RevengeBarrier;
					// Only positive ids are kept, each once, in the order first seen.
					if (hasEffect && 0 < hit.num2 && !ids.Contains(hit.num2))
					{
						ids.Add(hit.num2);
					}
				}
			}
		}
		return ids;
	}
}
