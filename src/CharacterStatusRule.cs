/*
 * Implements the shared logic for the four "seal" statuses, which punish a character for skill
 * use, rolling, transforming or running. GetEffectTime turns hit.Num1 and hit.Num0 into a
 * duration, and for the local player it also writes the remaining time and limit flag into
 * InGameManager. Each subclass watches for its banned action in Update and calls BerakRule.
 * BerakRule idles the owner, plays the break effect and hurts the owner with an attack built from
 * hit.attackId. When a seal is applied on the host side, SetPartyPlayer copies it onto allies, and
 * RemoveOtherRule ends the other seal kinds on the owner.
 */
using UnityEngine;


//封印系状態異常
public class CharacterStatusRule : CharacterStatus
{
    /// <summary>
    /// Holds the effect most recently created by PlayBreakEffect; each call overwrites it, and it
    /// stays null if creation failed.
    /// </summary>
    public EffectController breakEffect;

    //エフェクトを毀損させたとき出るIDの上書き(State再生時)
    public int breakRuleEffectId = 1811;


    //時間の設定
    float darkTeacherRuleTime = 15.0f;

    /// <summary>
    /// Three cases: Num1 == -1 with negative Num0 gives an endless seal with no visible limit; Num1
    /// == -1 otherwise gives an endless seal whose UI limit is darkTeacherRuleTime (15 s); any
    /// other Num1 is the duration in seconds. For example, Num1 = 20 returns 20 and sets
    /// RuleRestTime to 20. Only the local player's instance touches InGameManager.
    /// </summary>
    override protected float GetEffectTime()
    {
        if (hit.Num1 == -1 && hit.Num0 < 0)
        {
            if (owner == Singleton<CharacterManager>.I.myChara)
            {
                Singleton<InGameManager>.I.IsHaveRuleLimit = false;
            }
            return Mathf.Infinity;
        }
        else if (hit.Num1 == -1)
        {
            if (owner == Singleton<CharacterManager>.I.myChara)
            {
                // The status itself never times out here (Infinity is returned), but the local UI
                // is given a fixed 15-second limit.
                Singleton<InGameManager>.I.RuleRestTime = darkTeacherRuleTime;
                Singleton<InGameManager>.I.IsHaveRuleLimit = true;
            }

            return Mathf.Infinity;
        }
        else
        {
            if (owner == Singleton<CharacterManager>.I.myChara)
            {
                Singleton<InGameManager>.I.RuleRestTime = hit.Num1;
                Singleton<InGameManager>.I.IsHaveRuleLimit = true;
            }

            return hit.Num1;
        }
    }

    //持続か単発かのチェック(単発だとfalse)
    virtual protected bool IsContinueStatus()
    {
        // Num1 == -1 marks a continuous seal that survives being broken; the subclasses call End
        // after BerakRule only when this returns false.
        if (hit.Num1 == -1)
        {
            return true;
        }

        return false;
    }

    //封印を破ったときの処理
    virtual public void BerakRule()
    {
        // Only the instance on the local player's own character applies the penalty; copies on
        // other characters return here.
        if(Singleton<CharacterManager>.I.myChara != owner)
        {
            return;
        }

        owner.Idle();

        // A breakRuleEffectId of 0 suppresses the break effect, but the penalty still runs.
        if (breakRuleEffectId != 0)
        {
            PlayBreakEffect();
        }

        // The seal's hit data names the penalty attack by attackId, which indexes
        // AttackTable.Datas directly.
        AttackTable.Data attackData = AttackTable.Datas[hit.attackId];

        // The penalty hitbox is created on the stage's field model at this component's position,
        // with a zero offset and 0.1 passed as the last argument.
        AttackCollision attackCollision = AttackCollision.CreateAttackBoxCollision
            (
            null,
            Singleton<StageManager>.I.FieldModel.gameObject,
            attackData,
            1,
             transform.position,
                          Vector3.zero,
            string.Empty,
             0.1f
         );

        // The owner is both the source and the target of the hit, so breaking the seal damages the
        // character that broke it.
        owner.BeHurt(owner.gameObject, attackCollision);
    }

    //破壊エフェクトの生成
    virtual public void PlayBreakEffect()
    {
        // The effect is attached under the owner's statusTransform with its local position reset
        // to zero and its scale reset to one.
        Transform statusTransform = owner.statusTransform;

        breakEffect = Singleton<EffectManager>.I.Create(breakRuleEffectId, statusTransform);
        if (breakEffect != null)
        {
            breakEffect.Parent = statusTransform;
            breakEffect.LocalPosition = Vector3.zero;
            breakEffect.LocalScale = Vector3.one;
            breakEffect.isDependRotation = false;
        }
    }

