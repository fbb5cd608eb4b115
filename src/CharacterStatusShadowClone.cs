/*
 * Gives its owner two shadow clones and an attack scale that other code reads through AttackScale.
 * Setup creates each clone slot only if it is empty. Each slot is an effect parented to the owner
 * with a ShadowClone component attached. Setup then reads the scale and duration from hit, with
 * the Blend values (num1, num2) overriding the master ones (statVal1, statVal2). Destroying a
 * clone's object empties its slot; once both slots are empty, Update destroys the status.
 * OnDestroy tears down any clones still left, and a warp re-attaches both clones at their fixed
 * offsets.
 */
using System;
using UnityEngine;

public class CharacterStatusShadowClone : CharacterStatus
{
    /// <summary>
    /// The two arrays run in parallel: index 0 is the left clone at (-0.5, 0, -0.5) and index 1 the
    /// right clone at (0.5, 0, -0.5). Each ShadowClone lives on its effect's GameObject.
    /// </summary>
    private EffectController[] shadowCloneEffects = new EffectController[2];
    private ShadowClone[]      shadowClones       = new ShadowClone[2];

    //==============
    // property

    public ShadowClone[] ShadowClones { get { return shadowClones; } }

    //================
    // Public

    // 攻撃力減少の割合値
    // 0 ~ 1.0 , 1.0で同じダメージ
    private float attackValueScale = -1.0f;
    /// <summary>
    /// Fallback used when attackValueScale is not positive; 1.0 means clones deal unchanged damage.
    /// </summary>
    private float attackValueScaleDefault = 1.0f;

    private float effectTimeDefault = 40.0f;

    /// <summary>
    /// -1 means "not set"; any value below 1 falls back to effectTimeDefault (40 s).
    /// </summary>
    private float effectTime = -1;
    public  float AttackScale
    {
        // A non-positive scale, including the initial -1, reads as 1.0.
        get { return (attackValueScale > 0.0f) ? attackValueScale : attackValueScaleDefault; }
    }

    //==============================
    // 状態異常 設定

    public override void Setup(Character owner, AttackTable.HitData hit)
    {
        base.Setup(owner, hit, 0);
        statusId = Refer.Status.ShadowClone;

        int      effectId         = GetEffectId();

        // The scale is reset before the hit values are read, so a repeated Setup does not keep the
        // previous scale.
        this.attackValueScale = this.attackValueScaleDefault;

        // 2体分のエフェクトをつくる
        if (shadowCloneEffects[0] == null)
        {
            // Clones are created only for empty slots, so calling Setup again keeps the existing
            // clones and only refreshes the scale and timer.
            shadowCloneEffects[0] = Singleton<EffectManager>.I.Create(effectId, owner.transform);
            shadowCloneEffects[0].isManaged = false;

            // The component is added to the effect's own GameObject, so destroying the clone also
            // empties the matching shadowCloneEffects slot.
            shadowClones[0] = shadowCloneEffects[0].gameObject.AddComponent<ShadowClone>();
            shadowClones[0].id = 0;
            shadowClones[0].owner = owner;
            shadowClones[0].effectController = shadowCloneEffects[0];

            shadowCloneEffects[0].myTransform.parent = owner.transform;
            shadowCloneEffects[0].myTransform.localPosition = new Vector3(-0.5f, 0, -0.5f);
            shadowCloneEffects[0].myTransform.localRotation = Quaternion.identity;
        }

        if (shadowCloneEffects[1] == null)
        {
            shadowCloneEffects[1] = Singleton<EffectManager>.I.Create(effectId, owner.transform);
            shadowCloneEffects[1].isManaged = false;

            shadowClones[1] = shadowCloneEffects[1].gameObject.AddComponent<ShadowClone>();
            shadowClones[1].id = 1;
            shadowClones[1].owner = owner;
            shadowClones[1].effectController = shadowCloneEffects[1];

            shadowCloneEffects[1].myTransform.parent = owner.transform;
            shadowCloneEffects[1].myTransform.localPosition = new Vector3(0.5f, 0, -0.5f);
            shadowCloneEffects[1].myTransform.localRotation = Quaternion.identity;
        }

        // 基礎ステータス設定
        if (hit.statVal1 > 0)
        {
            // Mstステータス・パーセント補正率
            attackValueScale = (float)(hit.statVal1 / 100.0f);
        }

        // num1 is checked after statVal1 and wins when both are positive: statVal1 = 80 and num1 =
        // 50 give 0.5.
        if (hit.num1 > 0)
        {
            // Blendファイルで設定したパーセント補正率(追加分)
            attackValueScale = (float)hit.num1 / 100.0f;
        }

        if (hit.statVal2 > 0)
        {
            // Mstステータス
            effectTime = hit.statVal2;
        }

        // Likewise num2 overrides statVal2; if neither is positive, effectTime keeps its previous
        // value.
        if (hit.num2 > 0)
        {
            // Blendファイル設定値
            effectTime = hit.num2;
        }

        // Example: with no time in hit, effectTime is -1, so 40 is passed to GetBuffTime and the
        // result becomes both effectTime and timer.
        effectTime = owner.GetBuffTime((effectTime >= 1.0f) ? effectTime : effectTimeDefault);

        timer = effectTime;
    }


