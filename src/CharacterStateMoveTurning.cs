using UnityEngine;

/// <summary>
/// 回り込みながらターゲットに向かう移動: for timer seconds the character walks at speed times its
/// walk speed on a line turned 45 degrees from its target, then goes back to idle.
/// </summary>
public class CharacterStateMoveTurning : CharacterStateMoveToTarget
{
	private const float TurnAngle = 45.0f;

	public float timer = 1.0f;		//!< 移動する時間
	public float speed = 1.0f;		//!< 歩く速さの倍率

	private float sign;

	public CharacterStateMoveTurning(Character owner) : base(owner)
	{
	}

	public override int GetID()
	{
		return (int)Character.StateID.MoveTurning;
	}

	public override void Start()
	{
		base.Start();
		sign = (Random.Range(0, 2) == 0) ? 1.0f : -1.0f;
	}

	public override IState Update()
	{
		timer -= Singleton<TimeManager>.I.DeltaTime3D;
		if (timer <= 0.0f || owner.TargetObject == null)
		{
			return CreateIdleState();
		}
		Vector3 diff = owner.GetTargetPosition() - owner.myTransform.position;
		diff.y = 0.0f;
		Vector3 direction = Quaternion.AngleAxis(TurnAngle * sign, Vector3.up) * diff.normalized;
		MoveTo(direction, false);
		owner.MoveSpeed = owner.GetWalkSpeed() * speed;
		return this;
	}
}
