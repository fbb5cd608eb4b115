/*
 * Equips and renders the player's weapon, finds nearby characters through a sensor area, runs the
 * per-frame player upkeep, plays motions and handles incoming damage. SetupWeapon builds a Weapon,
 * and PostSetupWeapon parents its one or two models to the hand attach points. Start and
 * LateUpdate then keep the weapon materials on the default shader and matched to the character's
 * outline size. Update runs the timers, ground attribute checks, shield regeneration, shield-break
 * recovery and manual-direction targeting. A hit passes IsDamageableState first, then Damage,
 * which fills DamageData for shields, counters and guards; the overridden CalculateDamage then
 * applies cuts, corrections, the one-point minimum and the patience rule.
 */
using System;
using System.Collections.Generic;
using Battle;
using Gem;
using Gem.Unity;
using UnityEngine;
using XorShared;
using Random = UnityEngine.Random;

public partial class Player : Character
{
    protected override void Start()
    {
        base.Start();
        // SetupShadow is overridden below. This call first collects the named bone shadow objects
        // into shadows if that list is still empty, then passes the fixed radius to the base
        // implementation.
        SetupShadow(0.2f); // プレイヤの影の半径は0.2fで固定

        // A co-op player with no controller yet gets a NetworkController added here. A controller
        // assigned before Start is left as it is.
        if (Singleton<CoopManager>.I.IsCoop && controller == null)
        {
            controller = gameObject.AddComponent<NetworkController>();
        }

        // 最初は汎用shaderで。
        SetupDefaultShader();

        // もし武器のshaderにToonがもしいたらこちらも汎用shaderにセット
        if (EquipWeapon != null)
        {
            // The weapon's renderers are taken out of toonRenderers, so character-wide toon
            // handling skips them. For each MeshRenderer whose shared material is not a toon
            // material, every per-instance material is checked: toon ones are switched to the
            // default shader, and each one gets the default outline color. Reading rend.materials
            // gives the renderer its own material instances.
            if (EquipWeapon.model != null)
            {
                foreach (var rend in EquipWeapon.model.GetComponentsInChildren<Renderer>())
                {
                    toonRenderers.Remove(rend);
                }
                foreach (var rend in EquipWeapon.model.GetComponentsInChildren<MeshRenderer>())
                {
                    if (Singleton<GraphicsManager>.I.IsToonRenderesMaterial(rend.sharedMaterial) == false)
                    {
                        foreach (var m in rend.materials)
                        {
                            if (Singleton<GraphicsManager>.I.IsToonRenderesMaterial(m))
                            {
                                m.shader = this.GetDefaultShader();
                            }

                            m.SetColor("_OutlineColor", defaultOutlineColor);
                        }
                    }
                }
            }

            // The second model gets the same treatment as the first. PostSetupWeapon parents this
            // model for the Glove and DoubleSword types.
            if (EquipWeapon.model2 != null)
            {
                foreach (var rend in EquipWeapon.model2.GetComponentsInChildren<Renderer>())
                {
                    toonRenderers.Remove(rend);
                }
                foreach (var rend in EquipWeapon.model2.GetComponentsInChildren<MeshRenderer>())
                {
                    if (Singleton<GraphicsManager>.I.IsToonRenderesMaterial(rend.sharedMaterial) == false)
                    {
                        foreach (var m in rend.materials)
                        {
                            if (Singleton<GraphicsManager>.I.IsToonRenderesMaterial(m))
                            {
                                m.shader = this.GetDefaultShader();
                            }

                            m.SetColor("_OutlineColor", defaultOutlineColor);
                        }
                    }
                }
            }
        }

        // cleanupで再度setupすることがあると、callbackが二重登録されてしまうのでここでやる
        if (OnStart != null) 
            OnStart();
    }

    #region Weapon

    /// <summary>
    /// Any previous weapon is cleaned up first, so only one set of models stays attached. The type
    /// is not set here, unlike the id overload below.
    /// </summary>
    public void SetupWeapon(WeaponModel.Param sourceParam)
    {
        CleanupWeapon();
        this.EquipWeapon = new Weapon();
        this.EquipWeapon.SetupParameter(sourceParam);
        this.PostSetupWeapon();
    }

    public override void SetupWeapon(int id)
    {
        CleanupWeapon();
        this.EquipWeapon = new Weapon();
        this.EquipWeapon.SetupModel(id);
        // The type comes from integer division of the id by 10000. For example, id 30012 gives
        // type value 3.
        this.EquipWeapon.type = (Refer.WeaponType)(id / 10000);
        this.PostSetupWeapon();
    }

