/*
 * Tracks how far each status ailment has built up on one character. Incoming hit gains are added
 * to per-ailment counters after being scaled by a resistance factor. AddStatusGain feeds the
 * counters, and Update lowers every counter by 2 each 2 seconds of 3D time and times the short
 * push-knockback window. The IsXxx checks and GetKnockBackType compare counters with the
 * thresholds in the StatusAilmentsBlock; the IsXxx checks reset a counter to zero when it fires.
 * Each UpdateAilmentRegist call multiplies an ailment's resistance factor by the player's gain
 * ratio, never going below a player-level minimum, which scales all later gains of that ailment.
 * The constructor reads player data from GlobalDataManager, so that data must be loaded first.
 */
using UnityEngine;

public class StatusAilments
{

	/// <summary>
	/// The levels are ordered by strength and match knockBack threshold indexes 0, 1 and 2 in
	/// GetKnockBackType.
	/// </summary>
	public enum KnockBackType
	{
		None = 0,
		Pushed,
		BendBackward,
		KnockBack,
	}

	/// <summary>
	/// Member values index every per-ailment array here, and ResetHarding hard-codes them, so the
	/// order must not change. Undefined must stay last, because the array size leaves it out.
	/// </summary>
	enum StatusAilmentsType
	{
		Flame = 0,	// 炎
		Slow,	// 氷
		Shock,	// 雷
		Sleep,	// 睡眠
		Poison,	// 毒
		Dark,	// 闇
		Freeze,	//　凍結
		Faint,	// 気絶
		KnockBack,  // ノックバック
		SpPoison, // 猛毒
		Undefined,
    }

	public StatusAilments( StatusAilmentsBlock statusAilmentsBlock )
	{
		// The member count minus the trailing Undefined gives 10 slots, Flame through SpPoison.
		statusAilmentsTypeNum = System.Enum.GetNames( typeof( StatusAilmentsType ) ).Length - 1;
		currentHoardings = new int[statusAilmentsTypeNum];
		currentRegistFactors = new float[statusAilmentsTypeNum];
		// This must run after statusAilmentsTypeNum and currentRegistFactors are set, because
		// InitRegistFactor sizes and fills arrays from the count.
		InitRegistFactor();
		hoardingTimers = new float[statusAilmentsTypeNum];
		this.statusAilmentsBlock = statusAilmentsBlock;
	}

	/// <summary>
	/// Stays true for just over 0.25 seconds of 3D time after KnockBackPushed.
	/// </summary>
	public bool IsDuringKnockBackPushed { get; private set; }

	public Vector3 KnockBackPushedVelocity { get; private set; }

	void InitRegistFactor()
	{
		// 耐性配列nullチェック
		if ( currentRegistFactors == null )
		{
			currentRegistFactors = new float[statusAilmentsTypeNum];
		}
		if ( gainRegistFactors == null )
		{
			gainRegistFactors = new float[statusAilmentsTypeNum];
		}
		// Each current factor starts at 1.0, so the first gains apply in full until
		// UpdateAilmentRegist lowers the factor.
		for ( int i = 0; i < statusAilmentsTypeNum; i++ )
		{
			currentRegistFactors[i] = 1.0f;
			gainRegistFactors[i] = 1.0f;
		}

		// ユーザーごとの状態異常値取得
		UserInfoModel.Param.BadstatusGainDownRatio param = Singleton<GlobalDataManager>.I.m_Player.info.badstatusGainDownRatio;
		// All ten ailments receive the player's per-ailment ratio, which UpdateAilmentRegist
		// multiplies into the current factor.
		gainRegistFactors[(int)StatusAilmentsType.Dark] = param.dark;
		gainRegistFactors[(int)StatusAilmentsType.Faint] = param.faint;
		gainRegistFactors[(int)StatusAilmentsType.Flame] = param.flame;
		gainRegistFactors[(int)StatusAilmentsType.Freeze] = param.freeze;
		gainRegistFactors[(int)StatusAilmentsType.KnockBack] = param.knockback;
		gainRegistFactors[(int)StatusAilmentsType.Poison] = param.poison;
		gainRegistFactors[(int)StatusAilmentsType.Shock] = param.shock;
		gainRegistFactors[(int)StatusAilmentsType.Slow] = param.slow;
		gainRegistFactors[(int)StatusAilmentsType.Sleep] = param.sleep;
		gainRegistFactors[(int)StatusAilmentsType.SpPoison] = param.sppoison;
	}

