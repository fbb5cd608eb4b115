/*
 * Latching variant of the push switch. Invalidate does nothing and exits are ignored, so once a
 * character is counted the switch stays valid. Characters are only added while the count is still
 * zero.
 */
using UnityEngine;

//一度、押したらギミックの状態がそのままになるスイッチ
public class PushSwitchOnce : PushSwitch
{
    protected override void Invalidate()
    {
        // No Process
    }

    protected override void OnTriggerStay(Collider collider)
    {
        if (pushingCount == 0)
        {
            AddCharaFromCollider(collider);
        }
    }

    protected override void OnTriggerExit(Collider collider)
    {
        //コライダから離れても、何もしない
    }
}
