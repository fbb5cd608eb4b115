/*
 * Turns a numeric skill id and up to four parameter values into a set of rate bonuses and target
 * filters. The constructor zeroes the rates and splits the id into a category and a sub-category.
 * It then collects the parameters up to the first -1 into nums. SetupParameters runs one setup
 * method chosen by the category, which reads nums and fills the matching properties. Most setup
 * methods also cast the sub-category to TargetType. The properties have private setters, so they
 * are fixed once the constructor returns; the tribe-type lists are handed out directly and stay
 * mutable.
 */
using System.Collections.Generic;

public class LeaderSkill
{
	/// <summary>
	/// Upper digits of the skill id (skillId / 100000); this is the only value SetupParameters
	/// branches on.
	/// </summary>
	private int category;
	/// <summary>
	/// Middle digits of the skill id, (skillId % 100000) / 100, which most setup methods cast to
	/// TargetType; the id's last two digits are dropped and used nowhere.
	/// </summary>
	private int subCatecory;
	/// <summary>
	/// Parameter values in their original order, cut at the first -1, so it holds zero to four
	/// entries.
	/// </summary>
	private List<int> nums = new List<int>();

	/// <summary>
	/// Each tribe-type list collects the parameters that follow the rate values in its matching
	/// setup method: from the third value on, or from the fourth for element. It therefore holds at
	/// most two entries and stays empty for every other category.
	/// </summary>
	private List<int> hpUpTribeTypes = new List<int>();
	private List<int> spUpTribeTypes = new List<int>();
	private List<int> damageUpTribeTypes = new List<int>();
	private List<int> damageTakenDownTribeTypes = new List<int>();
	private List<int> hitUpTribeTypes = new List<int>();
	private List<int> healUpTribeTypes = new List<int>();
	private List<int> elementUpTribeTypes = new List<int>();
	private List<int> spTribeTypes = new List<int>();
	private List<int> speedUpTribeTypes = new List<int>();

	public LeaderSkill(int skillId, string name, string description, int num1, int num2, int num3, int num4)
	{
		// AllMember is the fallback; SetupSoulUp, SetupGoldUp, SetupBuildingEffectUp and
		// categories with no branch leave it unchanged.
		this.TargetType = Refer.LeaderSkillTargetType.AllMember;

		// Properties not reset here, such as SpHealUpRate and the element ints, start at the C#
		// default of zero.
		this.HpUpRate = 0.0f;
		this.SpUpRate = 0.0f;
		this.DamageUpRate = 0.0f;
		this.DamageTakenDownRate = 0.0f;
		this.HitUpRate = 0.0f;
		this.AgiUpRate = 0.0f;
		this.HealUpRate = 0.0f;
			
		this.HpUpTribeRate = 0.0f;
		this.SpUpTribeRate = 0.0f;
		this.DamageUpTribeRate = 0.0f;
		this.DamageTakenDownTribeRate = 0.0f;
		this.HitUpTribeRate = 0.0f;
		this.HealUpTribeRate = 0.0f;

		this.SoulUpRate = 0.0f;
		this.GoldUpRate = 0.0f;

		this.BuildingEffectUpRate = 0.0f;
		
		// Example: skillId 1903205 gives category 19 and sub-category 3205 / 100 = 32; integer
		// division discards the trailing 05.
		this.category = skillId / 100000;
		this.subCatecory = (skillId % 100000) / 100;

		// SetupNums has to run first, because every setup method reads nums.
		this.SetupNums(num1, num2, num3, num4);
		this.SetupParameters();
	}

	public Refer.LeaderSkillTargetType TargetType { get; private set; }
	public float HpUpRate { get; private set; }
	public float SpUpRate { get; private set; }
	public float DamageUpRate { get; private set; }
	public float DamageTakenDownRate { get; private set; }
	public float HitUpRate { get; private set; }
	public float AgiUpRate { get; private set; }
	public float HealUpRate { get; private set; }
	public float SpHealUpRate { get; private set; }
	/// <summary>
	/// Written both by the category 21 path and by the element path with selector 2; in both cases
	/// it is stored as a whole number, not divided by 100.
	/// </summary>
	public int ElementUpRate { get; private set; }
	public int ElementUpFixed { get; private set; }
	public float AttackSpeedUpRate { get; private set; }
	public float SpRate { get; private set; }
	public float SpeedUpRate { get; private set; }

