/*
 * Pushes other characters while their push triggers overlap this one, both on entry and on every
 * stay frame. Push finds the listener on the other collider and skips characters with no parent,
 * allied user-team characters, characters that cannot be pushed, and itself. It then adds velocity
 * along the horizontal line between the two characters and caps the result at speed 10.
 */
using UnityEngine;

// プレイヤー だとプッシュする。
public class CharacterPushListener : MonoBehaviour
{
    public Character parentChara;

    void OnTriggerEnter(Collider colli)
    {
        Push(colli);
    }

    public void OnTriggerStay(Collider colli)
    {
        Push(colli);
    }

    public void Push(Collider colli)
    {
        var listener = colli.GetComponent<CharacterPushListener>();
        if (listener == null)
        {
            return;
        }

        var target = listener.parentChara;
        if (target == null)
        {
            return;
        }

        // While an InGameManager exists, two characters that are both on the user's team do not
        // push each other.
        if (Singleton<InGameManager>.IsValid() && target.TeamID == parentChara.TeamID && target.TeamID == Singleton<InGameManager>.I.UserTeamId)
        {
            // ゲームマネージャーが存在して、味方を無視するゲームモードのとき味方同士で押し出し処理しない
            return;
        }

        if (!target.IsEnablePush())
        {
            // 押されない人
            return;
        }

        if (target == parentChara)
        {
            return;
        }

        var velosity = parentChara.MoveDirection * parentChara.MoveSpeed;

        var to_myself = target.myTransform.position - parentChara.myTransform.position;
        to_myself.y = 0;

        // Only motion toward the target pushes it. The dot product uses the unnormalized offset,
        // so it grows with distance. For example, speed 4 aimed straight at a target 2 units away
        // gives a dot of 8, which adds a push of 4.
        var dot = Vector3.Dot(velosity, to_myself);
        if (0 < dot)
        {
            target.PushVelocity += to_myself.normalized * dot * 0.5f;
        }

        // 押される方の速度が大きすぎる場合は、速度を制限する
        var targetVelocty = target.PushVelocity;
        // A squared magnitude above 100 means a speed above 10. In that case the push velocity is
        // rescaled to length 10 and keeps its direction.
        if (100 < targetVelocty.sqrMagnitude)
        {
            target.PushVelocity = target.PushVelocity.normalized;
            target.PushVelocity *= 10f;
        }
    }
}
