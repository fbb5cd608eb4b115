// Stand-in for NGUI (UICamera): keeps the event mask and range the game reads; casts no rays, so the
// last hit has no collider.
using UnityEngine;

public class UICamera : MonoBehaviour
{
	public static RaycastHit lastHit;

	public LayerMask eventReceiverMask = -1;
	public float rangeDistance = -1f;
}
