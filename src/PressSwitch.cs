using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 押しスイッチ: on while something rests on it (a pushed block, MoveObject, or a player), off when
/// it is left empty. Blocks may be pushed onto it (MoveObject.MoveCheck lets them pass over it).
/// </summary>
public class PressSwitch : SwitchBase
{
	private List<Collider> pressers = new List<Collider>();

	protected override void Start()
	{
		base.Start();

		IsTargetable = false;
		IsAttackable = false;
	}

	protected override void Update()
	{
		base.Update();

		pressers.RemoveAll(c => c == null || !c.enabled || !c.gameObject.activeInHierarchy);
		if (pressers.Count > 0) {
			Validate();
		} else {
			Invalidate();
		}
	}

	protected override void OnTriggerEnter(Collider collider)
	{
		if (IsPresser(collider) && !pressers.Contains(collider)) {
			pressers.Add(collider);
		}
	}

	protected override void OnTriggerStay(Collider collider)
	{
		OnTriggerEnter(collider);
	}

	protected override void OnTriggerExit(Collider collider)
	{
		pressers.Remove(collider);
	}

	private bool IsPresser(Collider collider)
	{
		if (collider.isTrigger && collider.gameObject.layer != LayerMask.NameToLayer("CharacterPusher")) {
			return false;
		}
		if (collider.GetComponentInParent<MoveObject>() != null) {
			return true;
		}
		if (collider.gameObject.layer == LayerMask.NameToLayer("CharacterPusher")) {
			CharacterPushListener listener = collider.gameObject.GetComponent<CharacterPushListener>();
			Player player = (listener != null) ? listener.parentChara as Player : null;
			return player != null && !player.IsDead() && !player.IsEnemy() && !player.IsFlying();
		}
		return false;
	}

	/// <summary>初期状態に戻す (ResetSwitch)</summary>
	public void Reset()
	{
		pressers.Clear();
		Invalidate();
	}
}