    /// <summary>
    /// Expects EquipWeapon to be non-null. When model is missing it logs an error, skips all
    /// attachment and still assigns user.
    /// </summary>
    private void PostSetupWeapon()
    {
        if (EquipWeapon.model)
        {
            // A type not listed here keeps the model's current parent, but its local transform is
            // still reset below.
            switch (EquipWeapon.type)
            {
                case Refer.WeaponType.Sword:
                    EquipWeapon.model.transform.parent = attachHandR;
                    break;
                case Refer.WeaponType.Bow:
                    EquipWeapon.model.transform.parent = attachHandL;
                    break;
                case Refer.WeaponType.Spear:
                    EquipWeapon.model.transform.parent = attachHandR;
                    break;
                case Refer.WeaponType.Rod:
                    EquipWeapon.model.transform.parent = attachHandR;
                    break;
                case Refer.WeaponType.Glove:
                    EquipWeapon.model.transform.parent = attachHandR;
                    // Glove and DoubleSword also put the second model in the left hand.
                    EquipWeapon.model2.transform.parent = attachHandL;
                    break;
                case Refer.WeaponType.Axe:
                    EquipWeapon.model.transform.parent = attachHandR;
                    break;
                case Refer.WeaponType.DoubleSword:
                    EquipWeapon.model.transform.parent = attachHandR;
                    EquipWeapon.model2.transform.parent = attachHandL;
                    break;
                case Refer.WeaponType.RiderLance:
                    EquipWeapon.model.transform.parent = attachHandR;
                    break;
            }

            // 手甲2本目の場合は向きを反転
            if (EquipWeapon.type == Refer.WeaponType.Glove)
            {
                EquipWeapon.model2.gameObject.layer = gameObject.layer;
                EquipWeapon.model2.transform.localPosition = Vector3.zero;
                EquipWeapon.model2.transform.localRotation = Quaternion.identity;
                // A scale of -1 on x mirrors the left-hand glove along its local x axis.
                EquipWeapon.model2.transform.localScale = new Vector3(-1, 1, 1);
            }
            else if (EquipWeapon.type == Refer.WeaponType.DoubleSword)
            {
                EquipWeapon.model2.gameObject.layer = gameObject.layer;
                EquipWeapon.model2.transform.localPosition = Vector3.zero;
                EquipWeapon.model2.transform.localRotation = Quaternion.identity;
                EquipWeapon.model2.transform.localScale = Vector3.one;
            }

            // The layer is copied from the player, so the weapon follows the same camera culling
            // and layer rules as the body. Zeroing the local position and rotation snaps the model
            // exactly onto its attach point.
            EquipWeapon.model.gameObject.layer = gameObject.layer;
            EquipWeapon.model.transform.localPosition = Vector3.zero;
            EquipWeapon.model.transform.localRotation = Quaternion.identity;
            EquipWeapon.model.transform.localScale = Vector3.one;
        }
        else
        {
            Debug.LogError("EquipWeapon.model is null");
        }

        EquipWeapon.user = this;
    }

    /// <summary>
    /// Calls CleanupModel and drops the reference. When no weapon is equipped, it does nothing.
    /// </summary>
    public void CleanupWeapon()
    {
        if (EquipWeapon != null)
        {
            EquipWeapon.CleanupModel();
            EquipWeapon = null;
        }
    }

    /// <summary>
    /// Activates whichever models exist. The weapon stays equipped while hidden, and HideWeapon
    /// below mirrors this.
    /// </summary>
    public void ShowWeapon()
    {
        if (EquipWeapon != null)
        {
            if (null != EquipWeapon.model)
            {
                EquipWeapon.model.SetActive(true);
            }
            if (null != EquipWeapon.model2)
            {
                EquipWeapon.model2.SetActive(true);
            }
        }
    }

    public void HideWeapon()
    {
        if (EquipWeapon != null)
        {
            if (null != EquipWeapon.model)
            {
                EquipWeapon.model.SetActive(false);
            }
            if (null != EquipWeapon.model2)
            {
                EquipWeapon.model2.SetActive(false);
            }
        }
    }

    #endregion

    #region Sensor

    /// <summary>
    /// 対象索敵用エリアを生成
    /// </summary>
    public override void SetupSensorArea()
    {
        // A radius of zero or less returns without creating an area. In that case
        // GetCharactersInsideSensorArea yields an empty list if SensorArea is still null.
        // Otherwise the area covers a full 360 degrees and uses the first relationship color.
        float sensorRadius = GetSensorRadius();
        if (sensorRadius <= 0f)
        {
            return;
        }
        SetupSensorArea(Relationship.Infos[0].color, 360f, sensorRadius);
    }


    /// <summary>
    /// Collects objects under parent whose names match these bones, passing them to the name-list
    /// overload.
    /// </summary>
    private void SearchShadows(Transform parent, ref List<GameObject> list)
    {
        var nameList = new string[]
        {
            "Foot_R",
            "Foot_L",
            "Spine",
            "Hand_L",
            "Hand_R",
            "Head",
        };
        SearchShadows(nameList, parent, ref list);
    }

    private void SearchShadowRoot(Transform parent, ref List<GameObject> list)
    {
        // "Shadow(Clone)" is the name Unity gives an instantiated copy of a prefab named Shadow.
        var nameList = new string[] { "ShadowRoot", "Shadow(Clone)" };
        SearchShadows(nameList, parent, ref list);
    }
    
    public override GameObject SetupShadow(float radius)
    {
        // The search runs only while the list is empty, so later calls reuse the cached objects.
        if (shadows.Count == 0)
        {
            SearchShadows(myTransform, ref shadows);
        }
        return base.SetupShadow(radius);
    }
    
    public void SetShadowVisible(bool isVisible)
    {
        if (shadows.Count == 0)
        {
            SearchShadows(myTransform, ref shadows);
        }
        // If the search found nothing, no object changes state, and the search repeats on the next
        // call.
        shadows.ForEach(x => x.gameObject.SetActive(isVisible));
    }
    
    public void SetShadowRootVisible(bool isVisible)
    {
        if (rootShadows.Count == 0)
        {
            SearchShadowRoot(myTransform, ref rootShadows);
        }
        rootShadows.ForEach(x => x.gameObject.SetActive(isVisible));
    }

