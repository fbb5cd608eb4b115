using UnityEngine;

/// <summary>
/// デバフスピードダウン. Lowers the owner's move speed by statVal1 (or Num0) percent; unlike
/// SpeedDown it does not delay thinking.
/// </summary>
public class CharacterStatusDebuffSpeedDown : CharacterStatus
{
	private float baseSpeed;

	public override void Setup(Character owner, AttackTable.HitData hit)
	{
		base.Setup(owner, hit, (int)EffectManager.Effect.DebuffSpeedDown);
		statusId = Refer.Status.DebuffSpeedDown;
		float down = (hit.stat != 0) ? hit.statVal1 * 0.01f : hit.Num0 * 0.01f;
		baseSpeed = Mathf.Max(0.0f, 1.0f - down);
		owner.MoveSpeedCoefficient = baseSpeed;
	}

	protected override void Update()
	{
		base.Update();
		// Reapplied every frame so other writes cannot undo the slow.
		owner.MoveSpeedCoefficient = baseSpeed;
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		owner.MoveSpeedCoefficient = 1.0f;
	}
}
