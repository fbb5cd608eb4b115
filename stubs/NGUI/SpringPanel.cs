// Stand-in for NGUI (SpringPanel): the scrolling spring the game removes before its own tween; pulls nothing.
using UnityEngine;

public class SpringPanel : MonoBehaviour
{
}
