// Stand-in for NGUI (UIButtonScale): the press scaling of a button; only its enabled flag is used.
using UnityEngine;

public class UIButtonScale : MonoBehaviour
{
}
