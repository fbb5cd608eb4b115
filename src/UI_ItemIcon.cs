using UnityEngine;

public class UI_ItemIcon : MonoBehaviour
{
}