	public Refer.ElementType ElementType { get; private set; }
	public int ElementNormalUpRate { get; private set; }
	public int ElementNormalUpFixed { get; private set; }
	public int ElementActionSkillUpRate { get; private set; }
	public int ElementActionSkillUpFixed { get; private set; }

	public float HpUpTribeRate { get; private set; }
	/// <summary>
	/// Returns the backing list itself, as every tribe-type property here does, so changes a caller
	/// makes are seen by this skill.
	/// </summary>
	public List<int> HpUpTribeTypes { get { return this.hpUpTribeTypes; } }
	public float SpUpTribeRate { get; private set; }
	public List<int> SpUpTribeTypes { get { return this.spUpTribeTypes; } }
	public float DamageUpTribeRate { get; private set; }
	public List<int> DamageUpTribeTypes { get { return this.damageUpTribeTypes; } }
	public float DamageTakenDownTribeRate { get; private set; }
	public List<int> DamageTakenDownTribeTypes { get { return this.damageTakenDownTribeTypes; } }
	public float HitUpTribeRate { get; private set; }
	public List<int> HitUpTribeTypes { get { return this.hitUpTribeTypes; } }
	public float HealUpTribeRate { get; private set; }
	public List<int> HealUpTribeTypes { get { return this.healUpTribeTypes; } }
	public int ElementUpTribeRate { get; private set; }
	public List<int> ElementUpTribeTypes { get { return this.elementUpTribeTypes; } }
	public float SpTribeRate { get; private set; }
	public List<int> SpTribeTypes { get { return this.spTribeTypes; } }
	public float SpeedUpTribeRate { get; private set; }
	public List<int> SpeedUpTribeTypes { get { return this.speedUpTribeTypes; } }

	public float BuildingEffectUpRate { get; private set; }
	public float SoulUpRate { get; private set; }
	public float GoldUpRate { get; private set; }

	private void SetupNums(int num1, int num2, int num3, int num4)
	{
		// Collection stops at the first -1: num1 = 10, num2 = -1, num3 = 5 leaves nums as [10],
		// and num3 is ignored.
		if (!this.SetupNum(num1)) return;
		if (!this.SetupNum(num2)) return;
		if (!this.SetupNum(num3)) return;
		if (!this.SetupNum(num4)) return;
	}

	private bool SetupNum(int num)
	{
		// Only -1 marks an unused slot; zero and other negative values are kept.
		if (num == -1) return false;

		this.nums.Add(num);
		return true;
	}

