/*
 * Periodic party heal whose actual healing is done by InGameManager. When partyFlag is set, Setup
 * registers the heal, duration and interval with InGameManager.SetupPartyRegenHeal. It then copies
 * the status, with partyFlag false, to selected allies. OnSlipAction is empty, so this component
 * applies no heal itself. The plain Update is empty, and UpdatePartyRegen must be called
 * externally. That method only advances while the stage is in its playing state.
 */
using UnityEngine;

/// <summary>
/// 協力者再生専用効果
/// </summary>
public class CharacterStatusPartyRegen : CharacterStatusSpaceTimeEffectBase
{
	private HealData heal;
	private float spaceTimer;

	public void Setup(Character owner, HealData healData, AttackTable.HitData hit, bool partyFlag = false)
	{
		// Uses effect id 463.
		base.Setup(owner, hit, 463);
		statusId = Refer.Status.PartyRegen;
		heal = healData;

		if ( partyFlag )
		{
			// Read after base.Setup so that hit is set. The interval comes from hit.Num0.
			float time = GetEffectTime();
			float interval = GetSpaceTime();
			Singleton<InGameManager>.I.SetupPartyRegenHeal( heal, time, interval);

			// 協力者メンバーがいれば効果をコピーする
			SetPartyPlayer();
		}
	}

	/// <summary>
	/// 更新.
	/// </summary>
	protected override void Update()
	{
	}

	public void UpdatePartyRegen()
	{
		// ミッション開始前更新はスキップ
		if ( Singleton<StageManager>.IsValid()
			&& Singleton<StageManager>.I.StateContext.CurrentState as StageManagerStatePlaying == null )
		{
			return ;
		}

		// 前回から経過した時間.
		spaceTimer += Singleton<TimeManager>.I.DeltaTime3D;
		if(spaceTimer >= GetSpaceTime())
		{
			OnOverSpaceTime();
		}
		// ミッション開始前更新はスキップ
		if( Singleton<StageManager>.IsValid()
			&& Singleton<StageManager>.I.StateContext.CurrentState as StageManagerStatePlaying == null )
		{
			return;
		}

		// The always-running effect and the duration timer follow the interval check.
		OnAlwaysEffect();
		UpdateTimer();
	}

	/// <summary>
	/// HPを定期的に回復する.
	/// </summary>
	private void OnOverSpaceTime()
	{
		// Reset first, so the interval restarts even when the coop checks below return early.
		spaceTimer = 0f;

		//-------------------------------------
		// マルチプレイ時の処理
		//-------------------------------------
		if( Singleton<CoopManager>.IsValid() && Singleton<CoopManager>.I.IsCoop )
		{
			// 2P回復 or 観戦者
			if( ( owner.IsStandalone && !Singleton<CoopManager>.I.IsRoomOwner() ) )
			{
				return;
			}

			// puppetはスキップ
			if( owner.IsPuppet || owner.IsMirror )
			{
				return;
			}
		}

		OnSlipAction();
	}

	/// <summary>
	/// 回復はInGameManager側で行う.
	/// </summary>
	protected override void OnSlipAction()
	{
	}

	/// <summary>
	/// Always true for this status.
	/// </summary>
	protected override bool IsDamagedState() {	return true; }

	//-------------------------------------------------------------------
	// 共通実装.
	//-------------------------------------------------------------------
	/// <summary>
	/// 足元にエフェクト再生.
	/// </summary>
	/// <param name="id"></param>
	protected override void PlayEffect(int id)
	{
		PlayEffectGround(id);
	}

	public override bool IsBad() { return false; }

	protected override float GetSpaceTime()
	{
		if (hit != null)
		{
			// hit.Num0 is the heal interval in seconds when a hit is present.
			return hit.Num0;
		}
		return base.GetSpaceTime();
	}

	//-------------------------------------------------------------------
	// プライベート実装.
	//-------------------------------------------------------------------

	/// <summary>
	/// 協力者メンバーに効果付与
	/// </summary>
	private void SetPartyPlayer()
	{
		// 相方のみ
		bool isPartyLimited = false;

		// 協力者全員に効果付与
		bool isAllParty = false;

		Player player = owner as Player;

		// Solo play copies to all allies. In 2P, membership in partyMembers selects all of that
		// party, and membership in buddyMembers selects the limited path. If both match,
		// isAllParty wins. Coop that is not 2P copies to nobody.
		if( !Singleton<CoopManager>.I.IsCoop )
		{
			isAllParty = true;
		}
		else if( Singleton<CoopManager>.I.IsCoop2p )	// 特性効果付与
		{
			// 関係があるか判定
			foreach( Player p in Singleton<InGameManager>.I.partyMembers )
			{
				if( player == p )
				{
					isAllParty = true;
				}
			}
			foreach( Player p in Singleton<InGameManager>.I.buddyMembers )
			{
				if( player == p )
				{
					isPartyLimited = true;
				}
			}
		}
		// それぞれの特性エフェクト付与のみ
		if ( isAllParty )
		{
			// キャラスキャン
			foreach( Character c in Singleton<CharacterManager>.I.characters )	// characters =プレイヤー＆エネミー全員
			{
				// A character is copied to only if it is not null, not an enemy, alive and not the
				// owner. In 2P it must also be in partyMembers, and it must not be the helper.
				if( c != null )
				{
					if( c.IsEnemy() )
						continue;
					if( c.IsDead() )
						continue;
					Player charaPlayer = c as Player;
					// 共闘相手を設置した自身はスキップ
					if( player == charaPlayer )
						continue;
					if( Singleton<CoopManager>.I.IsCoop2p )
					{
						// 自分と共闘相手じゃなければスキップ
						bool isCoopP = false;;
						foreach( Player p in Singleton<InGameManager>.I.partyMembers )
						{
							if( charaPlayer == p )
							{
								isCoopP = true;
							}
						}
						if( !isCoopP )
							continue;
					}

					// ヘルパーはスキップ
					if( c == Singleton<CharacterManager>.I.helper )
						continue;
					// Passing false prevents the copy from spreading again.
					CharacterStatusPartyRegen newStatus = c.SetupPartyRegen( heal, hit, false );
					c.SetStatusList( newStatus );
				}
			}
		}
		else if ( isPartyLimited ) // 相方のみ
		{
			// キャラスキャン
			foreach( Character c in Singleton<CharacterManager>.I.characters )	// characters =プレイヤー＆エネミー全員
			{
				// A character is copied to only if it is not null, not an enemy and not the owner.
				// In 2P it must also be in buddyMembers, and it must not be the local myChara.
				if( c != null )
				{
					if( c.IsEnemy() )
						continue;
					
					Player charaPlayer = c as Player;
					// 共闘相手を設置した自身はスキップ
					if( player == charaPlayer )
						continue;
					if( Singleton<CoopManager>.I.IsCoop2p )
					{
						// 自分と共闘相手じゃなければスキップ
						bool isCoopP = false;;
						foreach( Player p in Singleton<InGameManager>.I.buddyMembers )
						{
							if( charaPlayer == p )
							{
								isCoopP = true;
							}
						}
						if( !isCoopP )
							continue;
					}

					// 自分はスキップ
					if( c == Singleton<CharacterManager>.I.myChara )
						continue;
					CharacterStatusPartyRegen newStatus = c.SetupPartyRegen( heal, hit, false );
					c.SetStatusList( newStatus );
				}
			}
		}
	}
}
