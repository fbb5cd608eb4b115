/*
 * Press switch that, when first validated, restores the moving objects and press switches and then
 * reloads the current stage.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

//押しスイッチ続けるギミックの初期状態に戻すスイッチ
public class ResetSwitch : PressSwitch
{
    protected override void Validate()
    {
        if (IsValid)
        {
            // Returning early when already valid keeps the reset coroutine from starting twice.
            return;
        }

        base.Validate();

        StartCoroutine(Reset());
    }

    /// <summary>移動ギミックとスイッチのギミックを、初期化する。一拍置いて、ステージ入口から再スタート</summary>
    private IEnumerator Reset()
    {
        //移動ギミックたちの初期化
        foreach (MoveObject mo in Singleton<StageManager>.I.moveObjects)
        {
            // Move objects are reset first, press switches half a second later, and the stage is
            // reloaded half a second after that.
            mo.Reset();
        }

        //少しの間隔を、置いてから
        yield return new WaitForSeconds(0.5f);

        //スイッチ群の初期化
        foreach (SwitchBase sw in Singleton<StageManager>.I.switchs)
        {
            //指定スイッチじゃないなら次へ
            PressSwitch psw = sw as PressSwitch;
            if (null == psw)
            {
                continue;
            }

            psw.Reset();
        }

        yield return new WaitForSeconds(0.5f);

        Singleton<StageManager>.I.IsFirstStage = false;
        Singleton<StageManager>.I.ChangeStage(Singleton<StageManager>.I.CurrentStage.data.stageId, -1, Vector3.forward);
    }
}
