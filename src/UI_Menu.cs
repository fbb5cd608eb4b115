using UnityEngine;

public class UI_Menu : MonoBehaviour
{
}
