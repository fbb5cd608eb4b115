using UnityEngine;

public class UI_ItemTab : MonoBehaviour
{
}
