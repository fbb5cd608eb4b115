using UnityEngine;

public class UI_AdvancedRecommend : MonoBehaviour
{
}