    /// <summary>
    /// With no sensor area, this returns a fresh empty list. Otherwise the filter drops any entry
    /// sharing the player's own game object.
    /// </summary>
    public override List<Character> GetCharactersInsideSensorArea()
    {
        if (SensorArea == null)
        {
            return new List<Character>();
        }

        return SensorArea.GetCharactersInside((owner, chara) => owner.gameObject != chara.gameObject);
    }

    /// <summary>
    /// Returns null when no candidate matches targetRelation. Distance is measured to each
    /// candidate's weak-point transform, not to its root.
    /// </summary>
    public override Character GetNearestCharacterInsideSensorArea(Relationship.Type targetRelation)
    {
        var charas = GetCharactersInsideSensorArea();

        Character nearest = null;
        
        if (charas.Count == 0)
        {
            return null;
        }

        // With a single candidate, no distance is computed; the result is that character only if
        // its relationship matches.
        if (charas.Count == 1)
        {
            if (IsMatchedRerationShip(charas[0], targetRelation))
            {
                nearest = charas[0];
            }
        }
        else if (charas.Count > 1)
        {
            float minDistQ = float.PositiveInfinity;

            foreach (var chara in charas)
            {
                if (IsMatchedRerationShip(chara, targetRelation) == false)
                {
                    continue;
                }
                
                // Squared distance keeps the same order as true distance without a square root.
                // For example, offsets (3,0,4) and (0,6,0) give 25 and 36, so the first wins.
                float distQ = (chara.GetWeakPointTransform(null).position - myTransform.position).sqrMagnitude;

                // Strict less-than means a tie keeps the character that appears earlier in the
                // list.
                if (distQ < minDistQ)
                {
                    nearest = chara;
                    minDistQ = distQ;
                }
            }
        }

        return nearest;
    }
    
    #endregion
    
    #region Update

    /// <summary>
    /// Update
    /// </summary>
    protected override void Update()
    {
        // The base update runs before the weapon trail and ground checks, so they see this frame's
        // base state.
        base.Update();

        ControllWeapon();
        UpdateGroundAttribute();
        // These battle timers and parameter updates run only while an InGameManager instance
        // exists.
        if (Singleton<InGameManager>.IsValid())
        {
            UpdateCounter();
            UpdateNonTargetingTimer();
            UpdateParameter();
            UpdateHpRegeneration();
            UpdateNoDamage();
            UpdatePuppet();
            UpdateAttracted();
        }

        if (!IsShieldBreak)
        {
            if (ShieldValue < ShieldValueMax)
            {
                // Regeneration scales with the integer part of the maximum. For example, a max of
                // 100, a rate of 0.1 and a DeltaTime3D of 0.5 add 5, and the clamp keeps the value
                // within 0 to max.
                ShieldValueFloat += ((int) ShieldValueMax) * ShieldRecoverRate * Singleton<TimeManager>.I.DeltaTime3D;
                ShieldValueFloat = Mathf.Clamp(ShieldValueFloat, 0, ShieldValueMax);
            }
        }
        
        // Shield Break Time
        if (IsShieldBreak)
        {
            // Break time counts down in 3D delta time. Once it reaches zero it is pinned at 0 and
            // the break ends, so regeneration resumes on the next frame.
            ShieldBreakTime -= Singleton<TimeManager>.I.DeltaTime3D;
            if (ShieldBreakTime <= 0.0f)
            {
                ShieldBreakTime = 0.0f;
                IsShieldBreak = false;
            }
        }

        // シールドを展開している時の処理
        if (isShielding)
        {
            // The standalone or original player drops its shield while its controller is not a
            // UserController. Other copies drop it when a CoopManager exists and the game is not
            // in the stage.
            if (IsStandalone || IsOriginal)
            {
                var controller = this.controller as UserController;
                if (controller == null)
                {
                    SetShielding(false, true); // ユーザーコントローラができるまではこれでok
                }
            }
            else
            {
                if (Singleton<CoopManager>.IsValid() && Singleton<CoopManager>.I.IsInStage() == false)
                {
                    // コープで状態の同期が遅れてシールドが展開されていたらokayをだす
                    SetShielding(false, true); // ユーザーコントローラができるまではこれでok
                }
            }
        }
        UpdateShieldEffect();

        // スキルの当たり判定中などに武器同士に当たるのを防ぐ処理
        if (IsTouchableOnSkill)
        {
            UpdateTouchableStateOnSkill();
        }
        else if (IsTouchableOnSkill2)
        {
            UpdateTouchableStateOnSkill2();
        }

        // Reset every frame. It becomes true only while a skill plays with manual direction and
        // the virtual stick's squared length exceeds 1.0. Otherwise LookupTarget re-aims at a
        // target.
        m_IsInOrderMove = false;
        if (controller != null && IsSkillPlaying && m_IsManualDirection)
        {
            var controller = this.controller as UserController;
            if (controller != null)
            {
                m_IsInOrderMove = controller.virtualStick.StickDirection.sqrMagnitude > 1.0f;
            }
            if (m_IsInOrderMove == false)
            {
                LookupTarget();
            }
        }
    }

    #endregion

    /// <summary>
    /// 落下発生時の共通処理
    /// </summary>
    protected override void OnFallDown()
    {
        // Characters with stageEnemyData keep the base fall handling. Every other player is moved
        // back to the stage start.
        if (stageEnemyData != null)
        {
            base.OnFallDown();
            return;
        }

        // 仕様変更で、リスタート場所に戻るだけに。
        var start = Vector3.zero;
        var is3d = false;
        if (Singleton<StageManager>.IsValid())
        {
            Transform point = Singleton<StageManager>.I.GetStartTransform(out is3d);
            if (point != null)
            {
                // The start point is lifted 0.01 units. If there is no StageManager or no start
                // transform, start stays at the world origin.
                start = point.position + Vector3.up * 0.01f;
            }
        }

        // The player moves by the offset through CharacterController.Move rather than by setting
        // position, so collisions along the way can stop it short of the target.
        characterController.Move(start - transform.position);
    }

