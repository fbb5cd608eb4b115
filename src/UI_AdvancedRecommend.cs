using UnityEngine;

/// <summary>
/// The prompt recommending the advanced (account) registration, shown over the area.
/// </summary>
public class UI_AdvancedRecommend : MonoBehaviour
{
}
