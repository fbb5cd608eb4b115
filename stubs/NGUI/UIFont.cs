// Stand-in for NGUI (UIFont): a bitmap font the game hands to labels; holds no glyphs.
using UnityEngine;

public class UIFont : MonoBehaviour
{
}