    /// <summary>
    /// LateUpdate
    /// </summary>
    protected override void LateUpdate()
    {
        // In edit mode nothing runs, including the base LateUpdate.
        if (!Application.isPlaying)
        {
            return;
        }

        base.LateUpdate();

        if (EquipWeapon != null)
        {
            if (EquipWeapon.model != null && EquipWeapon.shaderType1 == GraphicsManager.ShaderType.Toon)
            {
                // Each frame, outLineSize is copied into the toon weapon's material instance, so
                // the weapon outline follows the character's outline changes.
                EquipWeapon.renderer.material.SetFloat("_Outline", this.outLineSize);
            }
            if (EquipWeapon.model2 != null && EquipWeapon.shaderType2 == GraphicsManager.ShaderType.Toon)
            {
                EquipWeapon.renderer2.material.SetFloat("_Outline", this.outLineSize);
            }
        }
    }

    #region Animation


    public override string GetAnimePath()
    {
        return "Character/Animations/Player";
    }


    /// <summary>
    /// Every early exit clears both flags. Leaving the stage, losing the field model, leaving the
    /// playing state or becoming airborne therefore ends both slipping and the ground-damage
    /// cooldown at once.
    /// </summary>
    private void UpdateGroundAttribute()
    {
        if (!Singleton<StageManager>.IsValid())
        {
            isSlipping = false;
            isGroundDamaged = false;
            return;
        }

        if (Singleton<StageManager>.I.FieldModel == null)
        {
            isSlipping = false;
            isGroundDamaged = false;
            return;
        }

        // 戦闘ステートじゃない時は処理なし
        if (!(Singleton<StageManager>.I.StateContext.CurrentState is StageManagerStatePlaying))
        {
            isSlipping = false;
            isGroundDamaged = false;
            return;
        }

        // 空中なら滑らない＆ダメージを受けない
        if (IsFlying())
        {
            isSlipping = false;
            isGroundDamaged = false;
            return;
        }

        // The field attribute color is sampled at the player's x and z position only.
        var color = Singleton<StageManager>.I.FieldModel.GetAttributeColor(myTransform.position.x,
            myTransform.position.z);
        // 猛毒沼（属性の猛毒とは別）
        if (color.Equals(new Color32(200, 128, 255, 255)) || color.Equals(_spPoisonColor)) {
            // On poison ground, the first contact deals one sure-hit attack from the stage's atkId
            // and starts a 1-second cooldown. While isGroundDamaged is set, no further hit is
            // made. If atkId is missing from AttackTable, no hit is made, but the cooldown still
            // starts.
            if (!isGroundDamaged)
            {
                if (AttackTable.Datas.ContainsKey(Singleton<StageManager>.I.CurrentStage.data.atkId))
                {
                    var atk = AttackTable.Datas[Singleton<StageManager>.I.CurrentStage.data.atkId];
                    var col = AttackCollision.CreateAttackBoxCollision(null,
                        Singleton<StageManager>.I.FieldModel.gameObject, atk, 0, transform.position,
                        new Vector3(0.5f, 0.5f, 0.5f), string.Empty, 0.1f);
                    col.attack.IsSurehit = true;
                    BeHurt(gameObject, col);
                }

                isGroundDamaged = true;
                groundDamageCounter = 1f;
            }
        }

        // Slipping is recomputed every frame from this single color, independently of poison.
        if (color.Equals(new Color32(0, 128, 255, 255)))
        {
            isSlipping = true;
        }
        else
        {
            isSlipping = false;
        }

        if (isGroundDamaged)
        {
            // For example, with DeltaTime3D at 0.016, the 1-second cooldown lasts about 63 frames
            // before the next poison hit is possible.
            groundDamageCounter -= Singleton<TimeManager>.I.DeltaTime3D;
            if (groundDamageCounter <= 0f)
            {
                isGroundDamaged = false;
                groundDamageCounter = 0f;
                return;
            }
        }
    }


    #endregion

    #region Controll

    private void ControllWeapon()
    {
        if (EquipWeapon != null)
        {
            // トレイル
            EquipWeapon.UpdateTrail();
        }
    }

    #region 移動・アイドル

    public override void Move()
    {
        // A fresh move state is built on each call, carrying the current MoveSpeed and
        // MoveDirection.
        var newState = new PlayerStateMove(this);
        newState.Setup(MoveSpeed, MoveDirection);
        StateContext.SetState(newState);
    }

    public void Idle()
    {
        Idle(false);
    }

    public override void Idle(bool isSkillWaitingMode)
    {
        base.Idle(isSkillWaitingMode);
    }

    public override void IdleFromAction(int skillId, float actionTimer)
    {
        base.IdleFromAction(skillId, actionTimer);
    }

    public void CounterIdle(float time)
    {
        // counterTime opens the window that Damage checks. A hit from a Character during it
        // triggers CounterAttack instead of damage.
        counterTime = time;
        counterEffect = Singleton<EffectManager>.I.Create(EffectManager.Effect.CounterIdle, transform);
        // NOTE: transformにEffectManager.Effect.CounterIdleのオブジェクトをつける
        counterEffect.Parent = transform;
    }