	/// <summary>
	/// 毎フレーム更新
	/// </summary>
	public void Update()
	{
		// All timers start together at construction and nothing else resets them, so every counter
		// decays on the same frame. For example, a counter at 5 drops to 3, then 1, then 0 over
		// about 6 seconds.
		for ( int i = 0; i < statusAilmentsTypeNum; i++ )
		{
			hoardingTimers[i] += Singleton<TimeManager>.I.DeltaTime3D;
			if ( hoardingTimers[i] > 2.0f ) // 2.0f経過すると累積値が減少
			{
				// Setting the timer to zero, rather than subtracting 2, discards the time beyond
				// 2.0.
				hoardingTimers[i] = 0.0f;
				currentHoardings[i] -= 2;
				// 累積値が0以下に
				if ( currentHoardings[i] < 0 )
				{
					currentHoardings[i] = 0;
				}
			}
		}
		// The push window is advanced here, so Update must run every frame for
		// IsDuringKnockBackPushed to clear.
		UpdateKnockBackPushed();
	}

	private void UpdateKnockBackPushed()
	{
		if ( IsDuringKnockBackPushed )
		{
			knockBackPushedTimer += Singleton<TimeManager>.I.DeltaTime3D;
			if ( knockBackPushedTimer > 0.25f )
			{
				IsDuringKnockBackPushed = false;
			}
		}
	}
	public KnockBackType GetKnockBackType()
	{
		// Thresholds are tested from strongest to weakest, and a zero threshold disables that
		// level. With thresholds {10, 20, 30} and a counter of 25, the result is BendBackward. The
		// counter is not changed here.
		if ( currentHoardings[(int)StatusAilmentsType.KnockBack] >= statusAilmentsBlock.knockBack[2] && statusAilmentsBlock.knockBack[2] != 0 )
		{
			return KnockBackType.KnockBack;
		}
		else if ( currentHoardings[(int)StatusAilmentsType.KnockBack] >= statusAilmentsBlock.knockBack[1] && statusAilmentsBlock.knockBack[1] != 0 )
		{
			return KnockBackType.BendBackward;
		}
		else if ( currentHoardings[(int)StatusAilmentsType.KnockBack] >= statusAilmentsBlock.knockBack[0] && statusAilmentsBlock.knockBack[0] != 0 )
		{
			return KnockBackType.Pushed;
		}
		else
		{
			return KnockBackType.None;
		}
	}

	public void ClearKnockBackValue( KnockBackType type )
	{
		// Pushed leaves the counter untouched, so repeated pushes keep building toward
		// BendBackward or KnockBack.
		switch ( type )
		{
			case KnockBackType.BendBackward:
			case KnockBackType.KnockBack:
				currentHoardings[(int)StatusAilmentsType.KnockBack] = 0;
				break;
		}
	}

	public void KnockBackPushed( Vector3 velocity )
	{
		IsDuringKnockBackPushed = true;
		// The stored velocity is double the given one, and resetting the timer restarts the full
		// 0.25-second window even if a push is already active.
		KnockBackPushedVelocity = velocity * 2.0f;
		knockBackPushedTimer = 0;
	}

