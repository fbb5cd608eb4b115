using UnityEngine;

/// <summary>
/// 破壊可能な配置物 (boxes, barrels, totems): hits damage it, and it breaks with an effect and a
/// sound, dropping what its placement data gives.
/// </summary>
public class BreakableObjectBase : PlacementObject
{
	/// <summary>崩壊: the break of a breakable object; subclasses add what happens as it breaks.</summary>
	public class BreakableObjectStateCrush : PlacementObjectStateCrush
	{
		public BreakableObjectStateCrush(PlacementObject owner) : base(owner)
		{
		}
	}

	protected override void Awake()
	{
		base.Awake();

		IsBreakable = true;
		IsAttackable = true;
		IsTargetable = true;
	}

	public virtual void PlayBreakEffect()
	{
		Singleton<EffectManager>.I.Create(EffectManager.Effect.BreakWood, myTransform);
	}

	public virtual void PlayBreakSE()
	{
		Singleton<SoundManager>.I.Play(SoundManager.SE.box);
	}

	public override void SetupQuestData(InGameManager.PlacementObject data)
	{
		base.SetupQuestData(data);

		SetupItems();
	}

	/// <summary>ドロップ: the gold, experience and item of the placement data.</summary>
	protected virtual void SetupItems()
	{
		InGameManager.PlacementObject data = baseData as InGameManager.PlacementObject;
		if (data == null || data.generateData == null) {
			return;
		}
		var g = data.generateData;
		SetupItems(g.gold, g.exp, (Refer.ItemType)g.dropId, g.dropNum, g.cardId, g.cardNum, g.weaponId, g.ornamentId, g.itemId);
	}

	public override void Death()
	{
		PlayBreakEffect();
		Death(-1, new BreakableObjectStateCrush(this), true);
	}

	/// <summary>
	/// Breaks: drops its items, plays effectId (none when negative) and its sound, and goes into
	/// crushState (sent to the other players when sync).
	/// </summary>
	public void Death(int effectId, IState crushState, bool sync)
	{
		if (StateContext != null && StateContext.CurrentState is PlacementObjectStateCrush) {
			return;
		}

		DropItems(items.ToArray());
		items.Clear();
		HideHpBar();

		if (effectId > 0) {
			Singleton<EffectManager>.I.Create(effectId, myTransform);
		}
		PlayBreakSE();

		if (StateContext != null) {
			StateContext.SetState(crushState, sync);
		}
	}
}
