/// <summary>
/// Holds one kill buff as per-stack amounts (the *Unit members, which outside code writes) plus a
/// stack count that is capped at BuffCountMax. The exposed values are always the count multiplied
/// by the per-stack amount. StackBuff adds one stack while the count is below the cap, and
/// ClearStack sets it to zero; both recompute the exposed values. Init zeroes everything, including
/// BuffCountMax, so the per-stack amounts and the cap must be set after Init, or StackBuff never
/// succeeds.
/// </summary>
[System.Serializable]
public class KillBuffParamUnit
{
//=======================
//　能力値
//=======================
	//増減する攻撃力の値
	public float addAtkValue
	{
		// The exposed values have private setters and are written only by Init and UpdateParam, so
		// they always match count times amount.
		get;
		private set;
	}
	//増減する防御力の値
	public float addDefValue
	{
		get;
		private set;
	}
	//増減する命中率の値
	public float addHitValue
	{
		get;
		private set;
	}
	//増減する攻撃レートの値
	public float addAtkRate
	{
		get;
		private set;
	}
	//増減する防御レートの値
	public float addDefRate
	{
		get;
		private set;
	}
	//増減する命中レートの値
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
	//増減する攻撃力の値
	public float addAtkValueUnit
	{
		// The per-stack inputs have public setters. Changing one does not update the exposed value
		// until the next StackBuff or ClearStack calls UpdateParam.
		get;
		set;
	}
	//増減する防御力の値
	public float addDefValueUnit
	{
		get;
		set;
	}
	//増減する命中率の値
	public float addHitValueUnit
	{
		get;
		set;
	}
	//増減する攻撃レートの値
	public float addAtkRateUnit
	{
		get;
		set;
	}
	//増減する防御レートの値
	public float addDefRateUnit
	{
		get;
		set;
	}
	//増減する命中レートの値
	public float addHitRateUnit
	{
		get;
		set;
	}
	//増減するパラメータの値AS
	public float addAtkSpeedRateUnit
	{
		get;
		set;
	}
	//増減するパラメータの値MS
	public float addMoveSpeedRateUnit
	{
		get;
		set;
	}
	//増減するダメージ軽減レートの値
	public float addDamageCutRateUnit
	{
		get;
		set;
	}
	//増減する属性通常攻撃倍率
	public float[] addElementNormalUpRateUnitArray = new float[System.Enum.GetNames (typeof(Refer.ElementType)).Length];
	//増減する属性アクションスキル倍率
	public float[] addElementActionSkillUpRateUnitArray = new float[System.Enum.GetNames (typeof(Refer.ElementType)).Length];
	//増減する通常攻撃スキル倍率の値
	public float addAttackSkillBuffRateUnit
	{
		get;
		set;
	}
	//増減するHP回復量レートの値
	public float addHealUpRateUnit
	{
		get;
		set;
	}
	//増減する必要SP軽減レートの値
	public float addSpOffRateUnit
	{
		get;
		set;
	}

	// 最大効果量
	public int BuffCountMax = 0;
	// 現在効果量
	private int m_BuffCount = 0;

	/// <summary>
	/// Resets the exposed values, the per-stack amounts, the count and the cap. Until new amounts
	/// and a cap above zero are assigned, StackBuff returns false.
	/// </summary>
	public void Init()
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
		addAtkValueUnit = 0.0f;
		addDefValueUnit = 0.0f;
		addHitValueUnit = 0.0f;
		addAtkRateUnit = 0.0f;
		addDefRateUnit = 0.0f;
		addHitRateUnit = 0.0f;
		addAtkSpeedRateUnit = 0.0f;
		addMoveSpeedRateUnit = 0.0f;
		addDamageCutRateUnit = 0.0f;
		addHealUpRateUnit = 0.0f;
		addAttackSkillBuffRateUnit = 0.0f;
		addSpOffRateUnit = 0.0f;
		for ( int i = 0; i < 6; ++i )
		{
			addElementNormalUpRateUnitArray[i] = 0.0f;
			addElementActionSkillUpRateUnitArray[i] = 0.0f;
		}

		m_BuffCount = 0;
		BuffCountMax = 0;
	}

	/// <summary>
	/// Returns true only when a stack was added. With BuffCountMax 3, successive calls move the
	/// count from 0 to 1, 2 and 3; a fourth call returns false and leaves the values as they are.
	/// </summary>
	public bool StackBuff()
	{
		bool res = false;

		if(m_BuffCount < BuffCountMax)
		{
			m_BuffCount++;
			UpdateParam();
			res = true;
		}

		return res;
	}

	/// <summary>
	/// The count goes back to 0, so every exposed value, including the element arrays, becomes 0.
	/// The per-stack amounts and the cap are kept.
	/// </summary>
	public void ClearStack()
	{
		m_BuffCount = 0;
		UpdateParam();
	}


	/// <summary>
	/// 効果量＊＿辺量を現在の値として公開する
	/// </summary>
	private void UpdateParam()
	{
		// Each value is count times per-stack amount and is not accumulated, so it is correct
		// after any sequence of stacks and clears. For example, count 2 and addAtkRateUnit 0.05
		// give addAtkRate 0.1.
		addAtkValue = m_BuffCount * addAtkValueUnit;
		addDefValue = m_BuffCount * addDefValueUnit;
		addHitValue = m_BuffCount * addHitValueUnit;
		addAtkRate = m_BuffCount * addAtkRateUnit;
		addDefRate = m_BuffCount * addDefRateUnit;
		addHitRate = m_BuffCount * addHitRateUnit;
		addAtkSpeedRate = m_BuffCount * addAtkSpeedRateUnit;
		addMoveSpeedRate = m_BuffCount * addMoveSpeedRateUnit;
		addDamageCutRate = m_BuffCount * addDamageCutRateUnit;
		addHealUpRate = m_BuffCount * addHealUpRateUnit;
		addAttackSkillBuffRate = m_BuffCount * addAttackSkillBuffRateUnit;
		addSpOffRate = m_BuffCount * addSpOffRateUnit;
		for ( int i = 0; i < 6; ++i )
		{
			addElementNormalUpRateArray[i] = m_BuffCount * addElementNormalUpRateUnitArray[i];
			addElementActionSkillUpRateArray[i] = m_BuffCount * addElementActionSkillUpRateUnitArray[i];
		}
	}
}
