/*
 * Exposes one Animation reference, assignable in Unity's Inspector, with no behaviour.
 */
using UnityEngine;

public class Logo : MonoBehaviour
{
	public Animation targetAnimation ;
}
