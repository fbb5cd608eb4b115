/*
 * Forwards each trigger entry to the onTriggerEnter callback when one is assigned. Otherwise
 * nothing happens.
 */
using UnityEngine;

//ジャスト回避の判定所持
public class JustDodgeCollider : MonoBehaviour
{
    public System.Action<Collider> onTriggerEnter;

    //Colliderが触れた　（引数：接触したColider）
    void OnTriggerEnter(Collider collider)
    {
        if (onTriggerEnter != null) {
            onTriggerEnter(collider);
        }
    }
}
