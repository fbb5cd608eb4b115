using UnityEngine;

/// <summary>
/// 毒のエフェクトの印 (EffectManager が毒のエフェクトに付ける)
/// </summary>
public class PoisonEffectController : MonoBehaviour
{
}
