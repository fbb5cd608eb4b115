using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 経路に沿った移動: the character runs through paths in order and goes back to idle at the end.
/// </summary>
public class CharacterStateMoveToTargetPaths : CharacterStateMoveToTarget
{
	private const float ReachDistance = 0.3f;

	public List<Vector3> paths = new List<Vector3>();	//!< 通る位置

	private int index;

	public CharacterStateMoveToTargetPaths(Character owner) : base(owner)
	{
	}

	public override int GetID()
	{
		return (int)Character.StateID.MoveToPaths;
	}

	public override void Start()
	{
		base.Start();
		index = 0;
	}

	public override IState Update()
	{
		while (index < paths.Count)
		{
			Vector3 diff = paths[index] - owner.myTransform.position;
			diff.y = 0.0f;
			if (diff.magnitude > ReachDistance)
			{
				MoveTo(diff.normalized, true);
				return this;
			}
			index++;
		}
		return CreateIdleState();
	}
}
