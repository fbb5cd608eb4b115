/*
 * Grants a beneficial SP regen status whose own Update is empty, so it advances only when
 * something outside this class calls UpdatePartyRegen. Setup with partyFlag true hands the heal
 * data and both timings to InGameManager, then adds a non-spreading copy of the status to each
 * eligible ally. Each tick adds DeltaTime3D to a private timer and checks it against the interval.
 * While the stage is playing, or no StageManager exists, it then runs the always-effect and the
 * duration timer. OnSlipAction is empty here, so reaching the interval only resets the timer.
 */
using UnityEngine;

public class CharacterStatusSpPartyRegen : CharacterStatusSpaceTimeEffectBase
{
	private SpHealData spHealData;

	private float spaceTimer;

	public void Setup(Character owner, SpHealData spHealData, AttackTable.HitData hit, bool partyFlag = false)
	{
		base.Setup(owner, hit, 511);
		statusId = Refer.Status.PartySPRegen;
		this.spHealData = spHealData;
		// Only the instance created with partyFlag true spreads; SetPartyPlayer creates its copies
		// with false, so a copy never spreads again.
		if (partyFlag)
		{
			float effectTime = GetEffectTime();
			float spaceTime = GetSpaceTime();
			Singleton<InGameManager>.I.SetupPartySpRegenHeal(spHealData, effectTime, spaceTime);
			SetPartyPlayer();
		}
	}

	/// <summary>
	/// Empty override bypasses the base per-frame tick (interval, base.Update), leaving
	/// UpdatePartyRegen as the only driver.
	/// </summary>
	protected override void Update()
	{
	}

	public void UpdatePartyRegen()
	{
		// Returns early when a StageManager exists but is not in the playing state, so time does
		// not accumulate outside play.
		if (Singleton<StageManager>.IsValid() && !(Singleton<StageManager>.I.StateContext.CurrentState is StageManagerStatePlaying))
		{
			return;
		}
		float deltaTime = Singleton<TimeManager>.I.DeltaTime3D;
		spaceTimer += deltaTime;
		// Example: with hit.Num0 = 3, the timer passes 3 after about three seconds of DeltaTime3D,
		// and OnOverSpaceTime sets it back to 0.
		if (spaceTimer >= GetSpaceTime())
		{
			OnOverSpaceTime();
		}
		if (!Singleton<StageManager>.IsValid() || Singleton<StageManager>.I.StateContext.CurrentState is StageManagerStatePlaying)
		{
			OnAlwaysEffect();
			UpdateTimer();
		}
	}

	private void OnOverSpaceTime()
	{
		spaceTimer = 0f;
		// In co-op, nothing runs for puppet or mirror owners, or for a standalone owner on a
		// client that is not the room owner.
		if (Singleton<CoopManager>.IsValid() && Singleton<CoopManager>.I.IsCoop)
		{
			if (base.owner.IsStandalone && !Singleton<CoopManager>.I.IsRoomOwner())
			{
				return;
			}
			if (base.owner.IsPuppet || base.owner.IsMirror)
			{
				return;
			}
		}
		OnSlipAction();
	}

	protected override float GetSpaceTime()
	{
		// The interval comes from hit.Num0 when hit data exists, otherwise the base default of 2
		// seconds.
		if (hit != null)
		{
			return hit.Num0;
		}
		return base.GetSpaceTime();
	}

	protected override void PlayEffect(int id)
	{
		PlayEffectGround(id);
	}

	protected override void OnSlipAction()
	{
	}

	protected override bool IsDamagedState()
	{
		return true;
	}

	public override bool IsBad()
	{
		return false;
	}

	private void SetPartyPlayer()
	{
		// isPartySide means the owner is on the party side or the game is not co-op. isBuddy means the
		// owner is a buddy in 2-player co-op.
		bool isPartySide = false;
		bool isBuddy = false;
		Player player = base.owner as Player;
		// Outside co-op the owner is always treated as party side; in co-op that is not 2-player,
		// both flags stay false and nothing spreads.
		if (!Singleton<CoopManager>.I.IsCoop)
		{
			isPartySide = true;
		}
		else if (Singleton<CoopManager>.I.IsCoop2p)
		{
			foreach (Player partyMember in Singleton<InGameManager>.I.partyMembers)
			{
				if (player == partyMember)
				{
					isPartySide = true;
					break;
				}
			}
			foreach (Player buddyMember in Singleton<InGameManager>.I.buddyMembers)
			{
				if (player == buddyMember)
				{
					isBuddy = true;
					break;
				}
			}
		}
		if (isPartySide)
		{
			// Every living non-enemy character other than the owner and the helper gets a copy; in
			// 2-player co-op it must also be in partyMembers.
			foreach (Character character in Singleton<CharacterManager>.I.characters)
			{
				if (character == null || character.IsEnemy() || character.IsDead())
				{
					continue;
				}
				Player otherPlayer = character as Player;
				if (player != otherPlayer && (!Singleton<CoopManager>.I.IsCoop2p || Singleton<InGameManager>.I.partyMembers.Exists((Player n) => n == otherPlayer)) && !(character == Singleton<CharacterManager>.I.helper))
				{
					CharacterStatusSpPartyRegen status = character.SetupPartySpRegen(spHealData, hit, false);
					character.SetStatusList(status);
				}
			}
		}
		else
		{
			// An owner that is neither party side nor a buddy spreads nothing.
			if (!isBuddy)
			{
				return;
			}
			// Mirrors the party branch with buddyMembers, excluding myChara instead of the helper,
			// and without a dead-character check.
			foreach (Character otherCharacter in Singleton<CharacterManager>.I.characters)
			{
				if (!(otherCharacter == null) && !otherCharacter.IsEnemy())
				{
					Player otherPlayer = otherCharacter as Player;
					if (!(player == otherPlayer) && (!Singleton<CoopManager>.I.IsCoop2p || Singleton<InGameManager>.I.buddyMembers.Exists((Player n) => n == otherPlayer)) && !(otherCharacter == Singleton<CharacterManager>.I.myChara))
					{
						CharacterStatusSpPartyRegen status = otherCharacter.SetupPartySpRegen(spHealData, hit, false);
						otherCharacter.SetStatusList(status);
					}
				}
			}
		}
	}
}
