/*
 * Slows the owner: each public Setup turns a percentage into a speed scale and a duration, and the
 * private Setup applies both. The duration defaults to 15 seconds when none is given. Update
 * writes baseSpeed back each frame, so other writes to MoveSpeedCoefficient are overridden while
 * the status lasts. OnDestroy restores 1 and white. Owners with stageEnemyData also get a think
 * delay that grows with the slowdown.
 */
using UnityEngine;

public class CharacterStatusSpeedDown : CharacterStatus
{
	private const float effectTimeDefault = 15f;

	private const float SLOW_SCALE = 0.01f;

	private float baseSpeed;

	private float effectTime;

	private float thinkDelayCount;

	private float thinkDelayCountDefault;

	public override void Setup(Character owner, AttackTable.HitData hit)
	{
		this.hit = hit;
		float speedScale = 1f;
		float time = 15f;
		// A nonzero hit.stat selects statVal1/statVal2, otherwise Num0/Num1; example statVal1 = 40
		// gives scale 0.4, and statVal2 = 0 keeps 15 seconds.
		if (hit.stat != 0)
		{
			speedScale = (float)hit.statVal1 * 0.01f;
			if (hit.statVal2 > 0)
			{
				time = hit.statVal2;
			}
		}
		else
		{
			speedScale = (float)hit.Num0 * 0.01f;
			if (hit.Num1 > 0f)
			{
				time = hit.Num1;
			}
		}
		Setup(owner, speedScale, time);
	}

	public override void Setup(Character owner, AttackTable.HitData hit, int weaponParamStatVal1)
	{
		// This overload always keeps the 15-second duration.
		this.hit = hit;
		float speedScale = 1f;
		float time = 15f;
		speedScale = (float)weaponParamStatVal1 * 0.01f;
		Setup(owner, speedScale, time);
	}

	public void Setup(Character owner, AttackTable.HitData hit, int weaponParamStatVal1, int weaponParamStatVal2)
	{
		this.hit = hit;
		float speedScale = 1f;
		float time = 15f;
		speedScale = (float)weaponParamStatVal1 * 0.01f;
		if (weaponParamStatVal2 > 0)
		{
			time = weaponParamStatVal2;
		}
		Setup(owner, speedScale, time);
	}

	private void Setup(Character owner, float speedScale, float time)
	{
		// The private Setup reads the hit field, which is why each public overload assigns
		// this.hit first.
		base.Setup(owner, hit, 27);
		statusId = Refer.Status.SpeedDown;
		baseSpeed = (base.owner.MoveSpeedCoefficient = speedScale);
		base.owner.StatusColor = Color.cyan;
		effectTime = time;
		timer = time;
		if (base.owner.stageEnemyData != null)
		{
			// Example: scale 0.4 with slowThinkDelayTime 2 gives thinkDelayCount 1.2; a full-speed
			// scale of 1 gives 0.
			thinkDelayCount = (1f - speedScale) * Singleton<GlobalDataManager>.I.m_Player.info.slowThinkDelayTime;
		}
		else
		{
			thinkDelayCount = 0f;
		}
	}

	public float ThinkDelayTime
	{
		get
		{
			if (!Singleton<GlobalDataManager>.I.m_Player.info.IsActiveSlowThinkDelay)
			{
				return 0f;
			}
			// Returns thinkDelayCount when positive, otherwise thinkDelayCountDefault, which this
			// class never assigns, so it keeps its default of 0.
			return (!(thinkDelayCount > 0f)) ? thinkDelayCountDefault : thinkDelayCount;
		}
	}

	protected override float GetEffectTime()
	{
		// Durations under 1 second fall back to 15.
		return (!(effectTime < 1f)) ? effectTime : 15f;
	}

	protected override float GetDefaultTime()
	{
		return (!(effectTime < 1f)) ? effectTime : 15f;
	}

	protected override void Update()
	{
		base.Update();
		owner.MoveSpeedCoefficient = baseSpeed;
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		base.owner.MoveSpeedCoefficient = 1f;
		base.owner.StatusColor = Color.white;
	}
}
