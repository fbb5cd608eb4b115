using UnityEngine;

public class ChainLogo : MonoBehaviour
{
}
