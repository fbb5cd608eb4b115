using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

/// <summary>
/// アクションスキルのテーブル.
/// The rows come from the text asset Data/ActionSkillTable (a JSON array of Data), read on first use.
/// </summary>
public class ActionSkillTable
{
	[System.Serializable]
	public class Data
	{
		public int skillId;
		public string skillName = string.Empty;		//!< スキル名
		public Refer.ActionSkillCategory category;
		public int sp;								//!< 必要SP
		public List<int> attackIds = new List<int>();	//!< 順に出す攻撃 (AttackTable)
		public bool isInvincible;					//!< スキル中ダメージを受けない
		public bool isSuperArmor;					//!< スキル中のけぞらない
		public bool Touchable;						//!< スキル中のタッチ追加アクションがあるか
		public int TouchActionLength;				//!< タッチ追加アクションの数

		/// <summary>
		/// スキルは、３桁目が2以上のものが該当 (Character.IsActionSkill と同じ)
		/// </summary>
		public bool IsActionSkill()
		{
			return (skillId % 1000) / 100 >= 2;
		}
	}

	private static Dictionary<int, Data> datas;

	public static Dictionary<int, Data> Datas
	{
		get
		{
			if (datas == null)
			{
				datas = new Dictionary<int, Data>();
				TextAsset asset = Resources.Load("Data/ActionSkillTable") as TextAsset;
				List<Data> rows = (asset == null) ? new List<Data>() : JsonConvert.DeserializeObject<List<Data>>(asset.text);
				foreach (Data data in rows)
				{
					datas[data.skillId] = data;
				}
			}
			return datas;
		}
	}

	/// <summary>
	/// AIがスキルの強さを見積もるための値: 全ヒットの威力の合計.
	/// Rate hits count as a percent of the attack value raised by buffRate; flat hits count as they
	/// are. Heal hits also take the heal-up rate and value.
	/// </summary>
	public static int CalculateAttackValueForAI(int attackValue, float buffRate, Data asData, float healUpRate, int healUpValue)
	{
		float total = 0.0f;
		foreach (int attackId in asData.attackIds)
		{
			AttackTable.Data attack;
			if (!AttackTable.Datas.TryGetValue(attackId, out attack))
			{
				continue;
			}
			foreach (AttackTable.HitData hit in attack.hitDatas)
			{
				float value = hit.value;
				if ((Refer.ValueType)hit.type != default(Refer.ValueType))
				{
					value = attackValue * hit.value * 0.01f;
				}
				value *= 1.0f + buffRate;
				if (hit.effect == (int)Refer.Status.Heal)
				{
					value = value * (1.0f + healUpRate) + healUpValue;
				}
				total += value;
			}
		}
		return Util.Ftoi(total);
	}
}