    #endregion

    #region Motion

    public override void PlayMotionIdle()
    {
        base.PlayMotionIdle();

        // Without a weapon, Sword is used as the fallback type for choosing the idle animation.
        var weaponType = Refer.WeaponType.Sword;
        if (EquipWeapon != null)
        {
            weaponType = EquipWeapon.type;
        }

        Motion.CrossFadeIdle(animation, motionType, weaponType, jobStyleScene, ref currentAnimationName);
    }

    public override void PlayMotionIdleCharge()
    {
        base.PlayMotionIdleCharge();

        var weaponType = Refer.WeaponType.Sword;
        if (EquipWeapon != null)
        {
            weaponType = EquipWeapon.type;
        }

        // A chargeMode of -1 selects the normal charge motion; any other value selects the special
        // charge motion.
        if (chargeMode == -1)
        {
            Motion.CrossFadeCharge(animation, weaponType, jobStyleScene, ref currentAnimationName);
        }
        else
        {
            Motion.CrossFadeSpecialCharge(animation, weaponType, jobStyleScene, ref currentAnimationName);
        }
    }

    public override void PlayMotionIdleStun()
    {
        var weaponType = Refer.WeaponType.Sword;
        if (EquipWeapon != null)
        {
            weaponType = EquipWeapon.type;
        }

        Motion.CrossFadeFaint(animation, weaponType, jobStyleScene, ref currentAnimationName);
    }

    public override void PlayMotionEmergencyDetour()
    {
        var weaponType = Refer.WeaponType.Sword;
        if (EquipWeapon != null)
        {
            weaponType = EquipWeapon.type;
        }

        Motion.CrossFadeEmergencyDetour(animation, weaponType, jobStyleScene, ref currentAnimationName);
    }

    public override void PlayMotionStepIn()
    {
        // Unlike the idle and charge motions, this and several motions below read EquipWeapon.type
        // directly, so they expect a weapon to be equipped.
        Motion.CrossFadeStepIn(animation, EquipWeapon.type, jobStyleScene, ref currentAnimationName);
    }

    public override void PlayMotionSkillWaiting()
    {
        Motion.CrossFadeSkillWaiting(animation, EquipWeapon.type, jobStyleScene, ref currentAnimationName);
    }

    public override void PlayMotionWalk()
    {
        base.PlayMotionWalk();
        // This local motionType defaults to 1 and is overridden by the unit's card when present.
        // It shadows the motionType field passed in PlayMotionIdle.
        int motionType = 1; // 通常走り
        if (unit != null && unit.Card != null)
        {
            motionType = (int) unit.Card.motionType;
        }

        Motion.CrossFadeWalk(animation, motionType, EquipWeapon.type, jobStyleScene, ref currentAnimationName);
    }

    public override void PlayChargeWalk()
    {
        var weaponType = Refer.WeaponType.Sword;
        if (EquipWeapon != null)
        {
            weaponType = EquipWeapon.type;
        }

        if (chargeMode == -1)
        {
            Motion.CrossFadeChargeWalk(animation, weaponType, jobStyleScene, ref currentAnimationName);
        }
        else
        {
            Motion.CrossFadeSpecialChargeWalk(animation, weaponType, jobStyleScene, ref currentAnimationName);
        }
    }

    public override void PlayMotionRun()
    {
        base.PlayMotionRun();
        int motionType = 1; // 通常走り
        if (unit != null && unit.Card != null)
        {
            motionType = (int) unit.Card.motionType;
        }

        Motion.CrossFadeRun(animation, motionType, EquipWeapon.type, jobStyleScene, ref currentAnimationName);
    }

    public override void PlayMotionDamage()
    {
        base.PlayMotionDamage();

        Motion.CrossFadeDamage(animation, EquipWeapon.type, jobStyleScene, ref currentAnimationName);
    }

    public override void PlayMotionWin()
    {
        // The win path comes from the result action table with variant 0 and the weapon type, and
        // it plays in normal mode.
        var path = Motion.GetActionNameByType((int) Motion.Action.ResultWin, 0, (int) EquipWeapon.type,
            jobStyleScene);
        PlayActionPath(path, ActingActionMode.Normal);
    }

    public void PlayMotionSwing()
    {
        var path = Motion.GetActionNameByType((int) Motion.Action.ResultSwing, 0, (int) EquipWeapon.type,
            jobStyleScene);
        PlayActionPath(path, ActingActionMode.Normal);
    }

    public void EndWinMotion()
    {
        // Nothing happens unless a StageManager exists and its current state is the stage-clear
        // state.
        if (!Singleton<StageManager>.IsValid())
            return;
        var state = Singleton<StageManager>.I.StateContext.CurrentState as StageManagerStateStageClear;
        if (state == null)
            return;
        state.IsEndWinMotion = true;
    }

    public override void PlayMotionStandUp()
    {
        Motion.CrossFadeStandUp(animation, EquipWeapon.type, jobStyleScene, ref currentAnimationName);
    }

