using UnityEngine;

/// <summary>
/// 吹き飛ばされた状態. The character flies along Velocity, slowing down, lies down and stands up.
/// </summary>
public class CharacterStateDamageBlast : CharacterStateDamageFly
{
	private const float Deceleration = 8.0f;	//!< 1秒あたりの減速

	private Vector3 velocity;

	/// <summary>吹き飛ぶ速度</summary>
	public Vector3 Velocity { get; set; }

	public CharacterStateDamageBlast(Character owner) : base(owner)
	{
	}

	public override int GetID()
	{
		return (int)Character.StateID.DamageBlast;
	}

	public override void Start()
	{
		base.Start();
		velocity = Velocity;
		velocity.y = 0.0f;
		if (velocity.sqrMagnitude > 0.0f)
		{
			// The character faces the blow, flying backwards.
			owner.TargetRotate = Util.LookRotation(-velocity);
		}
		owner.PlayMotionDownStart();
	}

	protected override bool UpdateFly(float deltaTime)
	{
		owner.PushVelocity += velocity;
		velocity = Vector3.MoveTowards(velocity, Vector3.zero, Deceleration * deltaTime);
		return velocity.sqrMagnitude <= 0.0f && !IsPlayingMotion();
	}
}
