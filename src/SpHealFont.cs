using UnityEngine;

public class SpHealFont : MonoBehaviour
{
}