	/// <summary>
	/// Exactly one branch runs per category. Categories with no branch, such as 22, 25 and above,
	/// or a negative id, leave every rate at zero and TargetType at AllMember.
	/// </summary>
	private void SetupParameters()
	{
		//Value Up
		if (this.category == 19)
		{
			this.SetupHpUpMoreTribe();
		}
		else if (this.category == 20)
		{
			this.SetupSpUpMoreTribe();
		}
		else if (this.category == 0)
		{
			this.SetupDamageUp();
		}
		else if (this.category == 15)
		{
			this.SetupDamageUpMoreTribe();
		}
		else if (this.category == 1)
		{
			this.SetupDamageTakenDown();
		}
		else if (this.category == 17)
		{
			this.SetupDamageTakenDownMoreTribe();
		}
		else if (this.category == 2)
		{
			this.SetupHitUp();
		}
		else if (this.category == 18)
		{
			this.SetupHitUpMoreTribe();
		}
		else if (this.category == 3)
		{
			this.SetupAgiUp();
		}
		else if (this.category == 4)
		{
			this.SetupHealUp();
		}
		else if (this.category == 16)
		{
			this.SetupHealUpMoreTribe();
		}
		else if (this.category == 11)
		{
			this.SetupSpHealUp();
		}
		else if (this.category == 5)
		{
			this.SetupSoulUp();
		}
		else if (this.category == 6)
		{
			this.SetupGoldUp();
		}
		else if (this.category == 7)
		{
			this.SetupBuildingEffectUp();
		}
		// Element Up
		else if (this.category == 8)
		{
			// ElementType is set before the call because SetupElementUpData uses nums[0] to pick
			// which element fields to fill, not to name the element.
			this.ElementType = Refer.ElementType.Fire;
			this.SetupElementUpData();
		}
		else if (this.category == 9)
		{
			this.ElementType = Refer.ElementType.Water;
			this.SetupElementUpData();
		}
		else if (this.category == 10)
		{
			this.ElementType = Refer.ElementType.Thunder;
			this.SetupElementUpData();
		}
		else if (this.category == 13)
		{
			this.ElementType = Refer.ElementType.Dark;
			this.SetupElementUpData();
		}
		else if (this.category == 14)
		{
			this.ElementType = Refer.ElementType.Light;
			this.SetupElementUpData();
		}
		else if (this.category == 21)
		{
			// Unlike the other element categories, this path reads the element itself from
			// nums[0].
			this.SetupElementUpMoreTribe();
		}
		// Attack Speed Up
		else if (this.category == 12)
		{
			this.SetupAttackSpeedUpData();
		}
		//SP消費減少
		else if (this.category == 23)
		{
			this.SetupSPOff();
		}
		//移動速度上昇
		else if (this.category == 24)
		{
			this.SetupMoveSeedUp();
		}
	}

	/// <summary>
	/// Values are read by position. Example: nums [20, 30, 4, 7] gives HpUpRate 0.2, HpUpTribeRate
	/// 0.3 and tribe types [4, 7]. With only one value, the tribe rate stays zero and the list
	/// stays empty.
	/// </summary>
	private void SetupHpUpMoreTribe()
	{
		this.TargetType = (Refer.LeaderSkillTargetType)this.subCatecory;

		var index = 0;
		foreach (var num in this.nums)
		{
			switch (index)
			{
				case 0:
					this.HpUpRate = num / 100.0f;
					break;
				case 1:
					this.HpUpTribeRate = num / 100.0f;
					break;
				default:
					this.hpUpTribeTypes.Add(num);
					break;
			}
			index++;
		}
	}

	/// <summary>
	/// Same positional layout as SetupHpUpMoreTribe, filling the SP fields instead.
	/// </summary>
	private void SetupSpUpMoreTribe()
	{
		this.TargetType = (Refer.LeaderSkillTargetType)this.subCatecory;

		var index = 0;
		foreach (var num in this.nums)
		{
			switch (index)
			{
				case 0:
					this.SpUpRate = num / 100.0f;
					break;
				case 1:
					this.SpUpTribeRate = num / 100.0f;
					break;
				default:
					this.spUpTribeTypes.Add(num);
					break;
			}
			index++;
		}
	}
	/// <summary>
	/// Adds up all parameters instead of reading them by position, so [10, 5] and [15] both give
	/// 0.15.
	/// </summary>
	private void SetupDamageUp()
	{
		this.TargetType = (Refer.LeaderSkillTargetType)this.subCatecory;
		this.DamageUpRate = this.GetRateFromNums();
	}

	/// <summary>
	/// Same positional layout as SetupHpUpMoreTribe: first value the general rate, second the tribe
	/// rate, both divided by 100, and the rest tribe types.
	/// </summary>
	private void SetupDamageUpMoreTribe()
	{
		this.TargetType = (Refer.LeaderSkillTargetType)this.subCatecory;

		var index = 0;
		foreach (var num in this.nums)
		{
			switch (index)
			{
				case 0:
					this.DamageUpRate = num / 100.0f;
					break;
				case 1:
					this.DamageUpTribeRate = num / 100.0f;
					break;
				default:
					this.damageUpTribeTypes.Add(num);
					break;
			}
			index++;
		}
	}

