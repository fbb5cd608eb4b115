/*
 * Keeps running totals of kill-buff bonuses by summing the current values of a list of
 * KillBuffParamUnit objects. Init has to run before AddBuffParam, StackBuff or ClearStack, because
 * it is what creates the list. StackBuff asks every unit to add one stack and re-sums only when at
 * least one unit grew. ClearStack resets every unit and always re-sums, so the totals go back to
 * zero.
 */
using System.Collections.Generic;

public class KillBuffParam
{
//=======================
//　能力値
//=======================
	//増減する攻撃力
	public float addAtkValue
	{
		get;
		private set;
	}
	//増減する防御力
	public float addDefValue
	{
		get;
		private set;
	}
	//増減する命中率
	public float addHitValue
	{
		get;
		private set;
	}
	//増減する攻撃レート
	public float addAtkRate
	{
		get;
		private set;
	}
	//増減する防御レート
	public float addDefRate
	{
		get;
		private set;
	}
	//増減する命中レート
	public float addHitRate
	{
		get;
		private set;
	}
	//増減するパラメータの値AS
	public float addAtkSpeedRate
	{
		get;
		private set;
	}
	//増減するパラメータの値MS
	public float addMoveSpeedRate
	{
		get;
		private set;
	}
	//増減するダメージ軽減レートの値
	public float addDamageCutRate
	{
		get;
		private set;
	}
	//増減する属性通常攻撃倍率
	public float[] addElementNormalUpRateArray = new float[System.Enum.GetNames (typeof(Refer.ElementType)).Length];
	//増減する属性アクションスキル倍率
	public float[] addElementActionSkillUpRateArray = new float[System.Enum.GetNames (typeof(Refer.ElementType)).Length];
	//増減する通常攻撃スキル倍率の値
	public float addAttackSkillBuffRate
	{
		get;
		private set;
	}
	//増減するHP回復量レートの値
	public float addHealUpRate
	{
		get;
		private set;
	}
	//増減する必要SP軽減レートの値
	public float addSpOffRate
	{
		get;
		private set;
	}
	/// <summary>
	/// The units whose current values are added together; it stays null until Init runs.
	/// </summary>
	private List<KillBuffParamUnit> m_BuffParams;

	/// <summary>
	/// Zeroes the totals and creates the list only when it is null, so units added earlier are
	/// kept. Their values are not re-summed until the next StackBuff or ClearStack.
	/// </summary>
	public void Init()
	{
		InitCachedParam();

		if( null == m_BuffParams)
		{
			m_BuffParams = new List<KillBuffParamUnit>();
		}
	}

	/// <summary>
	/// Sets every total to zero, including indexes 0 to 5 of both element arrays; UpdateParam
	/// relies on this before it adds.
	/// </summary>
	private void InitCachedParam()
	{
		addAtkValue = 0.0f;
		addDefValue = 0.0f;
		addHitValue = 0.0f;
		addAtkRate = 0.0f;
		addDefRate = 0.0f;
		addHitRate = 0.0f;
		addAtkSpeedRate = 0.0f;
		addMoveSpeedRate = 0.0f;
		addDamageCutRate = 0.0f;
		addHealUpRate = 0.0f;
		addAttackSkillBuffRate = 0.0f;
		addSpOffRate = 0.0f;
		for ( int i = 0; i < 6; ++i )
		{
			addElementNormalUpRateArray[i] = 0.0f;
			addElementActionSkillUpRateArray[i] = 0.0f;
		}

	}

	/// <summary>
	/// Using |= means StackBuff is called on every unit, even after one has already returned true.
	/// For example, with one unit at 2 of 3 stacks and another at 3 of 3, the first grows, the
	/// second refuses, and the totals are re-summed. With an empty list the method returns false
	/// and leaves the totals unchanged.
	/// </summary>
	public bool StackBuff()
	{
		bool res = false;
		foreach(var unit in m_BuffParams)
		{
			res |= unit.StackBuff();
		}

		if(res)
		{
			UpdateParam();
		}
		return res;
	}

	/// <summary>
	/// Each unit's values become count 0 times its per-stack amount, so after the re-sum every
	/// total is zero.
	/// </summary>
	public void ClearStack()
	{
		foreach(var unit in m_BuffParams)
		{
			unit.ClearStack();
		}
		UpdateParam();
	}

	public void AddBuffParam(KillBuffParamUnit param)
	{
		m_BuffParams.Add(param);
	}

	/// <summary>
	/// Rebuilds the totals from scratch rather than adding to them, so calling it twice does not
	/// count anything twice. For example, two units with addAtkValue 10 and 5 give a total of 15.
	/// </summary>
	private void UpdateParam()
	{
		InitCachedParam();
		foreach(var unit in m_BuffParams)
		{
			addAtkValue += unit.addAtkValue;
			addDefValue += unit.addDefValue;
			addHitValue += unit.addHitValue;
			addAtkRate += unit.addAtkRate;
			addDefRate += unit.addDefRate;
			addHitRate += unit.addHitRate;
			addAtkSpeedRate += unit.addAtkSpeedRate;
			addMoveSpeedRate += unit.addMoveSpeedRate;
			addDamageCutRate += unit.addDamageCutRate;
			addHealUpRate += unit.addHealUpRate;
			addAttackSkillBuffRate += unit.addAttackSkillBuffRate;
			addSpOffRate += unit.addSpOffRate;
			for( int i = 0; i < 6; ++i )
			{
				addElementNormalUpRateArray[i] += unit.addElementNormalUpRateArray[i];
				addElementActionSkillUpRateArray[i] += unit.addElementActionSkillUpRateArray[i];
			}
		}
	}
}
