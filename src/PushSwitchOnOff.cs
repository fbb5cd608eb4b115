/*
 * Toggle variant of the push switch. Each time the counted users go from none to at least one, the
 * switch flips between valid and invalid, and leaving changes nothing. A half-second tween of the
 * _WhiteRate material value shows the new state.
 */
using System.Linq;
using UnityEngine;

//踏むたびに、ギミックの状態が切り替わるスイッチ
public class PushSwitchOnOff : PushSwitch
{
    /// <summary>
    /// The pushingCount seen on the previous frame, used to detect a rise from zero.
    /// </summary>
    protected int prevUserCount;

    void Start()
    {
        base.Start();

        prevUserCount = 0;
    }

    protected override void OnLogicChange()
    {
        // Stops any tween still running on this object so the new one does not fight it.
        iTween.Stop(gameObject);

        // アニメーション処理
        if (IsValid)
        {
            iTween.ValueTo(gameObject, iTween.Hash(
                        "from", 0.0f,
                        "to", 1.0f,
                        "onupdate", "OnUpdateColor",
                        "time", 0.5f
                    ));
        }
        else
        {
            iTween.ValueTo(gameObject, iTween.Hash(
                        "from", 1.0f,
                        "to", 0.0f,
                        "onupdate", "OnUpdateColor",
                        "time", 0.5f
                    ));
        }
    }

    protected override void UpdateSwitchState()
    {
        // Example: counts of 0, 1, 2, 0, 1 over successive frames toggle the switch at the first 1
        // and again at the last 1.
        if (pushingCount > 0 && prevUserCount == 0)
        {
            if (IsValid)
            {
                Invalidate();
            }
            else
            {
                Validate();
            }
        }

        prevUserCount = pushingCount;
    }

    private void OnUpdateColor(float value)
    {
        Renderer[] renderers = GetComponentsInChildren<Renderer>();
        foreach (Renderer renderer in renderers)
        {
            foreach (Material material in renderer.materials)
            {
                if (material.HasProperty("_WhiteRate"))
                {
                    material.SetFloat("_WhiteRate", value);
                }
            }
        }
    }
}