	private void SetupDamageTakenDown()
	{
		this.TargetType = (Refer.LeaderSkillTargetType)this.subCatecory;
		this.DamageTakenDownRate = this.GetRateFromNums();
	}

	/// <summary>
	/// Same positional layout, filling the damage-taken fields.
	/// </summary>
	private void SetupDamageTakenDownMoreTribe()
	{
		this.TargetType = (Refer.LeaderSkillTargetType)this.subCatecory;

		var index = 0;
		foreach (var num in this.nums)
		{
			switch (index)
			{
				case 0:
					this.DamageTakenDownRate = num / 100.0f;
					break;
				case 1:
					this.DamageTakenDownTribeRate = num / 100.0f;
					break;
				default:
					this.damageTakenDownTribeTypes.Add(num);
					break;
			}
			index++;
		}
	}

	private void SetupHitUp()
	{
		this.TargetType = (Refer.LeaderSkillTargetType)this.subCatecory;
		this.HitUpRate = this.GetRateFromNums();
	}

	/// <summary>
	/// Same positional layout, filling the hit fields.
	/// </summary>
	private void SetupHitUpMoreTribe()
	{
		this.TargetType = (Refer.LeaderSkillTargetType)this.subCatecory;

		var index = 0;
		foreach (var num in this.nums)
		{
			switch (index)
			{
				case 0:
					this.HitUpRate = num / 100.0f;
					break;
				case 1:
					this.HitUpTribeRate = num / 100.0f;
					break;
				default:
					this.hitUpTribeTypes.Add(num);
					break;
			}
			index++;
		}
	}

	private void SetupAgiUp()
	{
		this.TargetType = (Refer.LeaderSkillTargetType)this.subCatecory;
		this.AgiUpRate = this.GetRateFromNums();
	}

	private void SetupHealUp()
	{
		this.TargetType = (Refer.LeaderSkillTargetType)this.subCatecory;
		this.HealUpRate = this.GetRateFromNums();
	}

	/// <summary>
	/// Same positional layout, filling the heal fields.
	/// </summary>
	private void SetupHealUpMoreTribe()
	{
		this.TargetType = (Refer.LeaderSkillTargetType)this.subCatecory;

		var index = 0;
		foreach (var num in this.nums)
		{
			switch (index)
			{
				case 0:
					this.HealUpRate = num / 100.0f;
					break;
				case 1:
					this.HealUpTribeRate = num / 100.0f;
					break;
				default:
					this.healUpTribeTypes.Add(num);
					break;
			}
			index++;
		}
	}

	private void SetupSpHealUp()
	{
		this.TargetType = (Refer.LeaderSkillTargetType)this.subCatecory;
		this.SpHealUpRate = this.GetRateFromNums();
	}

	private void SetupAttackSpeedUpData()
	{
		this.TargetType = (Refer.LeaderSkillTargetType)this.subCatecory;
		this.AttackSpeedUpRate = this.GetRateFromNums();
	}

	/// <summary>
	/// TargetType is not set here, so it keeps the AllMember fallback; the same holds for the gold
	/// and building setups below.
	/// </summary>
	private void SetupSoulUp()
	{
		this.SoulUpRate = this.GetRateFromNums();
	}

	private void SetupGoldUp()
	{
		this.GoldUpRate = this.GetRateFromNums();
	}

	private void SetupBuildingEffectUp()
	{
		this.BuildingEffectUpRate = this.GetRateFromNums();
	}

	private float GetRateFromNums()
	{
		// Every entry counts: nums [10, 5] returns 0.15 and an empty list returns 0. The sum is an
		// int, so dividing by 100.0f is what keeps the fraction.
		var sum = 0;
		foreach (var num in this.nums)
		{
			sum = sum + num;
		}
		return sum / 100.0f;
	}

