/*
 * Breakable object that, while it exists, heals every living monster at a fixed interval.
 * SetupQuestData reads the heal amount and interval from the generate data. Update accumulates
 * frame time and, when the interval is reached, calls HealEnemy for each living Monster.
 */
using System.Collections.Generic;
using UnityEngine;

public class RecoverEnemy : BreakableObjectBase
{
    private int atkId = -1;
    /// <summary>
    /// Seconds between heals: 5, unless the generate data sets def above 0.
    /// </summary>
    private float interval = 5.0f;
    private float checkTime = 0.0f;
    /// <summary>
    /// HP restored per heal: 300, unless the generate data sets atk above 0.
    /// </summary>
    private int recoverVal = 300;
    private EffectController healEffect;

    private AttackTable.Data attackData = null;

    public override void PlayBreakEffect()
    {
        // The break effect is created only in Quality graphics mode; the break sound plays
        // regardless.
        if(Singleton<GlobalDataManager>.I.m_Config.graphicsMode == ConfigModel.Param.GraphicsModeType.Quality)
        {
            Singleton<EffectManager>.I.Create(EffectManager.Effect.BreakWood, myTransform);
        }
    }

    public override void PlayBreakSE()
    {
        Singleton<SoundManager>.I.Play(SoundManager.SE.box, false);
    }

    //ギミック内容の記述
    public override void SetupQuestData(InGameManager.PlacementObject data)
    {
        base.SetupQuestData(data);

        //クエストデータから、回復量を取り出す
        InGameManager.PlacementObject questdata = baseData as InGameManager.PlacementObject;

        if (null == questdata.generateData)
        {
            return;
        }

        if (questdata.generateData.atk > 0)
        {
            recoverVal = questdata.generateData.atk;
        }

        if (questdata.generateData.def > 0)
        {
            interval = questdata.generateData.def;
        }
    }

    protected override void Update()
    {
        base.Update();

        checkTime += Singleton<TimeManager>.I.DeltaTime3D;

        if(checkTime < interval)
        {
            return;
        }

        // Reset to 0 rather than reduced by the interval, so any overshoot is dropped. For
        // example, with interval 5 and 0.3-second frames, 5.1 triggers a heal and counting
        // restarts at 0.
        checkTime = 0.0f;

        List<Character> characters = Singleton<CharacterManager>.I.GetEnemies();

        foreach (Character character in characters)
        {
            //回復するのはMonsterだけなので、それ以外は処理を行わない
            Monster monster = character as Monster;
            if (null == monster)
            {
                continue;
            }

            //死んでる敵なら、抜ける
            if (monster.IsDead())
            {
                continue;
            }

            //回復処理
            HealEnemy(monster);
        }

    }

    //敵キャラの回復処理
    private void HealEnemy(Monster monster)
    {
        //回復エフェクトの発生
        Singleton<EffectManager>.I.Destroy(healEffect);
        // The previous effect is destroyed first, so only one heal effect exists at a time. With
        // three monsters, only the last one healed keeps its effect.
        healEffect = Singleton<EffectManager>.I.Create(EffectManager.Effect.ElementFloorSpeedDown, monster.myTransform);

        if (null != healEffect)
        {
            healEffect.LocalScale = Vector3.one;

            healEffect.isDependRotation = false;
        }

        //回復音再生
        Singleton<SoundManager>.I.Play(SoundManager.SE.recover, false);

        //指定した値からヒール力・ヒール値を作り出す
        HealData data = new HealData(recoverVal, true, Refer.AttackTarget.Myself);

        //回復
        monster.Heal(data);
    }
}
