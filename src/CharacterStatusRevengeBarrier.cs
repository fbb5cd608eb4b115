/// <summary>
/// 被弾したら一度だけスキルを発動する状態異常
/// </summary>
public class CharacterStatusRevengeBarrier : CharacterStatus
{
    /// <summary>
    /// Remaining hits before the skill triggers. It is set to 1, so the first damage triggers it.
    /// </summary>
    private int hitCount;			// ヒット数
    private int revengeSkillId;		// 再現度スキルID

    public override void Setup(Character owner, AttackTable.HitData hit)
    {
        // The default effect id is 1493, replaced by a positive num2. revengeSkillId is only
        // assigned from a positive num0.
        int effect = 1493;

        // 再現度スキルID
        if (0 < hit.num0)
        {
            revengeSkillId = hit.num0;
        }

        // エフェクト
        if (0 < hit.num2)
        {
            effect = hit.num2;
        }

        // ヒット数
        int hitNum = 1;
        if (0 < hitNum)
        {
            hitCount = hitNum;
        }

        base.Setup(owner, hit, effect);
        statusId = Refer.Status.RevengeBarrier;
    }

    public void OnDamage(DamageData damage)
    {
        if (0 < hitCount)
        {
            // At zero, the skill plays only if a StateContext exists and it is not in predation,
            // and the owner is a Player with a positive, playable skill id. End runs at zero
            // either way.
            hitCount--;

            if (0 >= hitCount)
            {
				// 捕食中は発動しない
				if ( owner.StateContext != null
					&& owner.StateContext.CurrentState as CharacterStatePredation == null )
				{
	                Player player = owner as Player;
	                if (player != null && 0 < revengeSkillId && player.IsEnablePlaySkill(revengeSkillId))
	                {
	                    // 閉じる
	                    RequestClosePunicon(player);

	                    player.PlaySkill(revengeSkillId, CharacterStateAction.SKILL_TYPE.NONE);
	                }
				}

                End();
            }
        }
    }

    /// <summary>
    /// スタートキャラコントローラに閉じリクエストを出す
    /// </summary>
    private void RequestClosePunicon( Player player )
    {
        if( player == null) return;
        // Only owners driven by a UserController get the touch-up request.
        UserController controller = player.controller as UserController;
        if( controller == null ) return;
        controller.RequestControlOnTouchUp();
    }

    protected override void UpdateTimer()
    {
        // 時間制限なし
        if (0f >= timer)
        {
            return;
        }
        base.UpdateTimer();
    }

    public override bool IsBad() { return false; }

    protected override float GetEffectTime()
    {
        // The base duration is scaled by the owner's GetBuffTime.
        float time = base.GetEffectTime();
        return owner.GetBuffTime( time );
    }
}
