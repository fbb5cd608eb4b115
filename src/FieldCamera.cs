using UnityEngine;

public class FieldCamera : MonoBehaviour
{
}
