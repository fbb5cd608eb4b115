using UnityEngine;

public class EffectController : MonoBehaviour
{
}
