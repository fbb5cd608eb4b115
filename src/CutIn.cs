using UnityEngine;

public class CutIn : MonoBehaviour
{
}