    //他の封印がかかっていたら解除する
    virtual public void RemoveOtherRule()
    {
        // All four kinds are looked up; an entry is null when the owner lacks that status or it is
        // not of the expected class.
        CharacterStatusRuleNoSkill ruleSkill = owner.GetStatus(Refer.Status.RuleNoSkill) as CharacterStatusRuleNoSkill;
        CharacterStatusRuleNoRolling ruleRolling = owner.GetStatus(Refer.Status.RuleNoRolling) as CharacterStatusRuleNoRolling;
        CharacterStatusRuleNoChange ruleChange = owner.GetStatus(Refer.Status.RuleNoChange) as CharacterStatusRuleNoChange;
        CharacterStatusRuleNoRun ruleRun = owner.GetStatus(Refer.Status.RuleNoRun) as CharacterStatusRuleNoRun;

        // Each case ends the other three kinds, so a new seal replaces a different one already on
        // the owner; a seal of the same kind is left alone, and any other statusId ends nothing.
        switch (statusId)
        {
            case Refer.Status.RuleNoSkill://スキル封印
                if (ruleRolling != null)
                {
                    ruleRolling.End();
                }
                if (ruleChange != null)
                {
                    ruleChange.End();
                }
                if (ruleRun != null)
                {
                    ruleRun.End();
                }
                break;
            case Refer.Status.RuleNoRolling://短縮封印
                if (ruleSkill != null)
                {
                    ruleSkill.End();
                }
                if (ruleChange != null)
                {
                    ruleChange.End();
                }
                if (ruleRun != null)
                {
                    ruleRun.End();
                }
                break;
            case Refer.Status.RuleNoChange://変身封印
                if (ruleSkill != null)
                {
                    ruleSkill.End();
                }
                if (ruleRolling != null)
                {
                    ruleRolling.End();
                }
                if (ruleRun != null)
                {
                    ruleRun.End();
                }
                break;
            case Refer.Status.RuleNoRun://徒歩禁止封印
                if (ruleSkill != null)
                {
                    ruleSkill.End();
                }
                if (ruleRolling != null)
                {
                    ruleRolling.End();
                }
                if (ruleChange != null)
                {
                    ruleChange.End();
                }
                break;
        }
    }