	/// <summary>
	/// 基礎値　× 発動確率　÷　状態異常耐性（使用者のパッシブ空判定）
	/// </summary>
	public void AddStatusGain( Character character, StatusData status, bool isDuringSuperArmor )
	{
		// There are three paths. An attacker that is a Character with a weapon takes the first; a
		// Character without a weapon takes the second; any other attacker takes the third. On
		// every path, each gain is added only while character.GetStatus for the matching status
		// returns null. Super armor blocks only the faint and knockback gains.
		Character attacker = status.Attacker as Character;
		if ( attacker != null )
		{
			if ( attacker.EquipWeapon != null )
			{
				// On an action skill, faint and knockback add the weapon's value to the status
				// value. The other ailments use only the status gains; the weapon's stat is not
				// used.
				var atkWeaponParam = attacker.EquipWeapon.param;
				// 必殺技に含まれる状態異常値の場合
				if ( attacker.IsActionSkill( status.SkillId ) )
				{
					// 鎧など気絶させない場合は通さない
					if ( !isDuringSuperArmor )
					{
						// 行動か武器の気絶を参照する
						if ( character.GetStatus( Refer.Status.Stun ) == null )
						{
							AddGainRegisted( StatusAilmentsType.Faint, atkWeaponParam.faint + status.FaintGain );
						}

						if ( character.GetStatus( Refer.Status.KnockBack ) == null )
						{
							AddGainRegisted( StatusAilmentsType.KnockBack, atkWeaponParam.knockBack + status.KnockBackGain );
						}
					}

					if ( character.GetStatus( Refer.Status.Burning ) == null )
					{
						AddGainRegisted( StatusAilmentsType.Flame, status.FlameGain );
					}

					if ( character.GetStatus( Refer.Status.SpeedDown ) == null )
					{
						AddGainRegisted( StatusAilmentsType.Slow, status.SlowGain );
					}

					if ( character.GetStatus( Refer.Status.Shock ) == null )
					{
						AddGainRegisted( StatusAilmentsType.Shock, status.ShockGain );
					}

					if ( character.GetStatus( Refer.Status.Poison ) == null )
					{
						AddGainRegisted( StatusAilmentsType.Poison, status.PoisonGain );
					}

					if ( character.GetStatus( Refer.Status.Darkness ) == null )
					{
						AddGainRegisted( StatusAilmentsType.Dark, status.DarkGain );
					}

					if ( character.GetStatus( Refer.Status.Freeze ) == null )
					{
						AddGainRegisted( StatusAilmentsType.Freeze, status.FreezeGain );
					}
					if ( character.GetStatus( Refer.Status.SpPoison ) == null )
					{
						AddGainRegisted( StatusAilmentsType.SpPoison, status.SpPoisonGain );
					}
					if ( character.GetStatus( Refer.Status.Sleep ) == null )
					{
						AddGainRegisted( StatusAilmentsType.Sleep, status.SleepGain );
					}

				}
				// 通常ヒット
				else
				{
					// 鎧など気絶させない場合は通さない
					if ( !isDuringSuperArmor )
					{
						// 行動か武器の気絶を参照する
						if ( character.GetStatus( Refer.Status.Stun ) == null )
						{
							// On a normal hit, the status's own elemental gains are ignored. Only
							// faint, knockback and the single weapon ailment below can build up.
							AddGainRegisted( StatusAilmentsType.Faint, atkWeaponParam.faint + status.FaintGain );
						}

						if ( character.GetStatus( Refer.Status.KnockBack ) == null )
						{
							AddGainRegisted( StatusAilmentsType.KnockBack, atkWeaponParam.knockBack + status.KnockBackGain );
						}
					}
					// The weapon's stat code 1 to 8 selects one ailment, which receives statGain.
					// Any other code adds no elemental gain.
					switch ( atkWeaponParam.stat )
					{
						case 1: // 炎
							if ( character.GetStatus( Refer.Status.Burning ) == null )
							{
								AddGainRegisted( StatusAilmentsType.Flame, atkWeaponParam.statGain );
							}
							break;
						case 2: // 氷
							if ( character.GetStatus( Refer.Status.SpeedDown ) == null )
							{
								AddGainRegisted( StatusAilmentsType.Slow, atkWeaponParam.statGain );
							}
							break;
						case 3: // 雷
							if ( character.GetStatus( Refer.Status.Shock ) == null )
							{
								AddGainRegisted( StatusAilmentsType.Shock, atkWeaponParam.statGain );
							}
							break;
						case 4: // 毒
							if ( character.GetStatus( Refer.Status.Poison ) == null )
							{
								AddGainRegisted( StatusAilmentsType.Poison, atkWeaponParam.statGain );
							}
							break;
						case 5: // 暗闇
							if ( character.GetStatus( Refer.Status.Darkness ) == null )
							{
								AddGainRegisted( StatusAilmentsType.Dark, atkWeaponParam.statGain );
							}
							break;
						case 6: // 凍結
							if ( character.GetStatus( Refer.Status.Freeze ) == null )
							{
								AddGainRegisted( StatusAilmentsType.Freeze, atkWeaponParam.statGain );
							}
							break;
						case 7: // 猛毒
							if ( character.GetStatus( Refer.Status.SpPoison ) == null )
							{
								AddGainRegisted( StatusAilmentsType.SpPoison, atkWeaponParam.statGain );
							}
							break;
						case 8: // 睡眠
							if ( character.GetStatus( Refer.Status.Sleep ) == null )
							{
								AddGainRegisted( StatusAilmentsType.Sleep, atkWeaponParam.statGain );
							}
							break;
					}
				}
			}
			else
			{
				// 鎧など気絶させない場合は通さない
				if ( !isDuringSuperArmor )
				{
					// 行動か武器の気絶を参照する
					if ( character.GetStatus( Refer.Status.Stun ) == null )
					{
						// Without a weapon, every gain comes from the status alone, with no weapon
						// bonus.
						AddGainRegisted( StatusAilmentsType.Faint, status.FaintGain );
					}

					if ( character.GetStatus( Refer.Status.KnockBack ) == null )
					{
						AddGainRegisted( StatusAilmentsType.KnockBack, status.KnockBackGain );
					}
				}

				if ( character.GetStatus( Refer.Status.Burning ) == null )
				{
					AddGainRegisted( StatusAilmentsType.Flame, status.FlameGain );
				}

				if ( character.GetStatus( Refer.Status.SpeedDown ) == null )
				{
					AddGainRegisted( StatusAilmentsType.Slow, status.SlowGain );
				}

				if ( character.GetStatus( Refer.Status.Shock ) == null )
				{
					AddGainRegisted( StatusAilmentsType.Shock, status.ShockGain );
				}

				if ( character.GetStatus( Refer.Status.Poison ) == null )
				{
					AddGainRegisted( StatusAilmentsType.Poison, status.PoisonGain );
				}

				if ( character.GetStatus( Refer.Status.Darkness ) == null )
				{
					AddGainRegisted( StatusAilmentsType.Dark, status.DarkGain );
				}

				if ( character.GetStatus( Refer.Status.Freeze ) == null )
				{
					AddGainRegisted( StatusAilmentsType.Freeze, status.FreezeGain );
				}
				if ( character.GetStatus( Refer.Status.SpPoison ) == null )
				{
					AddGainRegisted( StatusAilmentsType.SpPoison, status.SpPoisonGain );
				}
				if ( character.GetStatus( Refer.Status.Sleep ) == null )
				{
					AddGainRegisted( StatusAilmentsType.Sleep, status.SleepGain );
				}
			}
		}
		else
		{
			// 鎧など気絶させない場合は通さない
			if ( !isDuringSuperArmor )
			{
				// 行動か武器の気絶を参照する
				if ( character.GetStatus( Refer.Status.Stun ) == null )
				{
					// When the attacker is not a Character, this path matches the weaponless one.
					AddGainRegisted( StatusAilmentsType.Faint, status.FaintGain );
				}

				if ( character.GetStatus( Refer.Status.KnockBack ) == null )
				{
					AddGainRegisted( StatusAilmentsType.KnockBack, status.KnockBackGain );
				}
			}

			if ( character.GetStatus( Refer.Status.Burning ) == null )
			{
				AddGainRegisted( StatusAilmentsType.Flame, status.FlameGain );
			}

			if ( character.GetStatus( Refer.Status.SpeedDown ) == null )
			{
				AddGainRegisted( StatusAilmentsType.Slow, status.SlowGain );
			}

			if ( character.GetStatus( Refer.Status.Shock ) == null )
			{
				AddGainRegisted( StatusAilmentsType.Shock, status.ShockGain );
			}

			if ( character.GetStatus( Refer.Status.Poison ) == null )
			{
				AddGainRegisted( StatusAilmentsType.Poison, status.PoisonGain );
			}

			if ( character.GetStatus( Refer.Status.Darkness ) == null )
			{
				AddGainRegisted( StatusAilmentsType.Dark, status.DarkGain );
			}

			if ( character.GetStatus( Refer.Status.Freeze ) == null )
			{
				AddGainRegisted( StatusAilmentsType.Freeze, status.FreezeGain );
			}
			if ( character.GetStatus( Refer.Status.SpPoison ) == null )
			{
				AddGainRegisted( StatusAilmentsType.SpPoison, status.SpPoisonGain );
			}
			if ( character.GetStatus( Refer.Status.Sleep ) == null )
			{
				AddGainRegisted( StatusAilmentsType.Sleep, status.SleepGain );
			}
		}
	}

