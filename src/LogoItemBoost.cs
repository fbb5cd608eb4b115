using UnityEngine;

/// <summary>
/// The result's boost logo (item, campaign or coop boost): its prefab's animation plays on its own.
/// </summary>
public class LogoItemBoost : MonoBehaviour
{
}
