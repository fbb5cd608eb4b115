using UnityEngine;

/// 街の住人
public class TownCharacter : MonoBehaviour
{
}