    //パーティ全員に反映するように設定
    virtual public void SetPartyPlayer()
    {
        // In four-player coop the seal stays on the caster only.
        if (Singleton<CoopManager>.I.IsCoop4 == true)
            return;

        bool isParty = false;
        bool isBuddy = false;
        Player spawnChara = owner as Player; //このスキルを使ったプレイヤー

        // Outside coop the caster counts as party, so every non-enemy character except the caster
        // and the helper receives a copy.
        if (Singleton<CoopManager>.I.IsCoop == false)
        {
            isParty = true;
        }
        else if (Singleton<CoopManager>.I.IsCoop2p == true)
        {
            //相棒関係のチェック
            foreach (Player player in Singleton<InGameManager>.I.partyMembers)
            {
                // In two-player coop the caster's membership chooses the group that receives
                // copies; if the caster is in both lists the party branch wins, and if it is in
                // neither nothing is spread.
                if (spawnChara == player)
                {
                    isParty = true;
                }
            }

            foreach (Player buddyPlayer in Singleton<InGameManager>.I.buddyMembers)
            {
                if(spawnChara == buddyPlayer)
                {
                    isBuddy = true;
                }
            }
        }

        //相棒関係を更新する
        if (isParty)
        {
            //設定したキャラ
            foreach (Character chara in Singleton<CharacterManager>.I.characters)
            {
                if(chara != null)
                {
                    if (chara.IsEnemy() == true)
                        continue;

                    // player is null for characters that are not Player, and the caster is skipped
                    // by reference comparison.
                    Player player = chara as Player;
                    if (spawnChara == player)//設定したキャラならスルー
                        continue;

                    // The membership filter applies only in two-player coop; solo play skips it.
                    if (Singleton<CoopManager>.I.IsCoop2p == true)
                    {
                        bool isTeamIn = false;
                        foreach (Player member in Singleton<InGameManager>.I.partyMembers)
                        {
                            if (player == member)
                                isTeamIn = true;
                        }
                        if (isTeamIn == false) //パーティにいないので除外
                            continue;
                    }
                    // The helper is excluded from party copies; the buddy branch excludes the
                    // local player's character instead.
                    if(chara == Singleton<CharacterManager>.I.helper) //ヘルパー
                        continue;

                    switch (statusId)
                    {
                        case Refer.Status.RuleNoRolling://短縮封印
                            // A `continue` inside these switch cases moves on to the next
                            // character, so anyone who already has this seal kind is not given a
                            // second one.
                            if (chara.GetStatus(Refer.Status.RuleNoRolling) != null)
                                continue;

                            // Each copy reuses this seal's hit and break effect id and is created
                            // with false as the last argument, which matches the hostFlag
                            // parameter that gates SetPartyPlayer in the subclasses' Setup
                            // overloads.
                            CharacterStatusRuleNoRolling ruleRolling = chara.SetupRuleNoRolling(hit, breakRuleEffectId, false);
                            chara.SetStatusList(ruleRolling); 
                            break;
                        case Refer.Status.RuleNoSkill://スキル封印
                            if (chara.GetStatus(Refer.Status.RuleNoSkill) != null)
                                continue;

                            CharacterStatusRuleNoSkill ruleSkill = chara.SetupRuleNoSkill(hit, breakRuleEffectId, false);
                            chara.SetStatusList(ruleSkill);
                            break;
                        case Refer.Status.RuleNoChange://変身封印
                            if (chara.GetStatus(Refer.Status.RuleNoChange) != null)
                                continue;

                            CharacterStatusRuleNoChange ruleChange = chara.SetupRuleNoChange(hit, breakRuleEffectId, false);
                            chara.SetStatusList(ruleChange);
                            break;
                        case Refer.Status.RuleNoRun://徒歩禁止封印
                            if (chara.GetStatus(Refer.Status.RuleNoRun) != null)
                                continue;

                            CharacterStatusRuleNoRun ruleRun = chara.SetupRuleNoRun(hit, breakRuleEffectId, false);
                            chara.SetStatusList(ruleRun);
                            break;
                    }
                }
            }
        }
        else if(isBuddy)//相棒設定のとき
        {
            //設定したキャラ
            foreach (Character chara in Singleton<CharacterManager>.I.characters)
            {
                if (chara != null)
                {
                    if (chara.IsEnemy() == true)
                        continue;

                    Player player = chara as Player;
                    if (spawnChara == player)//設定したキャラならスルー
                        continue;

                    if (Singleton<CoopManager>.I.IsCoop2p == true)
                    {
                        bool isTeamIn = false;
                        foreach (Player member in Singleton<InGameManager>.I.buddyMembers)
                        {
                            if (player == member)
                                isTeamIn = true;
                        }
                        if (isTeamIn == false) //パーティにいないので除外
                            continue;
                    }
                    // In the buddy branch the local player's character is excluded rather than the
                    // helper.
                    if (chara == Singleton<CharacterManager>.I.myChara) //これを掛けたキャラ
                        continue;

                    switch (statusId)
                    {
                        case Refer.Status.RuleNoRolling://短縮封印
                            if (chara.GetStatus(Refer.Status.RuleNoRolling) != null)
                                continue;

                            CharacterStatusRuleNoRolling ruleRolling = chara.SetupRuleNoRolling(hit, breakRuleEffectId, false);
                            chara.SetStatusList(ruleRolling);
                            break;
                        case Refer.Status.RuleNoSkill://スキル封印
                            if (chara.GetStatus(Refer.Status.RuleNoSkill) != null)
                                continue;

                            CharacterStatusRuleNoSkill ruleSkill = chara.SetupRuleNoSkill(hit, breakRuleEffectId, false);
                            chara.SetStatusList(ruleSkill);
                            break;
                        case Refer.Status.RuleNoChange://変身封印
                            if (chara.GetStatus(Refer.Status.RuleNoChange) != null)
                                continue;

                            CharacterStatusRuleNoChange ruleChange = chara.SetupRuleNoChange(hit, breakRuleEffectId, false);
                            chara.SetStatusList(ruleChange);
                            break;
                        case Refer.Status.RuleNoRun://徒歩禁止封印
                            if (chara.GetStatus(Refer.Status.RuleNoRun) != null)
                                continue;

                            CharacterStatusRuleNoRun ruleRun = chara.SetupRuleNoRun(hit, breakRuleEffectId, false);
                            chara.SetStatusList(ruleRun);
                            break;
                    }
                }
            }
        }
    }
}
