using UnityEngine;

public class LWTween
{
}
