/*
 * Restarts regeneration-type effects on a character. SyncEffect responds only when the changed
 * status is Regen, PartyRegen or PartySPRegen. In that case it calls SyncRegenEffect, which
 * collects the effect controllers of all live regen statuses on the character. It also adds the
 * controller of a regen passive skill whose effect is enabled. If at least two controllers are
 * collected, it replays each one from its default state.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// キャラクターに付加するエフェクト制御用クラス。汎用性あり。
/// </summary>
public class CharacterEffect : MonoBehaviour
{

    /// <summary>再生時間制御系ステータス</summary>
    static readonly Refer.Status[] REGEN_STATUS_LIST = new Refer.Status[] { Refer.Status.Regen, Refer.Status.PartyRegen, Refer.Status.PartySPRegen };


    /// <summary>ステータス変動内容をもとに、エフェクトを再生する</summary>
    public static void SyncEffect(Character character, Refer.Status status)
    {
        if (System.Array.Exists(REGEN_STATUS_LIST, s => s == status))
        {
            SyncRegenEffect(character);
        }
    }

    /// <summary>ステータスをもとに再生時間制御系エフェクトを再生する</summary>
    public static void SyncRegenEffect(Character character)
    {
        List<EffectController> controllers = new List<EffectController>();

        var list = character.GetStatusList();

        foreach (var status in list)
        {
            if (status == null)
            {
                // Null entries in the status list are skipped.
                continue;
            }

            Refer.Status statusId = (Refer.Status)status.statusId;

            // Effects that are missing or already flagged IsDestroyed are not collected.
            if (System.Array.Exists(REGEN_STATUS_LIST, s => s == statusId) && status != null && status.effect != null && !status.effect.IsDestroyed)
            {
                controllers.Add(status.effect);
            }
        }


        var effectSP = character.GetComponent<PassiveSkillConditionRegen>();
        if (effectSP != null && effectSP.isEffectEnabled)
        {
            controllers.Add(effectSP.effectController);
        }

        // Replay happens only when two or more controllers were collected. For example, Regen plus
        // PartyRegen gives two, and both restart. A single controller is left untouched.
        if (1 < controllers.Count)
        {
            for (int i = 0; i < controllers.Count; ++i)
            {
                controllers[i].PlayDefault();
            }
        }
    }
}