    public CharacterStateAction PlayEmotion(Refer.EmotionType emotionType, bool isVoice = true)
    {
        var motionType = 0;
        var weaponType = 0;
        var name = string.Empty;
        if (unit != null)
        {
            name = unit.Name;
            // In co-op, the log name is replaced by the slot's client user name. This happens only
            // when the slot number is inside SlotList and both the slot and its clientInfo are
            // non-null.
            if (Singleton<CoopManager>.IsValid() && Singleton<CoopManager>.I.IsCoop && PlayerSlotNo != -1 && Singleton<CoopManager>.I.SlotList.Length > PlayerSlotNo && Singleton<CoopManager>.I.SlotList[PlayerSlotNo] != null)
            {
                var clientInfo = Singleton<CoopManager>.I.SlotList[PlayerSlotNo].clientInfo;
                if (clientInfo != null)
                {
                    name = clientInfo.userName;
                }
            }
            if (unit.Card != null)
            {
                motionType = (int) unit.Card.motionType;
                weaponType = (int) unit.Card.WeaponType;
            }
        }

        // The voice, the emotion log and the action are independent, so isVoice false still logs
        // and plays the motion.
        if (isVoice)
        {
            PlayEmotionVoice(emotionType);
        }

        if (Singleton<InGameManager>.IsValid())
        {
            Singleton<InGameManager>.I.AddEmotionLog(name, emotionType);
        }
        
        // The common action index is 30 plus the emotion value. For example, emotion value 2
        // selects index 32, with motion and weapon type taken from the card, or 0 without one.
        var path = Motion.GetActionNameByCommon(30 + (int) emotionType, motionType, weaponType, jobStyleScene);
        return PlayActionPath(path, ActingActionMode.IsCancelable);
    }

    private void PlayEmotionVoice(Refer.EmotionType emotionType)
    {
        // Emotion types not listed play no voice.
        switch (emotionType)
        {
            case Refer.EmotionType.Banzai:
                PlayVoice(SoundManager.VoiceType.Happy);
                break;
            case Refer.EmotionType.Bowing:
                PlayVoice(SoundManager.VoiceType.Greet1);
                break;
            case Refer.EmotionType.Distress:
                PlayVoice(SoundManager.VoiceType.Sad);
                break;
            case Refer.EmotionType.Dogeza:
                PlayVoice(SoundManager.VoiceType.Sad);
                break;
            case Refer.EmotionType.Handwaving:
                PlayVoice(SoundManager.VoiceType.Greet1);
                break;
            case Refer.EmotionType.HighFive:
                PlayVoice(SoundManager.VoiceType.Happy);
                break;
        }
    }

    #endregion
    
    #endregion

    #region damage

    protected override bool CurrentStateCanDie()
    {
        // A null state or a state already Dead cannot die; only other states are passed to the
        // base check.
        if (StateContext.CurrentState == null)
            return false;

        var currentStateId = StateContext.CurrentState.GetID();
        if (currentStateId == (int)Character.StateID.Dead)
            return false;

        return base.CurrentStateCanDie();
    }

    protected override bool IsDuringSuperArmorAction()
    {
        var bRes = base.IsDuringSuperArmorAction();
        // An active shield also counts as super armor.
        if (!bRes && IsShieldActive())
        {
            bRes = true;
        }
        return bRes;
    }

    public override int Damage(DamageData damage)
    {
        // The current shield value is copied before any early return, so the damage data carries
        // it even when no damage is applied.
        damage.ShieldValue = ShieldValue;
        if (IsReturning || IsAppearing)
        {
            return 0;
        }

        // A hit from a Character during the counter window sets that attacker as target, performs
        // the counter, closes the window and deals nothing.
        if (counterTime > 0f && damage.Attacker != null && damage.Attacker is Character)
        {
            SetTargetObject(damage.Attacker);
            CounterAttack();
            counterTime = 0f;
            return 0;
        }

        // 無敵のフラグが立ってる時はダメージを受けない
        if (IsNoDamage)
        {
            // With IsNoDamage set, only destruct damage goes through.
            if (!damage.IsDestruct)
            {
                return 0;
            }
        }

        // シールド展開中 かつ 滑りダメージでは無いなら、シールド値をターゲットにダメージ値を計算
        if (!damage.IsSlipDamage)
        {
            if (IsShieldActive())
            {
                // IsShield is cleared for this calculation, so CalculateDamage skips its shield
                // reduction and the full amount is taken from the shield. For example, a shield of
                // 300 hit for 350 clamps to 0 and marks a shield break.
                damage.IsShield = false;
                int calcDamage = CalculateDamage(damage);
                damage.IsShield = true;

                damage.ShieldValue = Mathf.Clamp(ShieldValue - calcDamage, 0, ShieldValueMax);
                if (damage.ShieldValue <= 0)
                {
                    damage.IsShieldBreak = true;
                }
            }
        }

        // ガードする時のダメージ補正
        if (hasGuard)
        {
            // Random.Range over floats includes both ends. A guardRate of 0.25 therefore zeroes
            // damage about a quarter of the time, and the damage still reaches the base handling.
            var random = Random.Range(0.0f, 1f);
            if (random < guardRate)
            {
                damage.IsGuard = true;
                damage.DamageValue = 0;
                damage.ElementDamageValue = 0;
            }
        }


        return base.Damage(damage);
    }

    // プレイヤー専用のダメージ判定
    protected override bool IsAttackPuppet(AttackCollision ac)
    {
        // When the attacker is a Player, the hit counts as a puppet attack only if the attacker is
        // a puppet and neither side is an enemy puppet. Heal, reinforcement, status-recovery and
        // SP-heal effects never count.
        Player atkOwnerPlayer = ac.Attacker as Player as Player;
        if (null == atkOwnerPlayer) { return base.IsAttackPuppet(ac); }

        var bIsEnemyPuppet = atkOwnerPlayer.IsPuppet && !IsEnemyPuppet && !atkOwnerPlayer.IsEnemyPuppet;

        return IsHealAttackCollision(ac.hit.effect) || IsReinforcementAttackCollision(ac.hit.effect, ac.hit.value) || IsStatusRecoveryAttackCollision(ac.hit.effect) || IsSpHealAttackCollision(ac.hit.effect) ? false : bIsEnemyPuppet;
    }