    // ==============================
    // state
    // ==============================
    override protected float GetDefaultTime()
    {
        // GetDefaultTime and GetEffectTime share the same fallback to 40 s for values under 1.
        return (effectTime >= 1.0f)? effectTime : effectTimeDefault;
    }

    override protected float GetEffectTime()
    {
        return (effectTime >= 1.0f)? effectTime : effectTimeDefault;
    }

    //===============================
    // Unity3D function

    // 定期処理
    protected override void Update()
    {
        base.Update();

        // Destroyed Unity objects compare equal to null, so this fires once both clone objects are
        // gone and then removes the status component.
        if(shadowCloneEffects[0] == null &&
           shadowCloneEffects[1] == null)
        {
            UnityEngine.Object.Destroy(this);
        }

    }

    // コンポーネント削除　→ エフェクトの削除
    private void OnDestroy()
    {
        // この状態異常適用者が消えた時
        // 影分身を消す
        for (int i = 0; i < 2; i++)
        {
            // Tears down both clones when the status goes away; empty slots are skipped inside
            // DestroyShadowClone.
            DestroyShadowClone(i);
        }
    }

    //========================
    // 外部から呼ばれる

    // 削除するときは、IDを調べ、オブジェクトがNullでなければ削除する
    public void DestroyShadowClone(int id)
    {
        // Only ids 0 and 1 exist; other ids are ignored.
        if (id != 0 && id != 1)
        {
            return;
        }

        if (shadowClones[id] == null)
        {
            return;
        }
        // Destroys the whole effect GameObject, which also empties the shadowCloneEffects slot
        // that Update checks.
        UnityEngine.Object.Destroy(shadowClones[id].gameObject);
    }

    //========================
    override public bool IsBad()
	{
	    return false;
	}

    // 影分身が使えるスキルの種類か
    // 0 スキルの種類がない時 = NONE
    public bool IsCloneableSkillType(CharacterStateAction.SKILL_TYPE skillType)
    {
        // Only NONE and CHARA_ACTION_SKIL allow clones; every other skill type returns false.
        switch (skillType)
        {
            case CharacterStateAction.SKILL_TYPE.NONE:
            case CharacterStateAction.SKILL_TYPE.CHARA_ACTION_SKIL:
                {
                    return true;
                }
            default:
                {
                    return false;
                }
        }
    }

    // エフェクトのIDを取得
    private int GetEffectId()
    {
        // Num0 == -1 selects effect 510; any other Num0 is used directly as the effect id.
        if (hit.Num0 == -1)
        {
            // 消しておく　-1
            return 510;
        }
    
        return (int)hit.Num0;
    }

    // 影分身が転移エフェクトで、移動した時に行われる処理
    public override void OnCompleteWarpEffect()
    {
        base.OnCompleteWarpEffect();

        // After a warp, both remaining clones are re-parented to the owner and snapped back to
        // their offsets.
        InitCloneTransform();
    }

    // 影分身のTransformを初期化する
    private void InitCloneTransform()
    {
        if (shadowCloneEffects[0] != null)
        {
            shadowCloneEffects[0].myTransform.parent = owner.transform;
            shadowCloneEffects[0].myTransform.localPosition = new Vector3(-0.5f, 0, -0.5f);
            shadowCloneEffects[0].myTransform.localRotation = Quaternion.identity;
        }

        if (shadowCloneEffects[1] != null)
        {
            shadowCloneEffects[1].myTransform.parent = owner.transform;
            shadowCloneEffects[1].myTransform.localPosition = new Vector3(0.5f, 0, -0.5f);
            shadowCloneEffects[1].myTransform.localRotation = Quaternion.identity;
        }
    }
}
