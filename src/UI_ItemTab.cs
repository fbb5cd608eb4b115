using UnityEngine;

/// <summary>
/// The base of the item list tabs.
/// </summary>
public class UI_ItemTab : MonoBehaviour
{
}