    // プレイヤー専用のダメージ判定
    protected override bool IsDamageableState(GameObject hitObj, AttackCollision ac)
    {
        // デフォルト処理でダメージを受けられない場合
        if (IsPuppet)
        {
            return false;
        }

        if (StateContext == null)
        {
            return false;
        }

        if (StateContext.CurrentState == null)
        {
            return false;
        }

        // Non-enemy players cannot be hit while in these blast, upper, rolling or cannon states.
        if (!IsEnemy())
        {
            Character.StateID stateID = (Character.StateID) StateContext.CurrentState.GetID();
            switch (stateID)
            {
                case Character.StateID.DamageBlast:
                case Character.StateID.DamageUpper:
                case Character.StateID.Rolling:
                case Character.StateID.StandbyCannonWarp:
                case Character.StateID.CannonWarp:
                    return false;
            }
        }

        if (null != ac.Attacker)
        {
            // A placement object that disables flying cannot hit the player while airborne.
            var placement_obj = ac.Attacker as PlacementObject;
            if (null != placement_obj && placement_obj.IsDisableFlying() && IsFlying())
            {
                return false;
            }
        }

        {
            var actionState = StateContext.CurrentState as CharacterStateAction;
            if (actionState != null)
            {
                if (actionState.IsNoDamage)
                {
                    return false;
                }

                // For players without stageEnemyData, hits during an action skill are ignored. The
                // exceptions are an open counter window, an AlwaysHitCounter effect, or a skill
                // whose category is AlwaysHitAttack.
                if (stageEnemyData == null)
                {
                    var isAlwaysHitCounter = false;

                    // 木の実の爆弾(当て逃げ対策)
                    if (ac != null && ac.hit != null && ac.hit.effect == (int)(Refer.AttackEffect.AlwaysHitCounter)
                        )
                    {
                        isAlwaysHitCounter = true;
                    }
                    if (ActionSkillTable.Datas.ContainsKey(ac.skillId))
                    {
                        var actionSkillTable = ActionSkillTable.Datas[ac.skillId];
                        if (actionSkillTable != null)
                        {
                            if (actionSkillTable.category == Refer.ActionSkillCategory.AlwaysHitAttack)
                            {
                                isAlwaysHitCounter = true;
                            }
                        }
                    }

                    if (IsActionSkill(actionState.SkillId) && counterTime <= 0f && !isAlwaysHitCounter)
                    {
                        return false;
                    }
                }
            }

        }

        return true;
    }


    private float CalculateDamageCut()
    {
        // Only the part of defence above defCutUnderValue adds to the cut, and only when
        // defCutRate is positive.
        float defCutRate = Singleton<GlobalDataManager>.I.m_Player.info.defDamageCutRate;
        XorInt defCutUnderValue = Singleton<GlobalDataManager>.I.m_Player.info.defDamageCutUnderValue;

        // The cut is the sum of the base rate, the leader skill, two status rates, the kill bonus
        // and the temporary rate.
        var damageCut = damageTakenOffRate;
        damageCut += Singleton<InGameManager>.I.InGameLeaderSkill.GetDamageTakenDownRate(EquipWeapon.type,
            unit.Card.TribeTypes);
        damageCut += GetStatusUpRate(Refer.Status.DamageCut);
        damageCut += GetStatusUpRate(Refer.Status.DamageDown);
        damageCut += killDamageCutRate;
        damageCut += damageCutRateTmp;
        if (defCutRate > 0)
        {
            // For example, a defence of 300 with an under-value of 200 and a rate of 0.05 adds 100
            // × 0.05 / 100 = 0.05.
            damageCut += Mathf.Max(defence.DefenseValue - defCutUnderValue, 0) * defCutRate / 100f;
        }

        // Because the lower bound equals the value itself, this only caps the cut at 0.9, so at
        // least 10% of the damage remains.
        damageCut = Mathf.Clamp(damageCut, damageCut, 0.9f);

        return damageCut;
    }

    protected override int CalculateDamage(DamageData damage)
    {
        // 基礎ダメージ計算
        var damageValue = base.CalculateDamage(damage);

        if (!damage.IsDestruct)
        {
            // ダメージカット
            float damageCut = CalculateDamageCut();
            // The result is truncated toward zero. For example, 1000 damage with a 0.3 cut becomes
            // 700.
            damageValue = (int)(damageValue * (1f - damageCut));

            // 弓キャラ遠距離補正計算
            var correction = GetBowDistanceCorrection(damage);
            damageValue = CalculateCorrectionDamage(damage, damageValue, correction);

            // 剣Wキャラ通常攻撃補正計算
            var swordCorrectionc = GetSwordHitNumCorrection(damage);
            damageValue = CalculateCorrectionDamage(damage, damageValue, swordCorrectionc);

            // シールド展開中のダメージ処理
            if (damage.IsShield)
            {
                // Damage up to the current shield value is reduced by 80%, and any overflow passes
                // in full. For example, 700 damage against a shield of 500 gives 500 × 0.2 + 200 =
                // 300.
                int inDamage = Mathf.Min(damageValue, ShieldValue);
                int outDamage = Mathf.Max(0, damageValue - ShieldValue);
                // シールドを展開している時のダメージは実質減る
                float ShieldDefenceRate = 0.8f;
                damageValue = (int)(inDamage * (1.0f - ShieldDefenceRate)) + outDamage;
            }
        }

        // 無敵貫通ダメージを除き、ダメージがマイナスになった際の減衰処理。
        if (!damage.IsBarrier && !damage.IsIgnoreDamage && damageValue <= 0)
        {
            // Any result of zero or less becomes 1, except for barrier or ignore damage.
            damageValue = 1;
        }

        if (HasPatience)
        {
            // Patience needs at least 2 HP. For example, with 50 HP, a PatienceHp of 1 and 80
            // damage, damage becomes 49 and leaves 1 HP.
            var patienceMinHp = Mathf.Max(2, PatienceHp);
            if (Hp >= patienceMinHp && damageValue >= Hp)
            {
                damageValue = Hp - 1;
            }
        }

        return damageValue;
    }