	/// <summary>
	/// Values stay whole numbers here, unlike the other tribe setups. Example: nums [2, 15, 25, 6]
	/// gives ElementType cast from 2, ElementUpRate 15, ElementUpTribeRate 25 and tribe types [6].
	/// Since nums holds at most four entries, only one tribe type fits.
	/// </summary>
	private void SetupElementUpMoreTribe()
	{
		this.TargetType = (Refer.LeaderSkillTargetType)this.subCatecory;

		var index = 0;
		foreach (var num in this.nums)
		{
			switch (index)
			{
				case 0:
					this.ElementType = (Refer.ElementType)num;
					break;
				case 1:
					this.ElementUpRate = num;
					break;
				case 2:
					this.ElementUpTribeRate = num;
					break;
				default:
					this.ElementUpTribeTypes.Add(num);
					break;
			}
			index++;
		}
	}

	private void SetupElementUpData()
	{
		this.TargetType = (Refer.LeaderSkillTargetType)this.subCatecory;

		// Needs at least three values; with fewer, indexing nums throws
		// ArgumentOutOfRangeException. A fourth value is read nowhere.
		var element = this.nums[0];
		var valueType = this.nums[1];
		var upValue = this.nums[2];

		// Selector values other than 0, 1 and 2 set nothing. Example: nums [1, 0, 50] sets
		// ElementActionSkillUpFixed to 50.
		switch (element)
		{
			case 0:
				this.SetupElementNormalUp(valueType, upValue);
				break;
			case 1:
				this.SetupElementActionSkillUp(valueType, upValue);
				break;
			case 2:
				this.SetupElementlUp(valueType, upValue);
				break;
		}		
	}

	private void SetupElementNormalUp(int valueType, int upValue)
	{
		// valueType 1 stores the amount as a rate and 0 as a fixed amount; any other valueType is
		// ignored, and both are kept as whole numbers.
		switch (valueType)
		{
			case 1:
				this.ElementNormalUpRate = upValue;
				break;
			case 0:
				this.ElementNormalUpFixed = upValue;
				break;
		}
	}

	private void SetupElementActionSkillUp(int valueType, int upValue)
	{
		// Same valueType rule as SetupElementNormalUp, applied to the action-skill fields.
		switch (valueType)
		{
			case 1:
				this.ElementActionSkillUpRate = upValue;
				break;
			case 0:
				this.ElementActionSkillUpFixed = upValue;
				break;
		}
	}

	private void SetupElementlUp(int valueType, int upValue)
	{
		// Same valueType rule, writing ElementUpRate, which it shares with
		// SetupElementUpMoreTribe; only one of the two runs per skill.
		switch (valueType)
		{
			case 1:
				this.ElementUpRate = upValue;
				break;
			case 0:
				this.ElementUpFixed = upValue;
				break;
		}
	}

	/// <summary>
	/// Same positional layout as the HP tribe setup: first value SpRate, second SpTribeRate, both
	/// over 100, then tribe types.
	/// </summary>
	private void SetupSPOff()
	{
		this.TargetType = (Refer.LeaderSkillTargetType)this.subCatecory;

		var index = 0;
		foreach (var num in this.nums)
		{
			switch (index)
			{
				case 0:
					this.SpRate = num / 100.0f;
					break;
				case 1:
					this.SpTribeRate = num / 100.0f;
					break;
				default:
					this.SpTribeTypes.Add(num);
					break;
			}
			index++;
		}
	}

	/// <summary>
	/// Same positional layout, filling SpeedUpRate, SpeedUpTribeRate and the speed tribe types.
	/// </summary>
	private void SetupMoveSeedUp()
	{
		this.TargetType = (Refer.LeaderSkillTargetType)this.subCatecory;

		var index = 0;
		foreach (var num in this.nums)
		{
			switch (index)
			{
				case 0:
					this.SpeedUpRate = num / 100.0f;
					break;
				case 1:
					this.SpeedUpTribeRate = num / 100.0f;
					break;
				default:
					this.SpeedUpTribeTypes.Add(num);
					break;
			}
			index++;
		}
	}
}