	public void UpdateAilmentRegist( int statusId )
	{
		// Ids outside 0 to 73 are ignored, and any exception from the update is swallowed.
		if ( statusId >= 0 && statusId < 74 )
		{
			try
			{
				Refer.Status status = ( Refer.Status )statusId;
				UpdateAilmentRegist( status );
			}
			catch ( System.Exception )
			{

			}
		}
	}

	public void UpdateAilmentRegist( Refer.Status status )
	{
		StatusAilmentsType statusAilmentsType = ParseStatusAilmentsType( status );
		if ( statusAilmentsType != StatusAilmentsType.Undefined )
		{
			// Stickiness, and any status not mapped below, gives Undefined and leaves every factor
			// unchanged.
			UpdateAilmentRegist( statusAilmentsType );
		}
	}

	/// <summary>
	/// Status names differ from the ailment names: Stun maps to Faint, Burning to Flame, SpeedDown
	/// to Slow and Darkness to Dark.
	/// </summary>
	private StatusAilmentsType ParseStatusAilmentsType( Refer.Status status )
	{
		StatusAilmentsType statusAilmentsType = StatusAilmentsType.Undefined;
		switch ( status )
		{
			case Refer.Status.KnockBack:
				statusAilmentsType = StatusAilmentsType.KnockBack;
				break;
			case Refer.Status.Burning:
				statusAilmentsType = StatusAilmentsType.Flame;
				break;
			case Refer.Status.Stun:
				statusAilmentsType = StatusAilmentsType.Faint;
				break;
			case Refer.Status.Stickiness:
				break;
			case Refer.Status.SpeedDown:
				statusAilmentsType = StatusAilmentsType.Slow;
				break;
			case Refer.Status.Shock:
				statusAilmentsType = StatusAilmentsType.Shock;
				break;
			case Refer.Status.Poison:
				statusAilmentsType = StatusAilmentsType.Poison;
				break;
			case Refer.Status.Darkness:
				statusAilmentsType = StatusAilmentsType.Dark;
				break;
			case Refer.Status.Freeze:
				statusAilmentsType = StatusAilmentsType.Freeze;
				break;
			case Refer.Status.SpPoison:
				statusAilmentsType = StatusAilmentsType.SpPoison;
				break;
			case Refer.Status.Sleep:
				statusAilmentsType = StatusAilmentsType.Sleep;
				break;
		}
		return statusAilmentsType;
	}

