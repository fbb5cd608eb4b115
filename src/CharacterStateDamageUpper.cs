using UnityEngine;

/// <summary>
/// 打ち上げられた状態. The character is thrown up along Velocity (straight up by default), falls
/// back, lies down and stands up.
/// </summary>
public class CharacterStateDamageUpper : CharacterStateDamageFly
{
	private const float DefaultUpSpeed = 6.0f;

	private Vector3 velocity;
	private float baseHeight;

	/// <summary>打ち上げる速度 (zero は真上)</summary>
	public Vector3 Velocity { get; set; }

	public CharacterStateDamageUpper(Character owner) : base(owner)
	{
	}

	public override int GetID()
	{
		return (int)Character.StateID.DamageUpper;
	}

	public override void Start()
	{
		base.Start();
		velocity = (Velocity.sqrMagnitude > 0.0f) ? Velocity : Vector3.up * DefaultUpSpeed;
		baseHeight = owner.myTransform.position.y;
		owner.IsGravity = false;
		owner.PlayMotionDownStart();
	}

	protected override bool UpdateFly(float deltaTime)
	{
		velocity += Physics.gravity * deltaTime;
		owner.myTransform.position += velocity * deltaTime;
		if (velocity.y < 0.0f && owner.myTransform.position.y <= baseHeight)
		{
			Vector3 pos = owner.myTransform.position;
			pos.y = baseHeight;
			owner.myTransform.position = pos;
			owner.IsGravity = true;
			return true;
		}
		return false;
	}

	public override void OnExit(IState nextState)
	{
		base.OnExit(nextState);
		owner.IsGravity = true;
	}
}
