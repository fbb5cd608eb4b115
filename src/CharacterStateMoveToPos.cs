using UnityEngine;

/// <summary>
/// 指定位置への移動. The character goes to goalPosition until it is within StopDistance, or until
/// MoveTime seconds have passed (0 is no limit), then goes back to idle.
/// </summary>
public class CharacterStateMoveToPos : CharacterStateMoveToTarget
{
	private float timer;

	public Vector3 goalPosition;			//!< 目標の位置
	public float MoveTime { get; set; }		//!< 移動を続ける最長の時間

	public CharacterStateMoveToPos(Character owner) : base(owner)
	{
		StopDistance = 0.5f;
	}

	public override int GetID()
	{
		return (int)Character.StateID.MoveToPos;
	}

	public override void Start()
	{
		base.Start();
		timer = 0.0f;
	}

	public override IState Update()
	{
		timer += Singleton<TimeManager>.I.DeltaTime3D;
		if (MoveTime > 0.0f && timer >= MoveTime)
		{
			return CreateIdleState();
		}
		Vector3 diff = goalPosition - owner.myTransform.position;
		diff.y = 0.0f;
		if (diff.magnitude <= StopDistance)
		{
			return CreateIdleState();
		}
		MoveTo(diff.normalized, IsForcedRun);
		return this;
	}
}