	/// <summary>
	/// The value is read again from the global player info on every access.
	/// </summary>
	public float GainRegistFacterMinimum { get { return Singleton<GlobalDataManager>.I.m_Player.info.badStatusGainMinimum; } }

	/// <summary>
	/// 状態異常耐性更新
	/// </summary>
	void UpdateAilmentRegist( StatusAilmentsType type )
	{
		int typeIndex = ( int )type;
		float ratio = this.currentRegistFactors[typeIndex];
		// Each call compounds the factor, so it keeps shrinking toward the minimum when the ratio
		// is below 1. With a ratio of 0.8 and a minimum of 0.5, successive values are 0.8, 0.64,
		// 0.512, then 0.5. With a ratio above 1, the factor grows with each call.
		ratio = Mathf.Max( ratio * gainRegistFactors[typeIndex], GainRegistFacterMinimum );
		this.currentRegistFactors[typeIndex] = ratio;
	}

	/// <summary>
	/// 基礎値　× 発動確率　÷　状態異常耐性（使用者のパッシブ空判定）
	/// </summary>
	int GetGainRegisted( StatusAilmentsType type, int gain )
	{
		// Only a zero gain adds nothing. Any other gain, negative included, contributes at least
		// 1.
		if ( gain == 0 )
		{
			return 0;
		}
		int typeIndex = ( int )type;
		// The cast truncates. A factor of 0.64 with a gain of 5 gives 3, and a factor of 0.5 with
		// a gain of 1 gives 0, which is then raised to 1.
		int result = ( int )(currentRegistFactors[typeIndex] * gain);
		return Mathf.Max( 1, result );
	}

