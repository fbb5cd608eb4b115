// Stand-in for NGUI (UIInput): keeps the text typed into the field (set by the game, the host or a
// test); no keyboard.
using UnityEngine;

public class UIInput : MonoBehaviour
{
	public string value = string.Empty;
}
