using UnityEngine;

/// 街の建物
public class Building : MonoBehaviour
{
}
