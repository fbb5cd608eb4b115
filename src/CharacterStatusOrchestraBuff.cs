/*
 * Stacks orchestra buffs in a serializable Parameter. Each Setup adds the hit's time, points and
 * one rate chosen by hit.effect, and every value is clamped by maxima from the global player info.
 * The point total selects one of five effects in 20-point bands. For a UserController owner, a
 * total above 80 switches the BGM to the orchestra track, while CheckBGM and OnDestroy switch back
 * to the previous track. With partyFlag, the same hit is applied to other allied players with
 * partyFlag false, so the spread does not repeat. The plain Update is empty, so the timer only
 * advances when UpdateAlways is called.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// オーケストラバフ専用ステータス効果
/// </summary>
public class CharacterStatusOrchestraBuff : CharacterStatus
{
	[System.Serializable]
	public class Parameter
	{
		/// <summary>
		/// Every setter clamps to the range 0 to a max from global player info, so an += past the
		/// cap saturates at the cap.
		/// </summary>
		public float	Time			{ get { return time; } set { time = Mathf.Clamp(value,0f,Singleton<GlobalDataManager>.I.m_Player.info.orchestraTimeMax); } }
		public float	OrchestraPoint	{ get { return orchestraPoint; } set { orchestraPoint = Mathf.Clamp(value,0f,Singleton<GlobalDataManager>.I.m_Player.info.orchestraPointMax); } }
		public float	AtkUpRate		{ get { return atkUpRate; } set { atkUpRate = Mathf.Clamp(value,0f,Singleton<GlobalDataManager>.I.m_Player.info.orchestraUpRateMax); } }
		public float	DefUpRate		{ get { return defUpRate; } set { defUpRate = Mathf.Clamp(value,0f,Singleton<GlobalDataManager>.I.m_Player.info.orchestraUpRateMax); } }
		public float	SpeedUpRate		{ get { return speedUpRate; } set { speedUpRate = Mathf.Clamp(value,0f,Singleton<GlobalDataManager>.I.m_Player.info.orchestraUpRateMax); } }
		public float	AtkSpeedUpRate	{ get { return atkSpeedUpRate; } set { atkSpeedUpRate = Mathf.Clamp(value,0f,Singleton<GlobalDataManager>.I.m_Player.info.orchestraUpRateMax); } }
		public float	DamageCutRate	{ get { return damageCutRate; } set { damageCutRate = Mathf.Clamp(value,0f,Singleton<GlobalDataManager>.I.m_Player.info.orchestraCutRateMax); } }


		[SerializeField] private float	time;
		[SerializeField] private float	orchestraPoint;
		[SerializeField] private float	atkUpRate;
		[SerializeField] private float	defUpRate;
		[SerializeField] private float	speedUpRate;
		[SerializeField] private float	atkSpeedUpRate;
		[SerializeField] private float	damageCutRate;

		/// <summary>
		/// 更新
		/// </summary>
		public void AddParameter( Character character, AttackTable.HitData hit, float restTime )
		{
			// Time is replaced rather than added to. For example, a rest time of 5 and Num0 of 10
			// gives 15, clamped to orchestraTimeMax.
			Time			= restTime + hit.Num0;
			// Points grow by Num1 scaled by one plus the boost rate. For example, Num1 = 10 with a
			// boost of 0.5 adds 15.
			OrchestraPoint	+= hit.Num1 * ( 1.0f + character.OrchestraBuffBoostRate );
			// The boost is added directly to the percentage-based rate. For example, Num2 = 20
			// with a boost of 0.5 gives 0.7.
			float rate		= ( hit.Num2 * 0.01f ) + character.OrchestraBuffBoostRate;
			
			// An effect value outside these five cases changes no rate but still changes time and
			// points.
			switch( hit.effect )
			{
				case (int)Refer.Status.OrchestraAtkBuff:		AtkUpRate		+= rate;	break;
				case (int)Refer.Status.OrchestraDefBuff:		DefUpRate		+= rate;	break;
				case (int)Refer.Status.OrchestraSpeedBuff:		SpeedUpRate		+= rate;	break;
				case (int)Refer.Status.OrchestraAtkSpeedBuff:	AtkSpeedUpRate	+= rate;	break;
				case (int)Refer.Status.OrchestraDamageCutBuff:	DamageCutRate	+= rate;	break;
			}
		}
	}

	//-------------------------------------------------------------------
	// 内部定数.
	//-------------------------------------------------------------------
	private const SoundManager.BGM	ORCHESTRA_BGM	= SoundManager.BGM.Music29;	// オーケストラ曲ID

	//------------------------------------------------------------------------
	// エフェクトパターン
	// 0:effect_0
	// 1:effect_20
	// 2:effect_40
	// 3:effect_60
	// 4:effect_80
	private static readonly EffectManager.Effect[] ORCHESTRA_EFFECT_LIST = new EffectManager.Effect[] {
		EffectManager.Effect.OrchestraBuff1	,
		EffectManager.Effect.OrchestraBuff2	,
		EffectManager.Effect.OrchestraBuff3	,
		EffectManager.Effect.OrchestraBuff4	,
		EffectManager.Effect.OrchestraBuff5	,
	};

	/// <summary>
	/// Width of each point band used to pick the effect.
	/// </summary>
	private const int ORCHESTRA_EFFECT_SEGMENT	= 20;			// 何使用ごとにエフェクト更新するか
	/// <summary>
	/// Points must exceed this value for the orchestra BGM to play.
	/// </summary>
	private const int ORCHESTRA_BGM_SEGMENT		= 80;			// オーケストラ曲再生閾値


	[SerializeField] private Parameter param = new Parameter();

	public Parameter parameter { get { return param; } private set { param = value; } }

	//-------------------------------------------------------------------
	// パブリック実装.
	//-------------------------------------------------------------------
	public void Setup( Character owner, AttackTable.HitData hit, bool partyFlag )
	{
		// The current timer value is passed as the remaining time, before base.Setup runs.
		parameter.AddParameter( owner, hit, timer );
		// max値でクランプしたメンバーの値を使い
		// オーケストラポイントを元にエフェクトを判定する。
		int newEffect	= 0;
		if ( 0 < parameter.OrchestraPoint )
		{
			// For example, 45 points gives index 44, then 44 / 20 = 2, which is OrchestraBuff3. 20
			// points gives band 0. 200 points is clamped to the last entry.
			int index		= (int)parameter.OrchestraPoint - 1;	// 残りpt = pt - 1
			int clampIndex	= Mathf.Clamp(index / ORCHESTRA_EFFECT_SEGMENT, 0, ORCHESTRA_EFFECT_LIST.Length - 1);
			newEffect		= (int)ORCHESTRA_EFFECT_LIST[clampIndex];
		}

		// エフェクトなしの場合は削除
		if( newEffect <= 0 )
		{
			// With no points the id stays 0, and any existing effect is removed before base.Setup.
			DestoryEffect();
		}

		base.Setup( owner, hit, newEffect );
		statusId = Refer.Status.OrchestraBuff;

		// The BGM check only runs for owners that carry a UserController component.
		UserController controller = owner.GetComponent<UserController>();
		if( controller != null )
		{
			// オーケストラバフが一定値以上の場合はbgm再生
			CheckBGM( owner );
		}

		if( partyFlag )
		{
			// Spreads the buff only from the call that has partyFlag set.
			SetupPartyMember( hit );
		}
	}

	/// <summary>
	/// 削除.
	/// </summary>
	protected override void OnDestroy()
	{
		// The BGM is not restored when InGameManager is gone or the mission has already finished.
		base.OnDestroy();

		// ミッション終了とともに破壊された場合は処理をスキップ
		if( Singleton<InGameManager>.IsValid() && !Singleton<InGameManager>.I.IsMissionFinished() )
		{
			UserController controller = owner.GetComponent<UserController>();
			if( controller != null )
			{
				// オーケストラ再生の終了
				if( Singleton<SoundManager>.IsValid() && Singleton<SoundManager>.I.m_LastBgmIndex == ORCHESTRA_BGM )
				{
					// Switches back to the track stored as previous, but only while the orchestra
					// track is the last one played.
					Singleton<SoundManager>.I.Play( Singleton<SoundManager>.I.m_PrevBgmIndex, true );
				}
			}
		}
	}

	protected override void PlayEffect(int id)
	{
		// Nothing is spawned while the object is inactive in the hierarchy.
		if(gameObject.activeInHierarchy == false)
		{
			return;
		}
		if(effect != null && !effect.IsDestroyed)
		{
			// 変更なし
			if(id == effect.Id)
			{
				// The same id keeps the live effect; a different id destroys it first.
				return;
			}
			// 変更あり
			DestoryEffect();
		}

		Transform t = owner.statusTransform;
		// 足元にエフェクト.
		effect = Singleton<EffectManager>.I.Create(id, t);
		if(effect != null)
		{
			// Attaches the effect to the status transform at local origin with unit scale, and it
			// does not follow rotation.
			effect.Parent = t;
			effect.LocalPosition = Vector3.zero;
			effect.LocalScale = Vector3.one;
			effect.isDependRotation = false;
		}
	}

	public override bool IsBad() { return false; }

	/// <summary>
	/// The default duration is the accumulated, clamped Time.
	/// </summary>
	protected override float GetDefaultTime() { return parameter.Time; }

	protected override float GetEffectTime()
	{
		float time = GetDefaultTime();
		// The accumulated time is scaled by the owner's GetBuffTime.
		return owner.GetBuffTime( time );
	}

	/// <summary>
	/// 更新. ※ステータスバフなので停止中でも更新
	/// </summary>
	protected override void Update()
	{
	}
	public void UpdateAlways()
	{
		// Runs the base update unconditionally, including the timer. The owning code must call
		// this each frame.
		base.Update();
	}
	//-------------------------------------------------------------------
	// プライベート実装.
	//-------------------------------------------------------------------
	/// <summary>
	/// 協力者メンバーに効果付与
	/// </summary>
	private void SetupPartyMember( AttackTable.HitData hit )
	{
		// Only a non-enemy owner that is a Player spreads the buff.
		if( owner == null )
		{
			return;
		}

		// 味方だけ
		if( owner.IsEnemy() )
		{
			return;
		}

		// プレイヤー限定
		Player ownerPlayer = owner as Player;
		if( ownerPlayer == null )
		{
			return;
		}

		// Skips the owner and dead characters. Passing false stops each copy from spreading again.
		System.Action<Character> AssignParty = delegate ( Character character )
		{
			if( character == owner )
				return;

			// 死んでるキャラには付与しない
			if( character.IsDead() )
				return;

			CharacterStatusOrchestraBuff newStatus = character.SetupOrchestraBuff( hit, false );
			character.SetStatusList( newStatus );
		};

		// マルチプレイじゃない場合、設置者を除いた仲間全員
		if ( !Singleton<CoopManager>.IsValid() || !Singleton<CoopManager>.I.IsCoop )
		{
			// In solo play a helper owner spreads nothing. Otherwise every user player except the
			// helper gets the buff.
			if( owner == Singleton<CharacterManager>.I.helper )
				return;

			List<Character> chars = Singleton<CharacterManager>.I.GetUserPlayers();
			foreach( Character c in chars )
			{
				// ヘルパーはスキップ
				if( c == Singleton<CharacterManager>.I.helper )
					continue;

				AssignParty( c );
			}
		}
		else if( Singleton<CoopManager>.I.IsCoop2p )	// 2Pの場合はそのパーティ内だけ
		{
			// In 2P coop, an owner found in partyMembers buffs partyMembers; otherwise
			// buddyMembers is buffed. Coop that is not 2P gives no copies.
			if( Singleton<InGameManager>.I.partyMembers.Exists( p => p == ownerPlayer ) )
			{
				foreach( Player p in Singleton<InGameManager>.I.partyMembers )
				{
					AssignParty( p );
				}
			}
			else// buddyMembers
			{
				foreach( Player p in Singleton<InGameManager>.I.buddyMembers )
				{
					AssignParty( p );
				}
			}
		}
	}

	public static void CheckBGM( Character character )
	{
		// Stops when there is no game manager, the mission is finished, there is no sound manager,
		// or no BGM is playing.
		if( Singleton<InGameManager>.IsValid() == false )
		{
			return;
		}
		if ( Singleton<InGameManager>.I.IsMissionFinished() )
		{
			return;
		}

		if( Singleton<SoundManager>.IsValid() == false )
		{
			return;
		}

		if( Singleton<SoundManager>.I.IsPlayingBGM() == false )
		{
			return;
		}

		CharacterStatusOrchestraBuff orchestra = character.GetStatus( Refer.Status.OrchestraBuff ) as CharacterStatusOrchestraBuff;
		// Strictly greater than 80, so 80 points does not switch tracks but 81 does.
		if ( orchestra != null && ORCHESTRA_BGM_SEGMENT < orchestra.parameter.OrchestraPoint )
		{
			// Starts the orchestra track if another track is last, otherwise resumes it.
			if ( Singleton<SoundManager>.I.m_LastBgmIndex != ORCHESTRA_BGM )
			{
				Singleton<SoundManager>.I.Play(ORCHESTRA_BGM , true);
			}
			else
			{
				Singleton<SoundManager>.I.ResumeBGM();
			}
		}
		else
		{
			// Below the threshold, or when the character has no orchestra status, a playing
			// orchestra track is swapped back to the previous one.
			if( Singleton<SoundManager>.I.m_LastBgmIndex == ORCHESTRA_BGM )
			{
				Singleton<SoundManager>.I.Play( Singleton<SoundManager>.I.m_PrevBgmIndex, true );
			}
		}
	}
}
