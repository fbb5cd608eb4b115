// Stand-in for NGUI (UIProgressBar): a bar the game only holds.
using UnityEngine;

public class UIProgressBar : MonoBehaviour
{
}
