using UnityEngine;

/// <summary>
/// 街の大工の動き.
/// Waits at its home place; given a building under construction it walks there, jumps onto the
/// roof (CarpenterStateJumpBuilding), works (CarpenterStateWorking) until the construction ends,
/// then comes down and walks home.
/// </summary>
public class TownCarpenterController : ControllerBase
{
	public enum StepID
	{
		Wait,				//!< 待機 (手が空いている)
		MoveToTarget,		//!< 建物へ歩く
		MoveToTargetTop,	//!< 建物の屋根へ跳ぶ
		Working,			//!< 建築中
		MoveToHome,			//!< 帰る
	}

	const float ArriveDistance = 1.5f;	//!< 建物・待機場所に着いたとみなす距離

	public Building targetHouse;	//!< 建てている建物
	public Vector3 homePosition;	//!< 待機場所

	public StepID Step { get; private set; }

	public bool IsFree { get { return null == targetHouse; } }

	/// <summary>
	/// 建物の建築に向かう
	/// </summary>
	public void SetTarget(Building house)
	{
		targetHouse = house;
		Step = StepID.MoveToTarget;
	}

	/// <summary>
	/// 屋根に着いたら作業を始める (the jump state calls this when it lands).
	/// </summary>
	public void StartWorking()
	{
		Step = StepID.Working;
		owner.StateContext.SetState(new CarpenterStateWorking(owner));
	}

	/// <summary>
	/// 建築が終わった (or was cancelled): back to the ground and home.
	/// </summary>
	public void Release()
	{
		if (Step == StepID.Working)
		{
			Vector3 position = owner.myTransform.position;
			position.y = 0.0f;
			owner.myTransform.position = position;
			owner.Idle();
		}
		targetHouse = null;
		Step = StepID.MoveToHome;
	}

	public override bool Thinking()
	{
		if (owner == null)
		{
			return false;
		}
		switch (Step)
		{
		case StepID.MoveToTarget:
			if (targetHouse == null)
			{
				Release();
			}
			else if (IsNear(targetHouse.transform.position))
			{
				Step = StepID.MoveToTargetTop;
				owner.StateContext.SetState(new CarpenterStateJumpBuilding(owner));
			}
			else if (!(owner.StateContext.CurrentState is CharacterStateMoveToPos))
			{
				owner.MovePos(targetHouse.transform.position, false, false);
			}
			break;
		case StepID.MoveToHome:
			if (IsNear(homePosition))
			{
				Step = StepID.Wait;
				owner.Idle();
			}
			else if (!(owner.StateContext.CurrentState is CharacterStateMoveToPos))
			{
				owner.MovePos(homePosition, false, false);
			}
			break;
		}
		return true;
	}

	bool IsNear(Vector3 position)
	{
		Vector3 diff = position - owner.myTransform.position;
		diff.y = 0.0f;
		return diff.magnitude <= ArriveDistance;
	}
}
