/*
 * Sends a message to a target when a short tap lands on this object's collider, hit-tested the
 * same way as the drag component. Start subscribes to the short tap gesture and OnDestroy
 * unsubscribes.
 */
using UnityEngine;

/// <summary>
/// 短タップ時に指定したメソッドを呼びます
/// </summary>
[AddComponentMenu("NGUI/Interaction Ex/Button Short Tap Message")]
public class UIButtonShortTapMessage : MonoBehaviour
{
	public GameObject m_Target;
	public string m_FunctionName = "OnShortTap";

	public Vector2 m_Pos;

	void Start()
	{
		
		Gesture.onShortTapE += OnShortTap;
	}

    void OnDestroy()
    {
		Gesture.onShortTapE -= OnShortTap;
    }

	private void OnShortTap(Vector2 pos)
	{
		// m_Pos is stored before the hit test, so it holds the last tap even when that tap missed.
		m_Pos = pos;

		if (RayCast(m_Pos) == false)
		{
			return;
		}

		// An empty name is replaced by OnClickDragArea, not by the field's initial value, and the
		// replacement is kept for later taps.
		if (string.IsNullOrEmpty(m_FunctionName))
		{
			m_FunctionName = "OnClickDragArea";
		}

		if (m_Target == null)
		{
			m_Target = gameObject;
		}

		m_Target.SendMessage(m_FunctionName, this, SendMessageOptions.DontRequireReceiver);
	}

	// コライダの接触判定
	private bool RayCast(Vector2 pos)
	{
		UnityEngine.Ray ray = Singleton<UIManager>.I.UICamera.camera.ScreenPointToRay(pos);
		var mask = Singleton<UIManager>.I.UICamera.camera.cullingMask & (int)Singleton<UIManager>.I.UICamera.eventReceiverMask;
		var rangeDistance = Singleton<UIManager>.I.UICamera.rangeDistance > 0f ? Singleton<UIManager>.I.UICamera.rangeDistance :
				Singleton<UIManager>.I.UICamera.camera.farClipPlane - Singleton<UIManager>.I.UICamera.camera.nearClipPlane;
		RaycastHit hit;
		if (!Physics.Raycast(ray, out hit, rangeDistance, mask))
			return false;
		return hit.collider.gameObject == gameObject;
	}

}