    protected override void OnDamageReaction(DamageData damage)
    {
        base.OnDamageReaction(damage);

        SetHpInfo();
        // The camera shakes only for a user-controlled player. HP info is refreshed for everyone.
        if (controller != null && controller.IsUser())
        {
            Singleton<StageManager>.I.mainCamera.Shake(Vector3.up * 0.2f, 0.3f);
        }

        if (PlayerSlotNo >= 0)
        {
            // Slot 4 is the helper outside two-player co-op. In two-player co-op, the helper is
            // the buddy slot.
            var isCoop1psHelper = 
                !Singleton<CoopManager>.I.IsCoop2p && PlayerSlotNo == 4;
            var isCoop2pHelper = 
                Singleton<CoopManager>.I.IsCoop2p && PlayerSlotNo == Singleton<CoopManager>.I.buddyPlayerSlotNo;
            if (isCoop1psHelper || isCoop2pHelper)
            {
                // ヘルパーのダメージ表示はアイコンを震わせるだけ。
                Singleton<InGameManager>.I.InGameUI.ShakeHelperIcon();
            }
            else if (Singleton<CharacterManager>.I.myChara == this)
            {
                // ログインユーザー(自キャラ)のダメージ表示はアイコンを震わせるだけ。
                Singleton<InGameManager>.I.InGameUI.ShakeMyCharaIcon();
            }
            else
            {
                // 他のキャラのダメージ表示はアイコンを震わせるだけ。
                Singleton<InGameManager>.I.InGameUI.ShakeCharaIcon(PlayerSlotNo);
            }
        }
    }

    public override void OnHitAttack(StageObject other)
    {
        // Each landed hit adds to the chain count and ends stealth.
        Singleton<InGameManager>.I.CountUpChain();
        
        EndStealth();
    }

    protected override DamageFont PlayDamageEffect(StageObject hitObj, DamageData damage, int damageValue,
        int elementDamageValue, Vector3 attackerPosition)
    {
        var dmageFontObj = base.PlayDamageEffect(hitObj, damage, damageValue, elementDamageValue, attackerPosition);
        // 盾やガード中は表示を出さないようにする処理はなし
        return dmageFontObj;
    }

    #endregion

    /// <summary>
    /// プレイヤーキャラが敵キャラを認識しなくなったタイミングで呼ぶ処理
    /// </summary>
    public override void LostTarget()
    {
        base.LostTarget();
        // The sensor area is rebuilt after the target is lost, so searching for a new target
        // resumes.
        this.SetupSensorArea(); // 索敵範囲を生成
    }

    public override void ResetNonTargetingTimer()
    {
        base.ResetNonTargetingTimer();
        // The base reset runs first, then the player's own non-targeting timer is zeroed.
        NonTargetingTimer = 0f;
    }

    #region CounterAttack

    private void CounterAttack()
    {
        // The counter-idle effect is destroyed first, whatever the outcome.
        if (counterEffect != null)
        {
            Singleton<EffectManager>.I.Destroy(counterEffect);
            counterEffect = null;
        }

        var nowState = this.StateContext.CurrentState as CharacterStateAction;
        // Outside an action state, the player returns to idle.
        if (nowState == null)
        {
            Idle();
            return;
        }

        // The current action is looked up by nowPlayingActionId. Only a looping action advances to
        // the next action; any other returns the player to idle.
        var aot = nowState.actions[nowState.nowPlayingActionId].aot;
        if (!aot.currentActionObj.isLoop)
        {
            Idle();
            return;
        }

        nowState.ForcePlayNextAction();
    }

    #endregion

    public override void StepIn(Vector3 dir)
    {
        // A new step-in state is built facing dir and replaces the current state.
        var action = new PlayerStateStepIn(this);
        action.Forward = dir;
        StateContext.SetState(action);
    }

    #region RelatedToAI

    public bool IsEnablePlaySkill(int actionskillId)
    {
        // A skill is allowed only when the player is alive, no skill is playing, none of the six
        // blocking statuses is present, and enough SP is available for actionskillId.
        if (IsDead())
        {
            return false;
        }

        if (IsSkillPlaying)
        {
            return false;
        }

        if (GetStatus(Refer.Status.SkillBan) != null ||
            GetStatus(Refer.Status.Stun) != null ||
            GetStatus(Refer.Status.Freeze) != null ||
            GetStatus(Refer.Status.Shock) != null ||
            GetStatus(Refer.Status.Sleep) != null ||
            GetStatus(Refer.Status.Stickiness) != null)
        {
            return false;
        }

        if (!HasSkillSp(actionskillId))
        {
            return false;
        }

        return true;
    }

    #endregion
}