	void AddGainRegisted( StatusAilmentsType type, int gain )
	{
		// The counter has no upper cap; only Update's decay and the resets lower it.
		currentHoardings[(int)type] += GetGainRegisted( type, gain );
	}

	public void ResetHarding( Refer.Status stat )
	{
		// The indexes are written out in enum order (Sleep is 3, Stun maps to Faint at 7), so they
		// must change if the enum is reordered. Statuses outside these ten leave every counter
		// alone.
		if ( stat == Refer.Status.Burning )
		{
			this.currentHoardings[0] = 0;
		}
		if ( stat == Refer.Status.SpeedDown )
		{
			this.currentHoardings[1] = 0;
		}
		if ( stat == Refer.Status.Shock )
		{
			this.currentHoardings[2] = 0;
		}
		if ( stat == Refer.Status.Poison )
		{
			this.currentHoardings[4] = 0;
		}
		if ( stat == Refer.Status.Darkness )
		{
			this.currentHoardings[5] = 0;
		}
		if ( stat == Refer.Status.Freeze )
		{
			this.currentHoardings[6] = 0;
		}
		if ( stat == Refer.Status.Sleep )
		{
			this.currentHoardings[3] = 0;
		}
		if ( stat == Refer.Status.Stun )
		{
			this.currentHoardings[7] = 0;
		}
		if ( stat == Refer.Status.KnockBack )
		{
			this.currentHoardings[8] = 0;
		}
		if ( stat == Refer.Status.SpPoison )
		{
			this.currentHoardings[9] = 0;
		}
	}


	/// <summary>
	/// 状態異常ヒットか判定
	/// </summary>
	public bool IsFromHit( StatusData status )
	{
		// Returns false only when the attacker is a Character with a weapon and the skill is not
		// an action skill. That is exactly the normal-hit path in AddStatusGain, where elemental
		// gain comes from the weapon's stat.
		Character attacker = status.Attacker as Character;
		if ( attacker != null )
		{
			if ( attacker.EquipWeapon != null )
			{
				// 必殺技の状態異常値か判定
				if ( attacker.IsActionSkill( status.SkillId ) )
				{
					return true;
				}
				else
				{
					return false;
				}
			}
			else
			{
				return true;
			}
		}
		else
		{
			return true;
		}
	}

	/// <summary>
	/// 気絶になっているかどうか
	/// </summary>
	public bool IsFaint()
	{
		// A zero threshold disables the ailment. Reaching the threshold resets the counter and
		// returns true, so a second call returns false until buildup resumes. With a threshold of
		// 100 and a counter of 104, the method returns true and the counter becomes 0.
		if ( statusAilmentsBlock.faint == 0 )
		{
			return false;
		}
		else if ( currentHoardings[(int)StatusAilmentsType.Faint] >= statusAilmentsBlock.faint )
		{
			currentHoardings[(int)StatusAilmentsType.Faint] = 0;
			return true;
		}
		else
		{
			return false;
		}
	}

	/// <summary>
	/// 炎になっているかどうか
	/// </summary>
	public bool IsFlame()
	{
		// This follows the same pattern as IsFaint: a zero threshold disables the check, and
		// firing clears the counter.
		if ( statusAilmentsBlock.flame == 0 )
		{
			return false;
		}
		else if ( currentHoardings[(int)StatusAilmentsType.Flame] >= statusAilmentsBlock.flame )
		{
			currentHoardings[(int)StatusAilmentsType.Flame] = 0;
			return true;
		}
		else
		{
			return false;
		}

	}

	/// <summary>
	/// 氷になっているかどうか
	/// </summary>
	public bool IsSlow()
	{
		// Same pattern as IsFaint; this checks Slow.
		if ( statusAilmentsBlock.slow == 0 )
		{
			return false;
		}
		else if ( currentHoardings[(int)StatusAilmentsType.Slow] >= statusAilmentsBlock.slow )
		{
			currentHoardings[(int)StatusAilmentsType.Slow] = 0;
			return true;
		}
		else
		{
			return false;
		}
	}

