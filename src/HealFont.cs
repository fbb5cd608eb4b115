using UnityEngine;

public class HealFont : MonoBehaviour
{
}
