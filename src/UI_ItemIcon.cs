using UnityEngine;

/// <summary>
/// An icon of the in-game HUD (gold, soul, item picked up); its prefab animates it.
/// </summary>
public class UI_ItemIcon : MonoBehaviour
{
}