	/// <summary>
	/// 雷になっているかどうか
	/// </summary>
	public bool IsShock()
	{
		// Same pattern as IsFaint; this checks Shock.
		if ( statusAilmentsBlock.shock == 0 )
		{
			return false;
		}
		else if ( currentHoardings[(int)StatusAilmentsType.Shock] >= statusAilmentsBlock.shock )
		{
			currentHoardings[(int)StatusAilmentsType.Shock] = 0;
			return true;
		}
		else
		{
			return false;
		}
	}

	/// <summary>
	/// 毒になっているかどうか
	/// </summary>
	public bool IsPoison()
	{
		// Same pattern as IsFaint; this checks Poison.
		if ( statusAilmentsBlock.poison == 0 )
		{
			return false;
		}
		else if ( currentHoardings[(int)StatusAilmentsType.Poison] >= statusAilmentsBlock.poison )
		{
			currentHoardings[(int)StatusAilmentsType.Poison] = 0;
			return true;
		}
		else
		{
			return false;
		}
	}

	/// <summary>
	/// 闇になっているかどうか
	/// </summary>
	public bool IsDark()
	{
		// Same pattern as IsFaint; this checks Dark.
		if ( statusAilmentsBlock.dark == 0 )
		{
			return false;
		}
		else if ( currentHoardings[(int)StatusAilmentsType.Dark] >= statusAilmentsBlock.dark )
		{
			currentHoardings[(int)StatusAilmentsType.Dark] = 0;
			return true;
		}
		else
		{
			return false;
		}
	}

	/// <summary>
	/// 凍結になっているかどうか
	/// </summary>
	public bool IsFreeze()
	{
		// Same pattern as IsFaint; this checks Freeze.
		if ( statusAilmentsBlock.freeze == 0 )
		{
			return false;
		}
		else if ( currentHoardings[(int)StatusAilmentsType.Freeze] >= statusAilmentsBlock.freeze )
		{
			currentHoardings[(int)StatusAilmentsType.Freeze] = 0;
			return true;
		}
		else
		{
			return false;
		}
	}

	/// <summary>
	/// 猛毒になっているかどうか
	/// </summary>
	public bool IsSpPoison()
	{
		// Same pattern as IsFaint; this checks SpPoison.
		if ( statusAilmentsBlock.spPoison == 0 )
		{
			return false;
		}
		else if ( currentHoardings[(int)StatusAilmentsType.SpPoison] >= statusAilmentsBlock.spPoison )
		{
			currentHoardings[(int)StatusAilmentsType.SpPoison] = 0;
			return true;
		}
		else
		{
			return false;
		}
	}

	/// <summary>
	/// 睡眠になっているかどうか
	/// </summary>
	public bool IsSleep()
	{
		// Same pattern as IsFaint; this checks Sleep.
		if ( statusAilmentsBlock.sleep == 0 )
		{
			return false;
		}
		else if ( currentHoardings[(int)StatusAilmentsType.Sleep] >= statusAilmentsBlock.sleep )
		{
			currentHoardings[(int)StatusAilmentsType.Sleep] = 0;
			return true;
		}
		else
		{
			return false;
		}
	}

	/// <summary>
	/// Holds the per-ailment thresholds, where 0 disables an ailment. Its knockBack array must have
	/// at least three entries for GetKnockBackType.
	/// </summary>
	StatusAilmentsBlock statusAilmentsBlock;

	/// <summary>
	/// 状態異常値現在の累積値
	/// </summary>
	int[] currentHoardings;
	/// <summary>
	/// 状態異常耐性(倍率)
	/// </summary>
	float[] currentRegistFactors;
    /// <summary>
    /// 状態異常耐性取得倍率(倍率)
    /// </summary>
    float[] gainRegistFactors;
	/// <summary>
	/// 状態異常値累積値減少用タイマー
	/// </summary>
	float[] hoardingTimers;

	float registFactor = 1.0f;

	/// <summary>
	/// The length of every per-ailment array, fixed at construction.
	/// </summary>
	int statusAilmentsTypeNum;
	/// <summary>
	/// Seconds of 3D time since the last KnockBackPushed.
	/// </summary>
	float knockBackPushedTimer;
}
