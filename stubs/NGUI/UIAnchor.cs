// Stand-in for NGUI (UIAnchor): a screen-edge anchor the game parents objects to; moves nothing.
using UnityEngine;

public class UIAnchor : MonoBehaviour
{
}
